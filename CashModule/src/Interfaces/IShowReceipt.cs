/*
 * Receipt view marker plus a view model exposing the receipt text.
 */
using Contracts.Contents;

namespace CashModule.Interfaces;

public interface IShowReceiptView : IView { }

public interface IShowReceiptViewModel : IViewModelFirst
{
    string Text { get; set; }
}
