/*
 * Marks the change-password view; adds nothing beyond IView's members.
 */
namespace AuthenticationService;

public interface IContentChangePasswordView : Contracts.Contents.IView
{
}
