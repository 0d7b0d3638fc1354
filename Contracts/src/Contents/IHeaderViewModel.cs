/*
 * Header view-model state: message, current user name, busy flag, WPF padding and action
 * visibility, all settable.
 */
using System.Windows;

namespace Contracts.Contents
{
    public interface IHeaderViewModel : IViewModelFirst
    {
        string Message { get; set; }
        string CurrentUserName { get; set; }
        bool IsBusy { get; set; }
        Thickness Padding { get; set; }
        bool ActionVisible { set; get; }
    }
}
