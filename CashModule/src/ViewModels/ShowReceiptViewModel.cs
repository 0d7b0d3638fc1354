/*
 * Holds the receipt text that CashViewModel fills before it puts this view into the main region.
 */
using System.Windows.Input;
using CashModule.Interfaces;
using Contracts.ContentServices.Cash;
using Contracts.Contents;
using Contracts.Helpers;
using Contracts.Regions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation.Regions;

namespace CashModule.ViewModels;

/// <summary>Shows the booking's receipt; Back returns to the cash screen.</summary>
public class ShowReceiptViewModel : BindableBase, IShowReceiptViewModel
{
    private string text;

    public ShowReceiptViewModel(IShowReceiptView view, IRegionManager regionManager)
    {
        // Back removes this receipt view from the main region and reactivates the cash view model
        // left deactivated there, returning to the card's screen.
        BackCommand = new DelegateCommand(() =>
        {
            var region = regionManager.Regions[KnownRegionNames.MainContentRegion];
            region.Remove(View);
            region.TryActivateViewModel<ICashViewModel>();
        });
        View = view;
        View.ViewModel = this;
    }

    public IView View { get; set; }
    public ICommand BackCommand { get; }
    public string Text { get => text; set => SetProperty(ref text, value); }
}
