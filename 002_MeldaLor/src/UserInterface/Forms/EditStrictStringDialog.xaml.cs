/*
 * Shows a modal WPF dialog for editing a string that must pass a caller-supplied validator. Every
 * text change runs the validator, which tints the box salmon and disables OK on failure. OK copies
 * the text into Text and sets DialogResult to true. EditString opens the dialog and returns the
 * edited text only when it was accepted.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MeldaLor.UserInterface.Forms
{
	public partial class EditStrictStringDialog : Window
	{
		private readonly ValidateStrictStringCallback validateCallback;

		public string Text { get; private set; }

		private EditStrictStringDialog(string text, ValidateStrictStringCallback validateCallback, Window owner, string title, string toolTip, string prefix, string postfix)
		{
			InitializeComponent();

			txt_value.TextChanged += txt_value_TextChanged;
			cmd_ok.Click += cmd_ok_Click;

			this.Text = text ?? "";
			this.validateCallback = validateCallback;
			this.txt_value.Text = this.Text;

			this.Owner = owner;
			this.Title = title;

			this.txt_value.ToolTip = toolTip;
			this.lbl_prefix.Content = prefix;
			this.lbl_postfix.Content = postfix;

			// Validates the starting text once, so the OK button and colour are correct before any
			// edit. The handler never reads its event args, so passing null is harmless.
			txt_value_TextChanged(txt_value, null);

			txt_value.Focus();
		}

		private void txt_value_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (validateCallback(txt_value.Text))
			{
				txt_value.Background = Brushes.White;
				cmd_ok.IsEnabled = true;
			}
			else
			{
				txt_value.Background = Brushes.Salmon;
				cmd_ok.IsEnabled = false;
			}
		}

		private void cmd_ok_Click(object sender, RoutedEventArgs e)
		{
			this.Text = txt_value.Text;
			this.DialogResult = true;
			this.Close();
		}

		public static string EditString(string text, ValidateStrictStringCallback validateCallback, Window owner, string title, string toolTip, string prefix, string postfix)
		{
			var dlg = new EditStrictStringDialog(text, validateCallback, owner, title, toolTip, prefix, postfix);
			dlg.ShowDialog();

			// If the dialog is closed any other way, DialogResult is false or null, so the caller
			// gets back its original argument, even if that was null.
			return dlg.DialogResult ?? false ? dlg.Text : text;
		}

		public static string EditString(string text, ValidateStrictStringCallback validateCallback, Window owner, string title, string toolTip)
		{
			// Uses empty prefix and postfix labels.
			return EditString(text, validateCallback, owner, title, toolTip, "", "");
		}
	}
}
