/*
 * Small form for entering a group name: the OK and Cancel buttons raise OkHandler or CancelHandler
 * with empty arguments, and the caller reads or presets the entered name through NewName. Focusing
 * the text box switches its theme, and leaving it switches back.
 */
using System;
using System.Windows.Controls;

namespace TELDERIA.UI
{
    public partial class CreateGroup : UserControl
    {
        public CreateGroup()
        {
            InitializeComponent();
        }

        public event EventHandler OkHandler;
        public event EventHandler CancelHandler;

        protected void OnOK()
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = OkHandler;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void OnCancel()
        {

            EventHandler handler = CancelHandler;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public string NewName
        {
            get
            {
                return textBox1.Text;
            }
            set
            {
                textBox1.Text = value;
            }
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnOK();
        }

        private void button2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnCancel();
        }

        private void textBox1_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Helper.RefreshControlToNewTheme(sender as Control);
        }

        private void textBox1_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            Helper.RefreshControlToOldTheme(sender as Control);
        }
    }
}
