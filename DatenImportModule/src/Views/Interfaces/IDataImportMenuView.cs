/*
 * Empty interface extending IView, a distinct type for one DatenImportModule view.
 */
using Contracts.Contents;

namespace DatenImportModule.Views.Interfaces;

public interface IDataImportMenuView : IView { }
