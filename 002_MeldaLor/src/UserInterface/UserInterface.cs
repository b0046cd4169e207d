/*
 * Declares one callback delegate that takes a single untyped argument and returns nothing.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;

namespace MeldaLor.UserInterface
{
    /// <summary>
    /// The data arrives as Object, so handlers must cast it themselves.
    /// </summary>
    public delegate void RetrieveInternetCallback(Object a_data);
    
}
