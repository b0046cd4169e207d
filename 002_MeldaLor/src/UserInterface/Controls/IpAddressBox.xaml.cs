using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace MeldaLor.UserInterface.Controls
{
  /// <summary>
  /// User control specifically for entering IP addresses
  /// <remarks>You can set the <see cref="IpAddress"/> or <see cref="Content"/> properties.</remarks>
  /// </summary>
  public partial class IpAddressBox : UserControl
  {
    /// <summary>
    /// Octet boxes must be named octet0 to octet3; lookups and focus moves build these names.
    /// </summary>
    const string OCTET_FIELD_PREFIX = "octet";
    const int OCTET_COUNT = 4;

    #region public properties
    /// <summary>
    /// <see cref="DependencyProperty"/> for the <see cref="Content"/> property.
    /// </summary>
    public static DependencyProperty ContentProperty = DependencyProperty.Register(
      "Content", typeof(object), typeof(IpAddressBox),
      new PropertyMetadata("", ContentChanged), ValidateContent);

    /// <summary>
    /// Content. Should be a string in IP4 dotted notation.
    /// </summary>
    public object Content
    {
      get { return GetValue(ContentProperty); }
      set { SetValue(ContentProperty, value); }
    }

    /// <summary>
    /// IP address. 
    /// </summary>
    /// <remarks>
    /// This property returns a string representation of the input IP address in dotted notation. 
    /// Each octet in the value is guaranteed to be a valid unsigned byte. Incomplete IP addresses are
    /// represented using zeros.
    /// </remarks>
    public string IpAddress
    {
      // Shares ContentProperty with Content, so ValidateContent guarantees a string here.
      get { return (string)GetValue(ContentProperty); }
      set { SetValue(ContentProperty, value); }
    }

    /// <summary>
    /// Raised when the IP address changes. Note: you can still avoid using this 
    /// event and data bind the <see cref="IpAddress"/> property instead.
    /// </summary>
    public event AddressChangedEventHandler AddressChanged;
    #endregion


    /// <summary>
    /// Called when content property changes - overwrite sub-components with IP Address details
    /// </summary>
    /// <param name="d">UserControl that on stack requires a change in content to update decomposed parts</param>
    /// <param name="e">provides data about the changed event</param>
    static void ContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      IpAddressBox addr = (IpAddressBox)d;
      addr.ContentChanged();
    }

    void ContentChanged()
    {
      // False while TextChangedHandler writes the property, so the boxes being typed in are not
      // rewritten.
      if (updateUi)
      {
        string[] parts = IpAddress.Split('.');
        // Stops the box updates below from re-entering TextChangedHandler and writing the property
        // back.
        updateProperty = false;
        for (int i = 0; i < OCTET_COUNT; i++)
        {
          TextBox tb = (TextBox)FindName(OCTET_FIELD_PREFIX + i);
          // An empty address clears all four boxes; ValidateContent ensures anything else has
          // exactly four parts.
          if (IpAddress == "")
          {
            tb.Text = "";
          }
          else
          {
            string text = parts[i];
            // For example "010" becomes "10".
            text = Convert.ToByte(text).ToString(); // validation, and trim leading zeros.
            tb.Text = text;
          }
        }
        updateProperty = true;
      }
      if (AddressChanged != null)
      {
        AddressChanged(this);
      }
    }

    static bool ValidateContent(object value)
    {
      if (!(value is string)) return false;

      string str = (string)value;

      if (str == "") // empty optional
      {
        return true;
      }

      string[] parts = str.Split('.');
      // Exactly four dot-separated byte values, or an empty string, are accepted; anything else
      // rejects the assignment.
      if (parts.Length != OCTET_COUNT) return false;
      try
      {
        for (int i = 0; i < parts.Length; i++)
        {
          // Convert.ToByte catches leading zeros, and whitespace.
          Convert.ToByte(parts[i]);
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    bool updateUi = true;
    bool updateProperty = true;
    #region constructor
    /// <summary>
    /// User controlled defaults
    /// </summary>
    public IpAddressBox()
    {
      InitializeComponent();
    }
    //------------------------------------------------------------------------------------------

    bool AdvanceFocus(TextBox current, bool forwards = true)
    {
      return AdvanceFocus(current, forwards, true);
    }
    //------------------------------------------------------------------------------------------

    bool AdvanceFocus(TextBox current, bool forwards, bool selectAll)
    {
      // The field number is the last character of the name, so there must be at most ten fields; 3
      // and 0 are the ends.
      int fieldNumber = Convert.ToInt32(current.Name.Substring(current.Name.Length - 1));
      int limit = forwards ? 3 : 0;

      if (fieldNumber == limit)
      {
        return false;
      }
      else
      {
        fieldNumber = fieldNumber + (forwards ? 1 : -1);
        TextBox up = (TextBox)FindName(current.Name.Substring(0, current.Name.Length - 1) + fieldNumber);
        up.Focus();

        if (!selectAll)
        {
          up.SelectionLength = 0;
          if (!forwards)
          {
            up.SelectionStart = up.Text.Length;
          }
        }
      }
      return true;
    }
    //------------------------------------------------------------------------------------------

    private void TextInputHandler(object sender, TextCompositionEventArgs e)
    {
      TextBox tb = (TextBox)sender;
      // sadly there no way to internally set handled = false and hope for the event to be handled by the underlying textbox,
      // so we have to manage all text input ourselves.

      string s =
        tb.Text.Substring(0, tb.SelectionStart) +
        e.Text +
        tb.Text.Substring(tb.SelectionStart + tb.SelectionLength);

      if (e.Text == "")
      {
        return;
      }

      char firstTextChar = e.Text.ToCharArray()[0];

      if (firstTextChar >= '0' && firstTextChar <= '9')
      {
        byte octetValue;
        if (!Byte.TryParse(s, out octetValue)) // validate.
        {
          System.Media.SystemSounds.Beep.Play();
          e.Handled = true;
          return;
        }
        // The last allowed digit is inserted here and focus moves on, so typing runs across the
        // octets.
        if (s.Length >= tb.MaxLength)
        {
          // Because the text is automatically selected, we need to manipulate
          // the text and caret ourselves - otherwise the first character is replaced.
          e.Handled = true;
          int caretPosition = tb.SelectionStart + 1;
          tb.Text = s;
          tb.SelectionStart = caretPosition;
          AdvanceFocus(tb, true);
        }
        return;
      }
      else if (firstTextChar == '.')
      {
        e.Handled = true;
        // A dot advances only with a bare caret after at least one character; otherwise it is
        // swallowed without a beep.
        if (!(tb.SelectionLength == 0 && tb.SelectionStart > 0))
        {
          return;
        }
        if (AdvanceFocus(tb, true))
        {
          return;
        }
      }

      // Reached for any other character, and for a dot in the last octet.
      System.Media.SystemSounds.Beep.Play();
      e.Handled = true;
    }
    //------------------------------------------------------------------------------------------

    void TextChangedHandler(object sender, TextChangedEventArgs e)
    {
      if (!updateProperty) return;

      TextBox tb = (TextBox)sender;
      try
      {
        // They type a character, the IpAddressBox property should be updated.
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < OCTET_COUNT; i++)
        {
          if (i != 0)
          {
            sb.Append(".");
          }
          TextBox octet = (TextBox)FindName(OCTET_FIELD_PREFIX + i);
          // Empty octets count as 0, so a partly typed address reads as, for example, 192.168.0.0.
          if (octet.Text == "")
          {
            sb.Append("0");
          }
          else
          {
            sb.Append(Convert.ToByte(octet.Text));
          }
        }
        // Stops ContentChanged from rewriting the boxes while the user is typing.
        updateUi = false;
        IpAddress = sb.ToString();
        updateUi = true;
      }
      catch
      {
        //"If the framework catches any exceptions that are thrown within the text callback, the callback is removed." - writeprotected status lost.
        tb.Text = "";
        System.Media.SystemSounds.Beep.Play();
      }
    }
    //------------------------------------------------------------------------------------------

    void KeyDownHandler(object sender, KeyEventArgs e)
    {
      TextBox tb = (TextBox)sender;
      switch (e.Key)
      {
        case Key.Right:
          if (tb.SelectionStart == tb.Text.Length)
          {
            AdvanceFocus(tb, true, false);
            e.Handled = true;
          }
          break;
        case Key.Left:
          if (tb.SelectionStart == 0)
          {
            AdvanceFocus(tb, false, false);
            e.Handled = true;
          }
          break;

        case Key.Back:
          if (tb.SelectionStart == 0 && tb.SelectionLength == 0)
          {
            // Not marked handled, so the backspace also runs in the previous box, deleting its
            // last character.
            AdvanceFocus(tb, false, false);
          }
          break;
      }
    }
    #endregion
  }
}
