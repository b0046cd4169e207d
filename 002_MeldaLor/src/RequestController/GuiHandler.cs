using System.Linq;

namespace MeldaLor.RequestController
{
  /// <summary>
  /// Used to update the GUI with the latest information from the GALRERA.
  /// </summary>
  /// <param name="a_data">Data returned by the GALRERA</param>
  public delegate void GUI_HANDLER(GalreraMessagesProvider.GALRERA_Message a_data);
}
