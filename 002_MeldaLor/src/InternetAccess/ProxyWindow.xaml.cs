using System;
using System.Net;
using System.Windows;
using MeldaLor.UserInterface;

namespace MeldaLor.InternetAccess
{
	/// <summary>
	/// Asks the user name and password for the proxy. The callback gets true after OK and false
	/// after Cancel or closing, exactly once.
	/// </summary>
	public partial class ProxyWindow : Window
	{
		private readonly RetrieveInternetCallback callback;
		private bool answer;

		public ProxyWindow(string proxyAddress, WebRequest request, HttpWebResponse response, RetrieveInternetCallback callback)
		{
			InitializeComponent();

			cmd_ok.Click += cmd_ok_Click;
			cmd_cancel.Click += cmd_cancel_Click;
			Closed += ProxyWindow_Closed;

			this.callback = callback;
			this.lbl_proxy.Content = proxyAddress;
			txt_user.Focus();
		}

		private void cmd_ok_Click(object sender, RoutedEventArgs e)
		{
			FirmwareHandler.s_proxy_user = txt_user.Text;
			FirmwareHandler.s_proxy_password = pwd_password.Password;
			answer = true;
			this.Close();
		}

		private void cmd_cancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void ProxyWindow_Closed(object sender, EventArgs e)
		{
			if (callback != null)
			{
				callback(answer);
			}
		}
	}
}
