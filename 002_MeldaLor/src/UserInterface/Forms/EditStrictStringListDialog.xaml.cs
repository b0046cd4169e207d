/*
 * Modal dialog for editing a delimiter-separated string list as a sorted list box. EditList builds
 * the dialog, shows it and returns the rejoined list on OK, or the unchanged input otherwise.
 * Adding and editing go through EditStrictStringDialog, which uses the validation callback. A
 * pre-edit callback turns a stored entry into its editable form, and a post-edit callback turns
 * edited text back into stored form. AddString keeps the collection sorted, and cmd_add is
 * disabled whenever the count reaches a positive maxEntries.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeldaLor.UserInterface.Forms
{
    /// <summary>
    /// Interaction logic for EditStrictStringListDialog.xaml
    /// </summary>
    public partial class EditStrictStringListDialog : Window
    {
        private readonly char delimeter;
        /// <summary>
        /// Zero or negative means no limit. Every limit check first tests maxEntries &gt; 0.
        /// </summary>
        private readonly int maxEntries;
        private readonly ValidateStrictStringCallback validateCallback;
        private readonly PreEditStrictStringCallback preEditCallback;
        private readonly PostEditStrictStringCallback postEditCallback;
        private readonly string addTitle;
        private readonly string editTitle;
        private readonly string editToolTip;
        private readonly string editPrefix;
        private readonly string editPostfix;

        /// <summary>
        /// Holds the input list until OK rebuilds it from the entries. Only EditList reads it, and
        /// only after OK.
        /// </summary>
        public string StringList { get; private set; }

        /// <summary>
        /// The list box is bound to this collection through DataContext, so every insert and
        /// removal here shows up in the list.
        /// </summary>
        private readonly ObservableCollection<string> strings = new ObservableCollection<string>();

        // Private EDIT ONLY constructor - don't allow user to change it
        private EditStrictStringListDialog(string list, char delimeter, int maxEntries,
            ValidateStrictStringCallback validateCallback, PreEditStrictStringCallback preEditCallback,
            PostEditStrictStringCallback postEditCallback, Window owner,
            string listWindowTitle, string addTitle, string editTitle, string editToolTip,
            string editPrefix, string editPostfix)
        {
            InitializeComponent();

            // associate events with methods
            //----------------------------------------
            lst_strings.KeyDown += new KeyEventHandler(lst_strings_KeyDown);
            lst_strings.MouseDoubleClick += new MouseButtonEventHandler(lst_strings_MouseDoubleClick);
            lst_strings.SelectionChanged += new SelectionChangedEventHandler(lst_strings_SelectionChanged);
            cmd_add.Click += new RoutedEventHandler(cmd_add_Click);
            cmd_edit.Click += new RoutedEventHandler(cmd_edit_Click);
            cmd_remove.Click += new RoutedEventHandler(cmd_remove_Click);
            cmd_ok.Click += new RoutedEventHandler(cmd_ok_Click);
            //----------------------------------------

            // set string list
            if (list == null) list = "";
            this.StringList = list;
            if (this.StringList != "")
            {
                // The constructor parameter is used here because the readonly fields are assigned
                // further down. Splitting "a;;b;" on ';' gives "a", "", "b" and "", and the empty
                // pieces are skipped. Repeated values in the input are kept, since AddString does
                // no duplicate check.
                string[] vals = this.StringList.Split(new char[]{delimeter});
                foreach (string s in vals)
                    if (!string.IsNullOrEmpty(s)) AddString(s);
            }

            // verify we're still within limit
            if (maxEntries > 0 && strings.Count >= maxEntries)
                cmd_add.IsEnabled = false;

            // data bind list
            lst_strings.DataContext = strings;

            // store parameters
            this.delimeter        = delimeter;
            // Readonly fields can only be set in the constructor, and the handlers read these
            // values later.
            this.maxEntries       = maxEntries;
            this.validateCallback = validateCallback;
            this.preEditCallback  = preEditCallback;
            this.postEditCallback = postEditCallback;

            this.Owner            = owner;
            this.Title            = listWindowTitle;
            this.addTitle         = addTitle;
            this.editTitle        = editTitle;
            this.editToolTip      = editToolTip;
            this.editPrefix       = editPrefix;
            this.editPostfix      = editPostfix;
        }

        public static string EditList(string list, char delimeter, int maxEntries,
            ValidateStrictStringCallback validateCallback, PreEditStrictStringCallback preEditCallback,
            PostEditStrictStringCallback postEditCallback, Window owner,
            string listWindowTitle, string addTitle, string editTitle, string editToolTip,
            string editPrefix, string editPostfix)
        {
            EditStrictStringListDialog dlg = new EditStrictStringListDialog(
                list, delimeter, maxEntries, validateCallback, preEditCallback, postEditCallback,
                owner, listWindowTitle, addTitle, editTitle, editToolTip, editPrefix, editPostfix);
            dlg.ShowDialog();
            // On cancel the original argument is returned, not the empty string the constructor
            // substitutes for null.
            if (dlg.DialogResult == true)
                return dlg.StringList;
            else
                return list;
        }

        public static string EditList(string list, char delimeter, int maxEntries,
            ValidateStrictStringCallback validateCallback, PreEditStrictStringCallback preEditCallback,
            PostEditStrictStringCallback postEditCallback, Window owner,
            string listWindowTitle, string addTitle, string editTitle, string editToolTip)
        {
            // Same as the full overload, with empty prefix and postfix texts.
            return EditList(list, delimeter, maxEntries, validateCallback, preEditCallback,
                postEditCallback, owner, listWindowTitle, addTitle, editTitle, editToolTip, "", "");
        }

        #region Event Handlers
        private void lst_strings_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Backspace and Delete both remove the selected entry.
                case Key.Back:   // fall through
                case Key.Delete:
                    RemoveCurrentString();
                    break;
                case Key.Return:   // allow for Edit on Enter
                    EditCurrentString();
                    break;
            }
        }

        private void lst_strings_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditCurrentString();
        }

        private void lst_strings_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, which disables both edit and remove.
            bool isSelectionValid = (lst_strings.SelectedIndex >= 0);
            cmd_edit.IsEnabled = isSelectionValid;
            cmd_remove.IsEnabled = isSelectionValid;
        }

        private void cmd_add_Click(object sender, RoutedEventArgs e)
        {
            // Passing null opens the edit dialog with no starting text.
            string currentItem = EditStrictStringDialog.EditString(null, validateCallback, this,
                addTitle, editToolTip, editPrefix, editPostfix);
            // Post-edit runs before the duplicate check, so duplicates are judged on the converted
            // form.
            if (postEditCallback != null)
                currentItem = postEditCallback.Invoke(currentItem);
            // Empty results and entries already present are not added. A duplicate therefore just
            // selects the existing entry.
            if (!string.IsNullOrEmpty(currentItem) && !strings.Contains(currentItem)){
                AddString(currentItem);
                // Once a positive limit is reached, adding stays disabled until
                // RemoveCurrentString brings the count back below it.
                if (maxEntries > 0 && strings.Count >= maxEntries)
                    cmd_add.IsEnabled = false;
            }
            // Selects the added or existing entry. If nothing matches, the selection stays as it
            // was.
            SelectString(currentItem);
        }

        private void cmd_edit_Click(object sender, RoutedEventArgs e)
        {
            EditCurrentString();
        }

        private void cmd_remove_Click(object sender, RoutedEventArgs e)
        {
            RemoveCurrentString();
        }

        private void cmd_ok_Click(object sender, RoutedEventArgs e)
        {
            // create list string from boxes
            String temp = "";
            foreach (String s in strings)
            {
                // For entries "a" and "b" with ';' this builds "a;b;". The Substring below drops
                // the trailing delimiter to give "a;b". With no entries the result is "".
                temp += s + delimeter;
            }
            StringList = temp;
            if (StringList.Length > 0)
                StringList = StringList.Substring(0, StringList.Length - 1);

            DialogResult = true;
            this.Close();
        }
        #endregion

        private void SelectString(String s)
        {
            // Selects the first equal entry and leaves the selection unchanged if none matches.
            for (int i = 0; i < strings.Count; i++)
                if (strings[i] == s)
                {
                    lst_strings.SelectedIndex = i;
                    break;
                }
        }

        /// <summary>
        /// Pre-edit converts the stored value into its editable form. Post-edit runs only when the
        /// dialog returns text different from what it was given; otherwise the entry stays as it
        /// is. The entry is removed and re-added so the sort order holds. The count does not
        /// change, so the limit is unaffected.
        /// </summary>
        private void EditCurrentString()
        {
            if (lst_strings.SelectedIndex >= 0)
            {
                string currItem = (string)(lst_strings.SelectedItem);
                string toEdit = (preEditCallback == null) ? currItem : preEditCallback.Invoke(currItem);
                string editItem = EditStrictStringDialog.EditString(toEdit, validateCallback, this,
                    editTitle, editToolTip, editPrefix, editPostfix);
                if (editItem != toEdit && postEditCallback != null)
                    editItem = postEditCallback.Invoke(editItem);
                // Example: pre-edit turns "a" into "A", the user types "B" and post-edit gives
                // "b". Since "b" differs from both "a" and "A", "a" is replaced and "b" goes into
                // its sorted place.
                if (editItem != currItem && editItem != toEdit)
                {
                    strings.Remove(currItem);
                    AddString(editItem);
                    SelectString(editItem);
                }
            }
        }

        // insert into list in a sorted manner
        private void AddString(String s)
        {
            for (int i = 0; i < strings.Count; i++)
            {
                // Uses String.CompareTo, which compares by the current culture. The new string is
                // inserted before the first entry that is greater than or equal to it. With
                // "apple" and "cherry", "banana" goes in at index 1, and an equal string lands
                // before its twin.
                if (s.CompareTo(strings[i]) <= 0)
                {
                    strings.Insert(i, s);
                    return;
                }
            }
            strings.Add(s);
        }

        private void RemoveCurrentString()
        {
            int selectedIndex = lst_strings.SelectedIndex;
            // Nothing happens if no entry is selected.
            if (selectedIndex < 0) return;

            strings.RemoveAt(selectedIndex);
            // If the last entry was removed, the selection moves up one. With three entries,
            // removing index 2 selects index 1. Removing the only entry gives -1, so nothing is
            // selected and the selection handler disables edit and remove.
            if (selectedIndex == strings.Count)
                selectedIndex--;
            lst_strings.SelectedIndex = selectedIndex;

            // Re-enables adding as soon as the count drops below a positive limit.
            if (maxEntries > 0 && strings.Count < maxEntries)
                cmd_add.IsEnabled = true;
        }
    }
}
