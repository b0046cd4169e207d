using System.Windows;
using MeldaLor.RequestController;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
  /// <summary>
  /// Interaction logic for StoreTracesPage.xaml.
  /// </summary>
  public partial class StoreTracesPage : BasePage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="StoreTracesPage" />
    /// class and sets the GUI handler in the base class.
    /// </summary>
    public StoreTracesPage()
    {
      // InitializeComponent must run before the handler is registered, so that UpdateGui never
      // sees unbuilt controls.
      InitializeComponent();
      // Registers UpdateGui with the base class so that messages routed to this page reach it.
      SetGuiHandler(UpdateGui);
    }
    
    private void bt_save_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_email_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_view_trace_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    private void bt_remove_all_Click(object sender, RoutedEventArgs e)
    {
      MessageBox.Show("Functionality not implemented yet!");
    }

    #region IPage implementation

    /// <summary>
    /// Called by the Request_Response_Handler instance to update
    /// the received gui values.
    /// </summary>
    /// <param name="a_message"></param>
    public override void UpdateGui(GALRERA_Message a_message)
    {
      // Only request-and-response messages are examined. Every other message type falls through
      // and has no effect.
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
