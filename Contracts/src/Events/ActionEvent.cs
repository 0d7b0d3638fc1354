/*
 * Prism pub-sub event types that decouple publishers from subscribers. Both sides get the same
 * instance from an IEventAggregator with GetEvent<T>(), keyed by the class, which is why each
 * class needs its public parameterless constructor. Classes that derive from PubSubEvent<T> carry
 * a payload of type T; the others carry none.
 */
using System.Windows;

namespace Contracts.Events;

public class ActionEvent : global::Prism.Events.PubSubEvent<bool>
{
    public ActionEvent()
    {
    }
}

/// <summary>
/// ExtendedViewModelBase subscribes to this and sets IsLoggedIn to true, ignoring the string
/// payload.
/// </summary>
public class LoginEvent : global::Prism.Events.PubSubEvent<string>
{
    public LoginEvent()
    {
    }
}

public class UserChangedEvent : global::Prism.Events.PubSubEvent<string>
{
    public UserChangedEvent()
    {
    }
}

/// <summary>
/// Its subscriber in ExtendedViewModelBase sets IsLoggedIn back to false.
/// </summary>
public class LogoutEvent : global::Prism.Events.PubSubEvent
{
    public LogoutEvent()
    {
    }
}

public class ChangePasswordEvent : global::Prism.Events.PubSubEvent
{
    public ChangePasswordEvent()
    {
    }
}

public class LoginVisibleEvent : global::Prism.Events.PubSubEvent
{
    public LoginVisibleEvent()
    {
    }
}

public class CardBackActiveEvent : global::Prism.Events.PubSubEvent
{
    public CardBackActiveEvent()
    {
    }
}

public class CashActiveEvent : global::Prism.Events.PubSubEvent
{
    public CashActiveEvent()
    {
    }
}

public class CloseKartenartComboBoxEvent : global::Prism.Events.PubSubEvent
{
    public CloseKartenartComboBoxEvent()
    {
    }
}

public class CustomerBaseEvent : global::Prism.Events.PubSubEvent
{
    public CustomerBaseEvent()
    {
    }
}

public class ChangedLicenseEvent : global::Prism.Events.PubSubEvent
{
    public ChangedLicenseEvent()
    {
    }
}

public class LoginActiveEvent : global::Prism.Events.PubSubEvent
{
    public LoginActiveEvent()
    {
    }
}

public class NavigationIsEnabledEvent : global::Prism.Events.PubSubEvent
{
    public NavigationIsEnabledEvent()
    {
    }
}

/// <summary>
/// Carries a string payload, like LoginEvent and UserChangedEvent.
/// </summary>
public class ReadDataEvent : global::Prism.Events.PubSubEvent<string>
{
    public ReadDataEvent()
    {
    }
}

public class RefreshReaderListEvent : global::Prism.Events.PubSubEvent
{
    public RefreshReaderListEvent()
    {
    }
}

public class ReinitializeReaderEvent : global::Prism.Events.PubSubEvent
{
    public ReinitializeReaderEvent()
    {
    }
}

/// <summary>
/// The only event here with an int payload.
/// </summary>
public class SetCardValidDateEvent: global::Prism.Events.PubSubEvent<int>
{
    public SetCardValidDateEvent()
    {
    }
}

public class StatisticActiveEvent : global::Prism.Events.PubSubEvent
{
    public StatisticActiveEvent()
    {
    }
}

public class CardAttachedEvent : global::Prism.Events.PubSubEvent
{
    public CardAttachedEvent()
    {
    }
}

public class CardEjectedEvent : global::Prism.Events.PubSubEvent
{
    public CardEjectedEvent()
    {
    }
}

public class ValidReaderAttachedEvent : global::Prism.Events.PubSubEvent<bool>
{
    public ValidReaderAttachedEvent()
    {
    }
}

public class TerminalServiceLoadedEvent : global::Prism.Events.PubSubEvent
{
    public TerminalServiceLoadedEvent()
    {
    }
}

/// <summary>
/// Carries a WPF WindowState value: Normal, Minimized or Maximized.
/// </summary>
public class WindowStateEvent : global::Prism.Events.PubSubEvent<WindowState>
{
    public WindowStateEvent()
    {
    }
}

public class WLanServerEvent : global::Prism.Events.PubSubEvent<bool>
{
    public WLanServerEvent()
    {
    }
}
