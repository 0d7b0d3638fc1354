/*
 * Region helpers that deactivate active views, either all of them or by type, and activate the
 * first view whose view model has a given type.
 */
using Contracts.Controllers;
using Contracts.Contents;
using Prism.Navigation.Regions;

namespace Contracts.Helpers;
public static class ViewsHelper
{
    public static void DeactivateActiveViews(this IRegion region)
    {
        // ToArray takes a snapshot first, because deactivating a view changes ActiveViews while
        // the loop would still be enumerating it.
        foreach (var view in region.ActiveViews.ToArray())
        {
            region.Deactivate(view);
        }
    }

    public static void DeactivateActiveView<T>(this IRegion region)
    {
        foreach (IView view in region.ActiveViews.ToArray())
        {
            if (view is T)
                region.Deactivate(view);
        }
    }

    public static bool TryActivateViewModel<T>(this IRegion region)
    {
        foreach (IView view in region.Views)
        {
            if (view.ViewModel is T)
            {
                region.Activate(view);
                return true;
            }
        }
        return false;
    }
}
