/*
 * A view's half of the view/view-model pairing: a settable view-model reference.
 */
namespace Contracts.Contents
{
    public interface IView
    {
        IViewModelFirst ViewModel { get; set; }
    }
}
