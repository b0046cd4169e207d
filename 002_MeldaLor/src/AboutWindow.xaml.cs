/*
 * Fills in and wires the about dialog; OK closes it.
 */
using System.Reflection;
using System.Windows;

namespace MeldaLor
{
	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	public partial class AboutWindow : Window
	{
		public AboutWindow()
		{
			InitializeComponent();

			cmd_ok.Click += cmd_ok_Click;

			// Being owned by the main window keeps the dialog above it.
			this.Owner = Application.Current.MainWindow;
			this.lbl_version.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
		}

		private void cmd_ok_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
