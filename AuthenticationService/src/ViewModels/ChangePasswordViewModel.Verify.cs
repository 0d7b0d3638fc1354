namespace AuthenticationService.ViewModels
{
    public partial class ChangePasswordViewModel
    {
        // printable ASCII without blanks
        private static bool VerifyPasswordValidCharacters(string password)
        {
            return password.All(c => c > ' ' && c <= '~');
        }

        // at least one lower-case letter, one upper-case letter and one digit
        private static bool VerifyPasswordScheme(string password)
        {
            return password.Any(char.IsLower) && password.Any(char.IsUpper) && password.Any(char.IsDigit);
        }
    }
}
