/*
 * Code-behind for the login form: it pushes the PasswordBox text into the view model, clears the
 * box after a login, and hides the error message when the box gains focus.
 */
using System.Windows;
using Contracts.ContentServices.Authentication;
using Contracts.Contents;

namespace AuthenticationService.Views
{
    /// <summary>
    ///     Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView  : ILoginView
    {
        public IViewModelFirst ViewModel { get => (ILoginViewModel) DataContext; set => DataContext = value; }

        public void ResetPassword()
        {
            // Needed because the box isn't bound, so setting the view model's Password alone would
            // leave the text in place.
            PasswordBox1.Password = null;
        }

        public LoginView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Runs on every change, so the view model always holds the current box text.
            if (DataContext != null)
            {
                ((ILoginViewModel) DataContext).Password = ((System.Windows.Controls.PasswordBox)sender).Password;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void PasswordBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                ((ILoginViewModel) DataContext).MessageVisibility = Visibility.Hidden;
            }
        }
    }
}
