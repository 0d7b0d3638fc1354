/*
 * Marker view contract for the cash screen; adds no members.
 */
using Contracts.Contents;

namespace CashModule.Views.Interfaces;

public interface ICashView : IView { }
