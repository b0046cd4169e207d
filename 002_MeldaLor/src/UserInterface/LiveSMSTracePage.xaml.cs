using System.Windows;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
  /// <summary>
  /// Interaction logic for LiveSMSTracePage.xaml.
  /// </summary>
  public partial class LiveSMSTracePage : BasePage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="LiveSMSTracePage" />
    /// class and sets the GUI handler in the base class.
    /// </summary>
    public LiveSMSTracePage()
    {
      // Controls must exist before UpdateGui can be called.
      InitializeComponent();
      // Registers UpdateGui with the base class as the handler for incoming messages.
      SetGuiHandler(UpdateGui);
    }

    private void bt_save_trace_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_email_trace_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_start_trace_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_stop_trace_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_clear_trace_Click(object sender, RoutedEventArgs e)
    {
      // Empties only the displayed text. Nothing is sent to the device.
      txt_box_trace.Clear();
    }

    #region IPage implementation

    /// <summary>
    /// Called by the Request_Response_Handler instance to update
    /// the received gui values.
    /// </summary>
    /// <param name="a_message"></param>
    public override void UpdateGui(GALRERA_Message a_message)
    {
      // Only request-and-response messages are examined. Other types fall through and have no
      // effect.
      switch (a_message.MESSAGETYPE)
      {
        case E_MessageType.RequestAndResonse:
          for (int i = 0; i < a_message.COMMANDLIST.Count; i++)
          {
            
          }
          break;
      }
    }

    #endregion
  }
}
