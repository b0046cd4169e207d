/*
 * Declares two delegate types, each taking one object and returning nothing.
 */
using System;
using System.Windows;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor
{
  public delegate void Callback(Object a);
  public delegate void SetGuiCallback(Object a_string);

}
