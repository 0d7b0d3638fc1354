/*
 * Links the view and this view model both ways, and fills the "Header" region of whatever region
 * manager is assigned with the injected header view.
 */
using Contracts.ContentServices.AutoBallCard;
using Contracts.Contents;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using SC_Cash.Views;

namespace SC_Cash.ViewModels;

/// <summary>
/// The auto ball card screen: its view with the header in the "Header" region.
/// </summary>
public class AutoBallCardViewModel : BindableBase, IAutoBallCardViewModel
{
    private readonly IHeaderViewModel headerViewModel;
    private IRegionManager scopedRegionManager;
    private bool isFocus;

    public AutoBallCardViewModel(AutoBallCardView view, IHeaderViewModel headerViewModel)
    {
        this.headerViewModel = headerViewModel;
        View = view;
        View.ViewModel = this;
    }

    public IView View { get; set; }
    public bool IsFocus { get => isFocus; set => SetProperty(ref isFocus, value); }

    public IRegionManager ScopedRegionManager
    {
        get => scopedRegionManager;
        set
        {
            SetProperty(ref scopedRegionManager, value);
            // The assigned manager must already define a "Header" region, or the lookup throws.
            // The header is added on every assignment, even of the same manager, and Prism's
            // Region.Add rejects a view it already holds.
            var header = scopedRegionManager.Regions["Header"];
            header.Add(headerViewModel.View);
            header.Activate(headerViewModel.View);
        }
    }
}
