/*
 * A modal message dialog with OK, an optional Cancel and an apply-to-all button, which records per
 * caller-supplied tag whether the user picked apply-to-all. The result lives in a static
 * dictionary shared by every instance. Each construction resets that tag's entry to false, and
 * only the apply-to-all button sets it to true, so callers read ApplyToAll[tag] after the dialog
 * closes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DRABELIO.Dlg
{
    /// <summary>
    /// Interaction logic for WinApplyToAll.xaml
    /// </summary>
    public partial class WinApplyToAll
    {
        /// <summary>
        /// Tag under which this instance writes its apply-to-all choice.
        /// </summary>
        private string key;

        /// <summary>
        /// Shared across all instances and never cleared here, so entries build up, one per
        /// distinct tag.
        /// </summary>
        public static Dictionary<string, bool> ApplyToAll { get; private set; }
        private string Message { get; set; }

        public WinApplyToAll(string strMessage, string tag, bool showCancel)
        {
            key = tag;
            // Created lazily by whichever constructor runs first.
            if (ApplyToAll == null)
            {
                ApplyToAll = new Dictionary<string, bool>();
            }
            // A reused tag is reset to false rather than added again, because Add would throw on a
            // duplicate key.
            if (ApplyToAll.ContainsKey(tag))
            {
                ApplyToAll[tag] = false;
            }
            else
            {
                ApplyToAll.Add(tag, false);
            }

            // Must run before the named controls below are touched, since they are created here.
            InitializeComponent();
            _txtMessage.Text = strMessage;
            Message = strMessage;
            if (!showCancel)
            {
                // Hidden keeps the button's layout space, where Collapsed would not.
                _btnCancel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same setup as the first constructor, plus caller-supplied captions for all three
        /// buttons.
        /// </summary>
        public WinApplyToAll(string strMessage, string tag, bool showCancel, string applyToAlltext, string okText, string cancelText)
        {
            key = tag;
            if (ApplyToAll == null)
            {
                ApplyToAll = new Dictionary<string, bool>();
            }
            if (ApplyToAll.ContainsKey(tag))
            {
                ApplyToAll[tag] = false;
            }
            else
            {
                ApplyToAll.Add(tag, false);
            }

            InitializeComponent();
            _txtMessage.Text = strMessage;
            Message = strMessage;
            if (!showCancel)
            {
                _btnCancel.Visibility = Visibility.Hidden;
            }
            _btnApplyToAll.Content = applyToAlltext;
            _btnOk.Content = okText;
            _btnCancel.Content = cancelText;
        }


        private void WindowInitialized(object sender, System.EventArgs e)
        {
            Title = ApplicationAttributes.ProductName;
        }

        private void BtnApplyToAllClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
            // The only place a tag becomes true; OK also returns DialogResult true, so only the
            // dictionary tells the two apart.
            ApplyToAll[key] = true;
            e.Handled = true;
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
            e.Handled = true;
        }
    }
}
