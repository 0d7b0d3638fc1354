/*
 * Empty interface extending IView, giving one view its own type.
 */
using Contracts.Contents;

namespace StatisticModule.Views.Interfaces;

public interface IStatisticView : IView { }
