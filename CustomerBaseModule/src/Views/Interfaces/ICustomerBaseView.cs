/*
 * Empty interface extending IView, giving this module's view its own type.
 */
using Contracts.Contents;

namespace CustomerBaseModule.Views.Interfaces;

public interface ICustomerBaseView : IView { }
