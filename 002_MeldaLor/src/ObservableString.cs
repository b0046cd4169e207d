/*
 * Holds one string and raises PropertyChanged naming "Value" whenever that text changes. Setting
 * the same text again raises nothing.
 */
using System.ComponentModel;
using System;

namespace MeldaLor
{
    public class ObservableString : INotifyPropertyChanged
    {
        public ObservableString(string value)
        {
            Value = value;
        }

        public ObservableString() : this("")
        {
        }

        public string Value
        {
            get { return _value; }
            set
            {
                // string.Equals compares ordinally and counts two nulls as equal, so reassigning
                // identical text, or null over null, skips the event.
                if (!string.Equals(Value, value))
                {
                    _value = value;
                    OnPropertychanged(new PropertyChangedEventArgs("Value"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertychanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        public override string ToString()
        {
            return Value;
        }

        private string _value;
    }
}
