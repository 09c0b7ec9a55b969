/*
 * The message and confirmation box that the screens lay over themselves. Callers attach their own
 * handlers to btnOk and btnNo, choose which buttons show, and hide the box when done.
 */
using System.Windows;
using System.Windows.Controls;

namespace CookingCenter.SharedControls
{
    /// <summary>
    /// Interaction logic for ErrorMessage.xaml
    /// </summary>
    public partial class ErrorMessage : UserControl
    {
        public ErrorMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the box with the given message.
        /// </summary>
        public void Open(string message)
        {
            tblMessage.Text = message;
            Visibility = Visibility.Visible;
        }
    }
}
