/*
 * Base for Prism region view models that hold a title and an active state. The navigation hooks
 * are left empty for derived classes to override.
 */
using Prism;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using System;

namespace Contracts.Regions;

/// <summary>
/// Plain navigation base. Its IsActive setter raises PropertyChanged and, on a change, IsActiveChanged.
/// </summary>
public class ViewModelBase : BindableBase, INavigationAware, IRegionAware, IActiveAware
{
    private string title;

    private bool isActive;

    public bool IsActive
    {
        get => isActive;
        set { if (SetProperty(ref isActive, value)) OnIsActiveChanged(EventArgs.Empty); }
    }

    public string Title
    {
        get => title;
        set => SetProperty(ref title, value);
    }

    /// <summary>
    /// Returning true lets Prism navigation reuse an existing instance of this view in the region
    /// instead of creating a new one.
    /// </summary>
    public virtual bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public virtual void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public virtual void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    public event EventHandler IsActiveChanged;

    // OnIsActiveChanged() löst das IsActiveChanged-Ereignis aus
    protected virtual void OnIsActiveChanged(EventArgs e)
    {
        IsActiveChanged?.Invoke(this, e);
    }
}
