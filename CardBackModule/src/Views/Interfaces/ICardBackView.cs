/*
 * Marker view contract for the card-back screen; adds no members.
 */
using Contracts.Contents;

namespace CardBackModule.Views.Interfaces;

public interface ICardBackView : IView { }
