using System;

namespace MeldaLor.RequestController
{
  /// <summary>
  /// Used to update the GUI on the message box.
  /// </summary>
  /// <param name="a_data">The data returned from the GALRERA.</param>
  public delegate void WINDOW_GUI_HANDLER(Object a_data);
}
