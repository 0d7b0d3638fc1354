/*
 * Code-behind for the change-password form. It copies PasswordBox contents into the view model
 * because PasswordBox.Password is not a bindable dependency property. New-password changes set the
 * view model's Password and CanOkExecute together, and focusing a box hides the message.
 */
using System.Windows;
using System.Windows.Controls;
using AuthenticationService.ViewModels;
using Contracts.Contents;

namespace AuthenticationService.Views
{
    /// <summary>
    ///     Interaction logic for ChangePasswordView.xaml
    /// </summary>
    public partial class ChangePasswordView : IContentChangePasswordView
    {
        /// <summary>
        /// The getter casts DataContext, so it throws InvalidCastException when the context is
        /// another type.
        /// </summary>
        public IViewModelFirst ViewModel { get => (IChangePasswordViewModel) DataContext; set => DataContext = value; }

        public ChangePasswordView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            // Equal entries that pass the view model's rules enable OK and store the password. A
            // mismatch or an invalid entry disables OK and stores an empty string, so an
            // unconfirmed value never reaches the view model.
            if (PasswordBox1.Password == PasswordBox2.Password)
            {
                if (VerifyNewPassword(PasswordBox1.Password))
                {
                    ((IChangePasswordViewModel)DataContext).CanOkExecute = true;
                    ((IChangePasswordViewModel) DataContext).Password = PasswordBox1.Password;
                }
                else
                {
                    ((IChangePasswordViewModel)DataContext).CanOkExecute = false;
                    ((IChangePasswordViewModel) DataContext).Password = string.Empty;
                }
            }
            else
            {
                ((IChangePasswordViewModel)DataContext).CanOkExecute = false;
                ((IChangePasswordViewModel) DataContext).Password = string.Empty;
            }
        }

        private static bool VerifyNewPassword(string password)
        {
            return ChangePasswordViewModel.VerifyNewPassword(password);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // OldPassword is set only here, so it holds PasswordBox0's text as of the last click.
            if (DataContext != null)
            {
                ((IChangePasswordViewModel) DataContext).OldPassword = PasswordBox0.Password;
            }

        }

        private void PasswordBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                ((IChangePasswordViewModel) DataContext).Message = Visibility.Hidden;
            }

        }
    }
}
