using System;
using System.Windows;
using System.Windows.Controls;


namespace MeldaLor.UserInterface.Controls
{
    /// <summary>
    /// This event is raised by an AddressControl when any of the addressing
    /// fields changes.
    /// </summary>
    public delegate void AddressChangedEventHandler(Object Sender);
}
