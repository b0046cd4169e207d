using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using Infralution.Localization.Wpf;

namespace MeldaLor
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    public App()
    {
      // CURRENT_CULTURE must exist in the app settings and hold a valid culture name. A missing
      // key yields null, which the CultureInfo constructor rejects, and an unknown name throws, so
      // startup fails.
      string current_culture = ConfigurationManager.AppSettings["CURRENT_CULTURE"];
      CultureManager.UICulture = new CultureInfo(current_culture);
      // On exit, every window still open is closed.
      Exit += App_Exit;
    }

    void App_Exit(object sender, ExitEventArgs e)
    {
      foreach (Window win in Current.Windows)
      {
        win.Close();
      }
    }

    /// <summary>
    /// Sets the application's culture values to the language we want to use for all Windows and dialogs in the application.
    /// </summary>
    /// <param name="culture">The locale string.</param>
    /// <param name="closeAllWindowsReloadMain">if set to <c>true</c> [close all windows reload main].</param>
    public static void SetCulture(string culture, bool closeAllWindowsReloadMain)
    {
      if (culture == null) return;
      // Compares against the IETF tag of the current thread's UI culture, for example "en-US".
      // Passing the tag already in use returns early and saves nothing.
      bool thisCultureIsNew = culture != Thread.CurrentThread.CurrentUICulture.IetfLanguageTag;
      if (!thisCultureIsNew) return;

      // An empty tag changes neither the UI culture nor the config file.
      if (culture != "")
      {
        CultureInfo newCI = new CultureInfo(culture);
        CultureManager.UICulture = new CultureInfo(culture);
        // The choice is written to the executable's config file so that the constructor applies it
        // on the next start. The key must already exist there, because the settings indexer
        // returns null for a missing key.
        Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        configuration.AppSettings.Settings["CURRENT_CULTURE"].Value = newCI.ToString();
        configuration.Save(ConfigurationSaveMode.Modified);
        // Without this refresh, later AppSettings reads would return the cached value rather than
        // the one just saved.
        ConfigurationManager.RefreshSection("appSettings");
        ShowConfig();
      }
    }

    /// <summary>
    /// Shows the app configuration settings.
    /// </summary>
    private static void ShowConfig()
    {
      foreach (string key in ConfigurationManager.AppSettings)
      {
        string value = ConfigurationManager.AppSettings[key];
      }
    }

    /// <summary>
    /// The application startup provides the possibility of
    /// manipulating how the application starts and gets loaded.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnStartup(StartupEventArgs e)
    {
      // Only start one instance of the application.
      Process currentProcess = Process.GetCurrentProcess();
      // The count includes this process, so more than one means another instance is running.
      // Matching is by process name only.
      if (Process.GetProcessesByName(currentProcess.ProcessName).Length > 1)
      {
        MessageBox.Show("Application is already running.");
        Current.Shutdown();
        // Returns before base.OnStartup and before any window is created.
        return;
      }

      base.OnStartup(e);

      // App.xaml sets no StartupUri, so the main window is created and shown here.
      MainWindow window = new MainWindow();
      MainWindow = window;
      window.Show();
    }


    /// <summary>
    /// Selects all content of the textbox upon gain focus.
    /// 
    ///   TextBox SelectAll Sample
    ///   1. Click on the textbox. It gets the focus and the text shown is selected.
    ///   2. Use the keyboard to change focus to another control and then back to the text box. The text shown is selected.
    ///   3. Change focus to another control, make another control selection in the text box, change focus to another control, then change back to the TextBox. 
    ///      The text shown is selected.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
      if (tb != null)
      {
        tb.SelectAll();
      }
    }

    /// <summary>
    /// Handles the PreviewMouseLeftButtonDown event of the ValueBox control.
    /// 
    /// If this event occurs on TextBox, Select content of TextBox and set focus to it.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    void ValueBox_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
    {
      System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
      if (tb != null)
      {
        if (!tb.IsKeyboardFocusWithin)
        {
          tb.Focus();
          // Handling the press keeps the click from placing the caret, so the selection made on
          // focus survives.
          e.Handled = true;
        }
      }
    }

  }
}
