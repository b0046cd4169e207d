/*
 * Shows and edits a device's general settings: its clock, the memory-log and flash-log intervals,
 * and the device watched on UART 1. RetrievePageInfo asks for all parameters and the time, and
 * UpdateGui parses the reply into the controls and into baseline fields. Each edit compares its
 * control against that baseline, recolours it with the changed or error brush, and calls
 * UpdateButtons to enable save and undo. Save sends one message holding only the changed values,
 * followed by a reset command. Undo writes the baselines back into the controls. ResetPage puts
 * sentinel baselines in place, and the change handlers skip recolouring until UpdateGui replaces
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Infralution.Localization.Wpf;
using MeldaLor.RequestController;

namespace MeldaLor.UserInterface
{
  /// <summary>
  /// Values of the uart.1.function parameter. The code casts between these values and the
  /// monitored-device combo box's SelectedIndex in both directions, so -1 there means no selection.
  /// </summary>
  enum MonitoredDevice
  {
    DEVICE_UNKNOWN = -1, // Not valid, comes back if connected initially
    DEVICE_NONE = 0,
    DEVICE_VEBUS = 1,
    DEVICE_BMV = 2,
    DEVICE_LAST = 2,     // Used to check value received.
    DEVICE_COUNT = 3
  };

  /// <summary>
  /// Implements the user interface for the general settings screen.
  /// </summary>
  public partial class GeneralSettingsPage : BasePage
  {
    /// <summary>
    /// Device clock from the last read_time reply, paired with the PC clock at that moment;
    /// updateTime adds the PC time elapsed since then to it.
    /// </summary>
    DateTime m_galreraTime;
    DateTime m_systemTime;

    /// <summary>
    /// Ticks every second to refresh the shown clock. Each read_time reply replaces it, and
    /// ResetPage disposes it, so only one runs at a time.
    /// </summary>
    Timer m_timer;

    /// <summary>
    /// Set by the set-time button. While it is true, the label shows the PC clock and save sends
    /// write_time.
    /// </summary>
    Boolean m_setTime; 

    /// <summary>
    /// Intervals as last read from the device: 0 means logging off, and -1 means nothing has been
    /// read yet, which the change handlers test to skip recolouring.
    /// </summary>
    int m_logInterval;
    int m_FlashlogInterval;

    /// <summary>
    /// Baseline device from the last reply; it stays DEVICE_UNKNOWN until then.
    /// </summary>
    MonitoredDevice m_monitoredDevice;
    /// <summary>
    /// Static, but every constructor call re-creates it, so the last page built sets it.
    /// </summary>
    static ResourceManager m_rm;
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Setup event handlers for GUI updates
    /// </summary>
    public GeneralSettingsPage()
    {
      InitializeComponent();
      m_rm = new ResourceManager("MeldaLor.Properties.Resources", Assembly.GetExecutingAssembly());

      // Routes this page's device replies to UpdateGui.
      SetGuiHandler(UpdateGui);

      cmd_set_time.Click += new RoutedEventHandler(cmd_set_time_Click);
      cmb_logging_enabled.SelectionChanged += new SelectionChangedEventHandler(cmb_logging_enabled_SelectionChanged);
      txt_log_interval.TextChanged += new TextChangedEventHandler(txt_log_interval_TextChanged);
      txt_log_interval.IsEnabledChanged += new DependencyPropertyChangedEventHandler(txt_log_interval_IsEnabledChanged);

      cmb_monitored_device.SelectionChanged += new SelectionChangedEventHandler(cmb_monitored_device_SelectionChanged);
      txt_flashlog_interval.TextChanged += new TextChangedEventHandler(txt_flashlog_interval_TextChanged);
      cmb_flashlogging_enabled.SelectionChanged += new SelectionChangedEventHandler(cmb_flashlogging_enabled_SelectionChanged);

      // Captures the XAML default background before any handler recolours it, so
      // ChangeBackGroundToOriginal can restore that look.
      m_originalBrush = txt_log_interval.Background;
      // Puts the baselines into their not-loaded state until UpdateGui receives data.
      ResetPage();
    }

    //------------------------------------------------------------------------------------------

    void txt_log_interval_Changed()
    {
      // Skipped until a baseline is loaded. getUserConfiguredLogInterval returns 0 when logging is
      // off, so off against a baseline of 0 counts as unchanged, while text 20 against a baseline
      // of 15 counts as changed.
      if (m_logInterval != -1)
      {
        try
        {
          int interval = getUserConfiguredLogInterval();
          if (interval != m_logInterval)
          {
            txt_log_interval.Background = m_changedBrush;
          }
          else
          {
            txt_log_interval.Background = m_originalBrush;
          }
        }
        catch
        {
          txt_log_interval.Background = m_errorBrush;
        }
      }
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    void txt_flashlog_interval_Changed()
    {
      if (m_FlashlogInterval != -1)
      {
        try
        {
          int interval = getUserConfiguredFlashLogInterval();
          // Unlike the memory-log handler, any result of zero or below takes the error colour: -1
          // from unparsable text, or 0.
          if (interval <= 0) // No text or invalid text will throw exception
          {
            throw new Exception();
          }
          if (interval != m_FlashlogInterval)
          {
            txt_flashlog_interval.Background = m_changedBrush;
          }
          else
          {
            txt_flashlog_interval.Background = m_originalBrush;
          }
        }
        catch
        {
          txt_flashlog_interval.Background = m_errorBrush;
        }
      }
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    void bt_save_Click(object sender, RoutedEventArgs e)
    {
      List<GalreraMessagesProvider.GalreraCommand> commands = new List<GalreraMessagesProvider.GalreraCommand>();
      //################################################
      //# Are you sure you want to proceed with
      //# programming the GALRERA
      string message = m_rm.GetString("ARE_YOU_SURE_PROGRAM", CultureManager.UICulture);
      //################################################
      string caption = m_rm.GetString("PROGRAMMING_GALRERA", CultureManager.UICulture);
      // Only an explicit OK goes on; Cancel or closing the dialog ends the click with nothing
      // sent.
      MessageBoxResult mbResult = MessageBox.Show(message,
        caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

      switch (mbResult)
      {
        case MessageBoxResult.Cancel:
          return;
        case MessageBoxResult.OK:
          break;
        default:
          return;
      }
      // The time is the PC clock at the moment of saving, quoted, in two-digit-year
      // yy/MM/dd,HH:mm:ss form. The backslashes make / and : literal characters instead of the
      // culture's date and time separators.
      if (m_setTime)
      {
        GalreraMessagesProvider.GalreraCommand timecommand = new GalreraMessagesProvider.GalreraCommand("write_time");
        string timeString = String.Format(@"""{0:yy\/MM\/dd,HH\:mm\:ss}""", DateTime.Now);
        timecommand.VALUE = timeString;
        commands.Add(timecommand);
      }

      // Each setting is added only if it differs from its device baseline, so the message carries
      // just the edits.
      if (m_logInterval != getUserConfiguredLogInterval())
      {
        GalreraMessagesProvider.GalreraCommand logInterval = new GalreraMessagesProvider.GalreraCommand("write_log_interval");
        logInterval.VALUE = getUserConfiguredLogInterval();
        commands.Add(logInterval);
      }

      if (m_FlashlogInterval!= getUserConfiguredFlashLogInterval())
      {
        GalreraMessagesProvider.GalreraCommand logInterval = new GalreraMessagesProvider.GalreraCommand("write_flashlog_interval");
        logInterval.VALUE = getUserConfiguredFlashLogInterval();
        commands.Add(logInterval);
      }
      // The UART function is written only for units reporting Ethernet, the same case in which
      // UpdateGui shows its row. The value sent is the combo index, which matches the
      // MonitoredDevice numbering.
      if ((Request_Response_Handler.INSTANCE.GALRERA_HAS_ETHERNET) && (m_monitoredDevice != (MonitoredDevice)cmb_monitored_device.SelectedIndex))
      {
        GalreraMessagesProvider.GalreraCommand monitoreddevice = new GalreraMessagesProvider.GalreraCommand("write_uart_1_function");
        monitoreddevice.VALUE = cmb_monitored_device.SelectedIndex;
        commands.Add(monitoreddevice);
      }
      // A reset command always ends the list, after the writes, so every save sends at least this
      // command.
      GalreraMessagesProvider.GalreraCommand command_resetvgr = new GalreraMessagesProvider.GalreraCommand("write_reset_galrera");
      command_resetvgr.VALUE = "";
      commands.Add(command_resetvgr);
      GalreraMessagesProvider.GALRERA_Message program_message = new GalreraMessagesProvider.GALRERA_Message(commands, GalreraMessagesProvider.E_MessageType.RequestAndResonse);

      // Both buttons stay off while the request is out, until UpdateButtons next runs, as
      // UpdateGui does after an Ok reply.
      bt_save.IsEnabled = false;
      bt_undo.IsEnabled = false;
      Request_Response_Handler.INSTANCE.DispatchGalreraRequest(program_message);
    }
    //------------------------------------------------------------------------------------------

    void bt_undo_Click(object sender, RoutedEventArgs e)
    {
      // Drops the pending time write and returns the label to the extrapolated device clock.
      m_setTime = false;
      updateTime();
      cmd_set_time.IsEnabled = true;

      // Writing the controls fires their SelectionChanged and TextChanged handlers, which recolour
      // them against the same baselines. The text box gets the baseline even when it is 0 and
      // logging is off.
      if (m_logInterval == 0)
      {
        cmb_logging_enabled.SelectedIndex = 0;
      }
      else
      {
        cmb_logging_enabled.SelectedIndex = 1;
      }
      txt_log_interval.Text = m_logInterval.ToString();

      if (m_FlashlogInterval == 0)
      {
        cmb_flashlogging_enabled.SelectedIndex = 0;
      }
      else
      {
        cmb_flashlogging_enabled.SelectedIndex = 1;
      }
      txt_flashlog_interval.Text = m_FlashlogInterval.ToString();

      // DEVICE_UNKNOWN casts to -1, which clears the combo selection.
      cmb_monitored_device.SelectedIndex = (int)m_monitoredDevice;
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    void cmd_set_time_Click(object sender, EventArgs e)
    {
      // From here on, updateTime shows the PC clock instead of the device clock.
      m_setTime = true;
      lbl_time.Background = m_changedBrush;
      updateTime();
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    void cmb_logging_enabled_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (m_logInterval != -1)
      {
        // Compares only the off/on state: index 0 means off, and a baseline of 0 means off.
        if ((cmb_logging_enabled.SelectedIndex == 0) != (m_logInterval == 0))
        {
          cmb_logging_enabled.Background = m_changedBrush;

          // If user has selected logging from 'off' automatically populate with default value.
          if ((cmb_logging_enabled.SelectedIndex == 1) && (m_logInterval == 0) && (getUserConfiguredLogInterval() <= 0))
          {
            // Example: with a baseline of 0, the user picks on while the box is empty.
            // getUserConfiguredLogInterval returns -1, so the box gets 15, which fires TextChanged
            // and recolours it.
            txt_log_interval.Text = "15";
          }
        }
        else
        {
          cmb_logging_enabled.Background = m_originalBrush;
        }
      }
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    void txt_log_interval_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Runs the same check as a text edit whenever the box's enabled state flips.
      txt_log_interval_Changed();
    }
    //------------------------------------------------------------------------------------------

    void txt_log_interval_TextChanged(object sender, TextChangedEventArgs e)
    {
      txt_log_interval_Changed();
    }
    //------------------------------------------------------------------------------------------

    void cmb_monitored_device_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // No colouring until a device value is loaded. The selected index is cast to the enum for
      // the comparison.
      if (m_monitoredDevice != MonitoredDevice.DEVICE_UNKNOWN)
      {
        cmb_monitored_device.Background = (m_monitoredDevice != (MonitoredDevice)cmb_monitored_device.SelectedIndex) ? m_changedBrush : m_originalBrush;
      }
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    void txt_flashlog_interval_TextChanged(object sender, TextChangedEventArgs e)
    {
      txt_flashlog_interval_Changed();
    }
    //------------------------------------------------------------------------------------------

    void cmb_flashlogging_enabled_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (m_FlashlogInterval != -1)
      {
        if ((cmb_flashlogging_enabled.SelectedIndex == 0) != (m_FlashlogInterval == 0))
        {
          cmb_flashlogging_enabled.Background = m_changedBrush;

          // If user has selected logging from 'off' automatically populate with default value.
          if ((cmb_flashlogging_enabled.SelectedIndex == 1) && (m_FlashlogInterval == 0) && (getUserConfiguredFlashLogInterval() <= 0))
          {
            txt_flashlog_interval.Text = "15";
          }
        }
        else
        {
          cmb_flashlogging_enabled.Background = m_originalBrush;
        }
      }
      UpdateButtons();
    }
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Reset the page after change in connection status, etc.
    /// </summary>
    public override void ResetPage()
    {
      // Stops the clock timer so that no ticks arrive for old data.
      if (m_timer != null)
      {
        m_timer.Dispose();
      }
      m_timer = null;
      m_setTime = false;
      // Sentinels meaning not loaded; the change handlers skip recolouring while these values
      // hold.
      m_logInterval = -1;
      m_FlashlogInterval = -1;
      m_monitoredDevice = MonitoredDevice.DEVICE_UNKNOWN;
      ChangeBackGroundToOriginal();
      bt_save.IsEnabled = false;
      bt_undo.IsEnabled = false;
    }
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Retrieve data displayed on this GUI form.
    /// </summary>
    public override void RetrievePageInfo()
    {
      // Nothing is sent without a connection. Both reads go in one message, and UpdateGui handles
      // their replies in COMMANDLIST order.
      if (Request_Response_Handler.INSTANCE.VGRCONNECTED)
      {
        List<GalreraMessagesProvider.GalreraCommand> commands = new List<GalreraMessagesProvider.GalreraCommand>()
                { 
                  new GalreraMessagesProvider.GalreraCommand("read_all_param"),
                  new GalreraMessagesProvider.GalreraCommand("read_time")
                };

        GalreraMessagesProvider.GALRERA_Message message = new GalreraMessagesProvider.GALRERA_Message(commands, GalreraMessagesProvider.E_MessageType.RequestAndResonse);

        Request_Response_Handler.INSTANCE.DispatchGalreraRequest(message);
      }
    }
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Update screen with data received from the device.
    /// </summary>
    public override void UpdateGui(GalreraMessagesProvider.GALRERA_Message a_message)
    {
      // Serialises concurrent UpdateGui calls on this page instance.
      lock (this)
      {
        string display_message = "";
        try
        {
          // A non-Ok reply returns at once; the finally block still runs but has no message to
          // show.
          if (a_message.RESPONSE_RESULT != GalreraMessagesProvider.E_MessageResult.Ok)
            return;

          switch (a_message.MESSAGETYPE)
          {
            case GalreraMessagesProvider.E_MessageType.RequestAndResonse:
              foreach (GalreraMessagesProvider.GalreraCommand command in a_message.COMMANDLIST)
              {
                Hashtable ht = new Hashtable();
                bool result;
                // A null ht marks a command that gave no parameter set, so read_all_param reports
                // a parse error instead of reading keys.
                result = command.GetParameterDictionary(ht);
                if (!result) ht = null; // if the command didn't return a parameter set, reset the ht

                switch (command.COMMANDTAG)
                {
                  case "read_all_param":
                    if (ht != null)
                    {
                      // If one of the three keys is absent, ToString on the missing Hashtable
                      // entry throws. That case, and values outside the Int16 range, reach the
                      // catch below and are shown as a message.
                      string value = ht["log.interval"].ToString();
                      // Only the exact string 0 means off; in that case the text box keeps its
                      // previous text.
                      if (value == "0")
                      {
                        cmb_logging_enabled.SelectedIndex = 0;
                        m_logInterval = 0;
                      }
                      else
                      {
                        cmb_logging_enabled.SelectedIndex = 1;
                        txt_log_interval.Text = value;
                        m_logInterval = Convert.ToInt16(value);
                      }

                      value = ht["logFlash.interval"].ToString();
                      if (value == "0")
                      {
                        cmb_flashlogging_enabled.SelectedIndex = 0;
                        m_FlashlogInterval = 0;
                      }
                      else
                      {
                        cmb_flashlogging_enabled.SelectedIndex = 1;
                        txt_flashlog_interval.Text = value;
                        m_FlashlogInterval = Convert.ToInt16(value);
                      }

                      value = ht["uart.1.function"].ToString();
                      m_monitoredDevice = (MonitoredDevice)Convert.ToInt16(value);
                      // Values outside -1 to 2, such as 5, fall back to DEVICE_UNKNOWN, which
                      // leaves the combo with no selection.
                      if ((m_monitoredDevice < MonitoredDevice.DEVICE_UNKNOWN) || (m_monitoredDevice > MonitoredDevice.DEVICE_LAST))
                      {
                        m_monitoredDevice = MonitoredDevice.DEVICE_UNKNOWN;
                      }
                      cmb_monitored_device.SelectedIndex = (int)m_monitoredDevice;

                      // The row is shown only for units with Ethernet; a zero height hides it.
                      if (Request_Response_Handler.INSTANCE.GALRERA_HAS_ETHERNET)
                      {
                        grd_monitored_device.Height = GridLength.Auto;
                      }
                      else
                      {
                        grd_monitored_device.Height = (GridLength)new GridLengthConverter().ConvertFromString("0");
                      }
                    }
                    else
                    {
                      // The localised error text is passed to DispatchMessageBox on a thread-pool
                      // thread instead of being shown inline.
                      System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox),
                                                                     m_rm.GetString("PARSE_PARAMETER_ERROR", CultureManager.UICulture));
                    }
                    break;

                  case "read_time":
                    // Expects six numbers separated by slash, comma and colon: two-digit year,
                    // month, day, hour, minute and second, with 2000 added to the year. Fewer
                    // fields throw when timecal is indexed, and an invalid date throws from
                    // DateTime; both reach the catch.
                    String timeString = command.GetParameterValue();
                    String[] timesplit = timeString.Split('/', ',' ,':');
                    int[] timecal = new int[timesplit.Length];
                    for (int j = 0; j < timesplit.Length; j++)
                    {
                      timecal[j] = Convert.ToInt16(timesplit[j]);
                    }
                    m_galreraTime = new DateTime(2000 + timecal[0], timecal[1], timecal[2], timecal[3], timecal[4], timecal[5]);
                    // Records the PC clock at the same moment, so updateTime can extrapolate from
                    // it.
                    m_systemTime = DateTime.Now;
                    if (m_timer != null)
                    {
                      m_timer.Dispose();
                    }
                    // Any previous timer is disposed first, so only one ticks. The first tick
                    // comes after 1000 ms, then one every 1000 ms.
                    m_timer = new Timer(tick, null, 1000, 1000);
                    updateTime();
                    break;
                }
              } 
              break;
            case GalreraMessagesProvider.E_MessageType.InternetReady:
              // Clears the busy state held by the firmware update page.
              UpdateFirmwarePage.SwitchInternetBusyStatus(false);

              break;
          }
          // Runs after every Ok reply that gets this far, so it also re-enables the buttons that
          // bt_save_Click turned off if anything still differs.
          UpdateButtons();
        }
        catch (Exception ex)
        {
          // The exception text is queued for DispatchMessageBox from the finally block, on a
          // thread-pool thread.
          display_message = ex.Message;
        }
        finally
        {
          if (display_message != "")
          {
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(Request_Response_Handler.INSTANCE.DispatchMessageBox), display_message);
          }
        }
      } // end Monitor
    }
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Change controls that are red back to original background colour (white)
    /// </summary>
    public void ChangeBackGroundToOriginal()
    {
      lbl_time.Background = m_originalBrush;
      cmb_monitored_device.Background = m_originalBrush;
      txt_log_interval.Background = m_originalBrush;
      cmb_logging_enabled.Background = m_originalBrush;
      txt_flashlog_interval.Background = m_originalBrush;
      cmb_flashlogging_enabled.Background = m_originalBrush;
    }
    //------------------------------------------------------------------------------------------

    /// <summary>
    /// Updates the state of the buttons used on this form.
    /// </summary>
    public void UpdateButtons()
    {
      // undoEnabled gathers every difference from the baselines. saveEnabled is set when an
      // interval is unparsable and then blocks saving. Example: with a log baseline of 15, a box
      // showing 20 turns undo and save on, while a box showing abc gives -1, so undo is on and
      // save is off.
      bool undoEnabled = false;
      bool saveEnabled = false;


      undoEnabled |= m_setTime;
      undoEnabled |= (m_logInterval != getUserConfiguredLogInterval());
      undoEnabled |= (m_FlashlogInterval!= getUserConfiguredFlashLogInterval()); 
      // An unparsable memory-log or flash-log interval blocks save but not undo.
      saveEnabled |= (getUserConfiguredLogInterval() < 0);
      saveEnabled |= (getUserConfiguredFlashLogInterval() < 0);
      undoEnabled |= (m_monitoredDevice != (MonitoredDevice)cmb_monitored_device.SelectedIndex);


      // If anything on the form has changed enable the buttons to allow changes to be
      // saved or changes reset.
      if (undoEnabled)
      {
        bt_undo.IsEnabled = true;
        bt_save.IsEnabled = !saveEnabled;
      }
      else
      {
        bt_save.IsEnabled = false;
        bt_undo.IsEnabled = false;
        // With nothing changed, every highlight is cleared, including any error colour.
        ChangeBackGroundToOriginal();
      }
    }
    //------------------------------------------------------------------------------------------

    void updateTime()
    {
      DateTime systemTime = DateTime.Now;
      // Device time is extrapolated: if the device reported 10:00:00 when the PC read 12:00:05, a
      // PC reading of 12:00:35 shows 10:00:30.
      DateTime now = m_setTime ? systemTime : m_galreraTime.Add(systemTime.Subtract(m_systemTime));
      // The f format gives the culture's long date with short time, so seconds are not shown.
      lbl_time.Content = now.ToString("f");
    }
    //------------------------------------------------------------------------------------------

    void tick(Object state)
    {
      // System.Threading.Timer calls this on a thread-pool thread. Invoke runs updateTime on the
      // UI thread that owns lbl_time and waits for it to finish.
      this.Dispatcher.Invoke(new Action<Object>((a) => { updateTime(); }), state);
    }
    //------------------------------------------------------------------------------------------

    int getUserConfiguredLogInterval()
    {
      // Returns 0 when logging is off (index 0, text ignored), the parsed text when on, and -1
      // when on but unparsable, for example empty. Negative typed numbers come back as they are.
      int interval = 0;
      // Could log enabled but no time specified
      if ((cmb_logging_enabled.SelectedIndex != 0) && (!Int32.TryParse(txt_log_interval.Text, out interval)))
      {
        interval = -1;
      }
      return interval;
    }
    //------------------------------------------------------------------------------------------

    int getUserConfiguredFlashLogInterval()
    {
      // Same rule as getUserConfiguredLogInterval, applied to the flash-log controls.
      int interval = 0;
      // Could log enabled but no time specified
      if ((cmb_flashlogging_enabled.SelectedIndex != 0) && (!Int32.TryParse(txt_flashlog_interval.Text, out interval)))
      {
        interval = -1;
      }
      return interval;
    }
    //------------------------------------------------------------------------------------------
  }
}
