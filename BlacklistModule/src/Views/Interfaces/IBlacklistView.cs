/*
 * Marker view contract for the blacklist screen; adds no members.
 */
using Contracts.Contents;

namespace BlacklistModule.Views.Interfaces;

public interface IBlacklistView : IView { }
