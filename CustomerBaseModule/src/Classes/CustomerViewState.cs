/*
 * Bundles what a customer view needs: the customer, the origin view and its view model, the
 * current action and several display switches. All of them can be changed after construction.
 */
using Contracts.Contents;
using Contracts.Enums;
using DomainClasses.Models;

namespace CustomerBaseModule.Classes;

public class CustomerViewState
{
	public IViewModelFirst? ComeFromViewModel { get; set; }

	public ComeFrom ComeFromView { get; set; }

	public Customer? CurrentCustomer { get; set; }

	public ActionType Action { get; set; }

	public bool SearchEnabled { get; set; }

	public bool DeleteEnabled { get; set; }

	public bool IsSingle { get; set; }

	public FeederType Feeder { get; set; }

	public bool ShowLegitimation { get; set; }

	/// <summary>
	/// Only the customer, origin and action are set here. The bool flags start false and Feeder
	/// starts at its enum default.
	/// </summary>
	public CustomerViewState(Customer customer, ComeFrom from, IViewModelFirst? fromViewModel)
	{
		CurrentCustomer = customer;
		ComeFromView = from;
		ComeFromViewModel = fromViewModel;
		// Action always starts as NoSelling; callers set it after construction.
		Action = ActionType.NoSelling;
	}
}
