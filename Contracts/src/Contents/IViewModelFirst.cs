/*
 * A view model's back-reference to its IView; each side sets the other separately.
 */
namespace Contracts.Contents
{
    public interface IViewModelFirst
    {
        IView View { get; set; }
    }
}
