/*
 * Code-behind for a dialog that takes a live-stream address in an editable combo box. The combo
 * box drop-down opens on a double-click and closes when the pointer leaves, and Cancel empties the
 * text before closing the window. Backspace and Delete are carried out by hand on the combo box
 * text so the drop-down stays open after each deletion.
 */
namespace ESRI.ArcGIS.Video.Integration.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for VideoAddLiveStreamWindow.xaml
    /// </summary>
    ///
    public partial class VideoAddLiveStreamWindow : Window
    {
        public VideoAddLiveStreamWindow()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // The address is emptied before closing, so the combo box no longer holds what was
            // typed once Cancel is chosen.
            this.udpAddressComboBox.Text = string.Empty;
            this.Close();
        }

        private void udpAddressComboBox_MouseLeave(object sender, MouseEventArgs e)
        {
            ((ComboBox)sender).IsDropDownOpen = false;
        }

        private void udpAddressComboBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((ComboBox)sender).IsDropDownOpen = true;
        }

        private void udpAddressComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ComboBox theComboBox = (ComboBox)sender;
            // PART_EditableTextBox is the text box inside an editable ComboBox template; its
            // selection gives the caret position and any selected span.
            TextBox textBox = theComboBox.Template.FindName("PART_EditableTextBox", theComboBox) as TextBox;
            int caretIndex = textBox.SelectionStart;

            // Nothing is done when the text is empty or the caret is at the very start, so those
            // keys fall through to the default handling.
            if (theComboBox.Text != null && theComboBox.Text.Length > 0 && caretIndex > 0)
            {
                if (e.Key == Key.Back)
                {
                    int numChars = -1;
                    // With a selection, Backspace removes the selected span starting at the caret
                    // and leaves the caret there.
                    if (textBox.SelectionLength > 0)
                    {
                        numChars = textBox.SelectionLength;

                        if (caretIndex <= textBox.Text.Length)
                        {
                            theComboBox.Text = theComboBox.Text.Remove(caretIndex, numChars);

                            if (textBox != null)
                            {
                                textBox.Select(caretIndex - 1, 0);
                            }
                        }

                        theComboBox.IsDropDownOpen = true;
                        textBox.SelectionLength = 0;
                        textBox.SelectionStart = caretIndex;
                        e.Handled = true;
                    }
                    else
                    {
                        // Without a selection, the one character before the caret is removed. For
                        // example, abcd with the caret at 3 becomes abd with the caret at 2.
                        numChars = 1;

                        if (caretIndex <= textBox.Text.Length)
                        {
                            theComboBox.Text = theComboBox.Text.Remove((caretIndex - 1), numChars);

                            if (textBox != null)
                            {
                                textBox.Select(caretIndex - 1, 0);
                            }
                        }

                        theComboBox.IsDropDownOpen = true;
                        textBox.SelectionLength = 0;
                        textBox.SelectionStart = caretIndex - 1;
                        // Marking the key handled stops the text box from deleting a second time.
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    int numChars = -1;

                    if (textBox.SelectionLength > 0)
                    {
                        numChars = textBox.SelectionLength;
                    }
                    else
                    {
                        numChars = 1;
                    }

                    // Delete removes the selection, or one character at the caret, only when the
                    // caret is before the last character; otherwise the key is consumed and
                    // nothing changes. For example, abc with the caret at 1 becomes ac, and the
                    // caret stays at 1.
                    if (caretIndex <= textBox.Text.Length - 1)
                    {
                        theComboBox.Text = theComboBox.Text.Remove(caretIndex, numChars);

                        if (textBox != null)
                        {
                            textBox.Select(caretIndex - 1, 0);
                        }
                    }

                    theComboBox.IsDropDownOpen = true;
                    textBox.SelectionLength = 0;
                    textBox.SelectionStart = caretIndex;
                    e.Handled = true;
                }
            }
        }
    }
}
