/*
 * Base for region-navigated view models that also tracks whether a user is logged in. When the
 * container injects the event aggregator, the setter subscribes to LoginEvent and LogoutEvent.
 * Their handlers flip IsLoggedIn, which raises PropertyChanged for bindings. The navigation hooks
 * are empty virtuals for derived classes to override.
 */
using Prism;
using Prism.Events;
using Prism.Navigation.Regions;
using System;
using Contracts.Events;
using Prism.Mvvm;
using Unity;
namespace Contracts.Contents;

public class ExtendedViewModelBase : BindableBase, INavigationAware, IRegionAware, IActiveAware
{
    private string title;
    private bool isActive;
    private IEventAggregator aggregator;
    private bool isLoggedIn;

    /// <summary>
    /// Unity sets this by property injection after construction, so IsLoggedIn stays false and no
    /// login or logout events arrive until then.
    /// </summary>
    [Dependency]
    public IEventAggregator Aggregator
    {
        get => aggregator;
        set
        {
            aggregator = value;
            aggregator.GetEvent<LoginEvent>().Subscribe(SetUserLoggedIn);
            aggregator.GetEvent<LogoutEvent>().Subscribe(SetUserLoggedOut);
        }
    }

    private void SetUserLoggedOut()
    {
        IsLoggedIn = false;
    }

    private void SetUserLoggedIn(string userName)
    {
        IsLoggedIn = true;
    }

    public bool IsLoggedIn
    {
        get => isLoggedIn;
        set => SetProperty(ref isLoggedIn, value);
    }
    public bool IsActive
    {
        get => isActive;
        set
        {
            // Unlike ViewModelBase, this raises IsActiveChanged on every set, even when the value
            // did not change.
            SetProperty(ref isActive, value);
            
            OnIsActiveChanged(new());
        }
    }

    public string Title
    {
        get => title;
        set => SetProperty(ref title, value);
    }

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
