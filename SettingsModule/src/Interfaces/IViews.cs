/*
 * Declares empty interfaces that extend IView: one in SettingsModule and eleven in
 * SettingsModule.Interfaces. This gives each settings view a type of its own.
 */
using Contracts.Contents;

namespace SettingsModule
{
    public interface ISettingsMenuView : IView { }
}

namespace SettingsModule.Interfaces
{
    public interface IBlacklistCardView : IView { }
    public interface ICommonOptionsView : IView { }
    public interface IDataCardView : IView { }
    public interface IDateTimeCardView : IView { }
    public interface IInitCardView : IView { }
    public interface ILanguageView : IView { }
    public interface IStoragePathView : IView { }
    public interface IWLanView : IView { }
    public interface IOpenDoorView : IView { }
    public interface IOpenSelfView : IView { }
    public interface IPrinterView : IView { }
}
