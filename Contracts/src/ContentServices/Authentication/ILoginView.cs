/*
 * A view contract that adds a ResetPassword operation to IView.
 */
using Contracts.Contents;

namespace Contracts.ContentServices.Authentication;

public interface ILoginView : IView
{
    void ResetPassword();
}
