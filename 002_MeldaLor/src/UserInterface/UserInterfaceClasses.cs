using System.IO.Ports;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;

using MeldaLor.GALRERAAccess;
using MeldaLor.UserInterface.Forms;
using MeldaLor.GalreraMessagesProvider;

namespace MeldaLor.UserInterface
{
}
