/*
 * Code-behind for a page derived from BasePage; its constructor only loads the layout defined in
 * the matching XAML file.
 */
using System.Windows;
using System.Windows.Controls;
using Infralution.Localization.Wpf;
using MeldaLor.UserInterface;

namespace MeldaLor.UserInterface
{
    /// <summary>
    /// Interaction logic for PleaseConnectGALRERA.xaml
    /// </summary>
    public partial class PleaseConnectGALRERA : BasePage
    {
        public PleaseConnectGALRERA()
        {
            InitializeComponent();
        }
    }
}
