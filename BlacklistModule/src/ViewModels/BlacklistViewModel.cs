/*
 * Drives a screen for blocking and unblocking cards by an eight-digit number and for listing all
 * blocked cards. Typing in the number box runs the text-changed command, which looks up an
 * existing blacklist card record and fills in the reason and reporter from it. The lock command
 * validates, asks for confirmation, then writes a blacklist card record and, at the same time, a
 * blacklist entry on the matching customer card; the unlock command removes both. Results show as
 * localized messages on the shared header view model, whose IsBusy flag is raised while lock,
 * unlock and list commands run and lowered when they finish.
 */
using Contracts.Controllers;
using Contracts.ContentServices.Authentication;
using Contracts.ContentServices.Blacklist;
using Contracts.Contents;
using Contracts.Enums;
using Contracts.Events;
using Contracts.Prism;
using Contracts.Repositories;
using Contracts.Services;
using DomainClasses.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace BlacklistModule.ViewModels
{
  public class BlacklistViewModel
    : ExtendedViewModelBase, IBlacklistViewModel, IViewModelFirst
  {
    private IRegionManager? scopedRegionManager;
    private readonly IRegionManager parentRegionManager;
    /// <summary>
    /// Shared with the header view: every command reports through its Message and IsBusy properties
    /// instead of through this view model.
    /// </summary>
    private readonly IHeaderViewModel headerViewModel;
    private readonly IBlacklistCardRepository blackCardRepository;
    private readonly IAuthenticationService authenticationService;
    private readonly ICustomerRepository customerRepository;
    private readonly IController appController;
    private readonly IDebugServices debugServices;

    private ICommand? loadedCommand;
    private ICommand? lockCommand;
    private ICommand? textChangedCommand;
    private ICommand? showBlackListCommand;
    private ICommand? unlockCommand;

    private string cardNumber = default!;
    private BlacklistCard selectedItem = default!;
    private string closedReason = default!;
    private string closedBy = default!;
    private Visibility isVisibleBlacklist;
    private Visibility unlockVisibility;
    private Visibility unlockCustomerVisibility;
    /// <summary>
    /// Bound to enable locking; only the text-changed command sets it, to true when exactly eight
    /// characters are entered.
    /// </summary>
    private bool lockEnabled;
    private List<BlacklistCard> blackListSource = default!;
    public List<BlacklistCard> BlackListSource
    {
      get => blackListSource;
      set => SetProperty(ref blackListSource, value);
    }
    public bool LockEnabled
    {
      get => lockEnabled;
      set => SetProperty(ref lockEnabled, value);
    }
    public Visibility UnlockCustomerVisibility
    {
      get => unlockCustomerVisibility;
      set => SetProperty(ref unlockCustomerVisibility, value);
    }
    public Visibility UnlockVisibility
    {
      get => unlockVisibility;
      set => SetProperty(ref unlockVisibility, value);
    }
    public Visibility IsVisibleBlacklist
    {
      get => isVisibleBlacklist;
      set => SetProperty(ref isVisibleBlacklist, value);
    }
    public string ClosedBy
    {
      get => closedBy;
      set => SetProperty(ref closedBy, value);
    }
    public string ClosedReason
    {
      get => closedReason;
      set => SetProperty(ref closedReason, value);
    }
    public BlacklistCard SelectedItem
    {
      get => selectedItem;
      set => SetProperty(ref selectedItem, value);
    }
    public string CardNumber
    {
      get => cardNumber;
      set => SetProperty(ref cardNumber, value);
    }
    /// <summary>
    /// Each command is created on first access and the same instance is returned afterwards.
    /// </summary>
    public ICommand LoadedCommand => loadedCommand ??= new DelegateCommand(ExecuteLoadedCommand);
    public ICommand LockCommand => lockCommand ??= new DelegateCommand(ExecuteLockCommand);
    public ICommand ShowBlackListCommand => showBlackListCommand ??= new DelegateCommand(ExecuteShowBlackListCommand);
    public ICommand TextChangedCommand => textChangedCommand ??= new DelegateCommand(ExecuteTextChangedCommand);
    public ICommand UnlockCommand => unlockCommand ??= new DelegateCommand(ExecuteUnlockCommand);

    // methods
    private async void ExecuteUnlockCommand()
    {
      headerViewModel.IsBusy = true;
      // The number must be exactly eight characters that parse as an int: "12345678" passes,
      // "1234567" fails on length and "12AB5678" fails on parsing.
      if (string.IsNullOrWhiteSpace(CardNumber) || CardNumber.Length != 8 || !int.TryParse(CardNumber, out _))
      {
        MessageBox.Show(Strings.SR.ResourceManager.GetString("Die Karten-Nr. muss 8-stellig sein", Thread.CurrentThread.CurrentUICulture), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        headerViewModel.IsBusy = false;
        return;
      }

      // The old result message is cleared before the confirmation dialog, so a stale message never
      // shows beside a new question.
      headerViewModel.Message = string.Empty;

      // Answering No leaves the inputs and the stored data untouched.
      if (MessageBoxResult.No == MessageBox.Show(Strings.SR.ResourceManager.GetString("Wollen Sie die Karte entsperren", Thread.CurrentThread.CurrentUICulture), string.Empty, MessageBoxButton.YesNo,
        MessageBoxImage.Question))
      {
        headerViewModel.IsBusy = false;
        return;
      }

      // The returned string is the success text unless an exception is raised while deleting,
      // because the card deletion always reports true.
      headerViewModel.Message = await DeleteBlacklistEntryAsync(cardNumber);
      // The inputs are cleared whatever the message says, unlike locking, which clears them only
      // on success.
      headerViewModel.IsBusy = false;

      // clean up
      CardNumber = string.Empty;
      ClosedReason = string.Empty;
      ClosedBy = string.Empty;
    }
    private async void ExecuteLockCommand()
    {
      headerViewModel.IsBusy = true;
      // The number must parse as unlocking requires; the inner TryParse picks the message.
      if (string.IsNullOrWhiteSpace(CardNumber) || string.IsNullOrWhiteSpace(ClosedReason) ||
        string.IsNullOrWhiteSpace(ClosedBy) || CardNumber.Length != 8 || !int.TryParse(CardNumber, out _))          
      {
        if (string.IsNullOrWhiteSpace(CardNumber) || CardNumber.Length != 8 || !int.TryParse(CardNumber, out _))
          MessageBox.Show(Strings.SR.ResourceManager.GetString("Die Karten-Nr. muss 8-stellig sein", Thread.CurrentThread.CurrentUICulture), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        else
          MessageBox.Show(Strings.SR.ResourceManager.GetString("Füllen Sie bitte alle Felder und versuchen Sie es erneut", Thread.CurrentThread.CurrentUICulture), string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
        headerViewModel.IsBusy = false;
        return;
      }

      headerViewModel.Message = string.Empty;

      if (MessageBoxResult.No == MessageBox.Show(Strings.SR.ResourceManager.GetString("Wollen Sie die Karte sperren", Thread.CurrentThread.CurrentUICulture), string.Empty, MessageBoxButton.YesNo,
        MessageBoxImage.Question))
      {
        headerViewModel.IsBusy = false;
        return;
      }

      // The fields and the properties hold the same values here, since the properties write
      // straight into these fields.
      headerViewModel.Message = await SaveBlacklistEntryAsync(cardNumber, closedReason, closedBy);

      // Success is recognized by comparing the message with the localized success text, so on
      // failure the user keeps the typed values and can retry.
      if (headerViewModel.Message == Strings.SR.ResourceManager.GetString("Vorgang erfolgreich", Thread.CurrentThread.CurrentUICulture))
      {
        // clean up
        CardNumber = string.Empty;
        ClosedReason = string.Empty;
        ClosedBy = string.Empty;
      }

      headerViewModel.IsBusy = false;
    }
    /// <summary>
    /// Builds two records stamped with one shared time: a blacklist card record for the card
    /// repository and a blacklist entry for the customer's card. Only the card insert's result
    /// picks the message; the customer task's bool is ignored, and an exception from either task
    /// gives the failure text.
    /// </summary>
    private async Task<string> SaveBlacklistEntryAsync(string card, string clReason, string clBy)
    {
      var blacklistCard = new BlacklistCard()
      {
        // A card blocked again keeps its one entry, which takes the new reason and reporter
        ID = blackCardRepository.FindByCondition(t => t.CardNumber == card).FirstOrDefault()?.ID,
        ByUser = authenticationService.CurrentUser,
        Date = DateTime.Now,
        CardNumber = card,
        Publisher = clBy,
        Reason = clReason
      };

      var blacklistEntry = new Blacklist()
      {
        ByUser = authenticationService.CurrentUser,
        Date = blacklistCard.Date,
        Publisher = clBy,
        Reason = clReason
      };

      try
      {
        // Task.WhenAll returns results in argument order, so all[0] is the result of
        // InsertBlacklistCard.
        var all = await Task.WhenAll(InsertBlacklistCard(blacklistCard), SetCustomerCardEntry(blacklistEntry, card)).ConfigureAwait(false);
        return await Task.FromResult(all[0]
          ? Strings.SR.ResourceManager.GetString("Vorgang erfolgreich", Thread.CurrentThread.CurrentUICulture)
          : Strings.SR.ResourceManager.GetString("Vorgang nicht erfolgreich", Thread.CurrentThread.CurrentUICulture));
      }
      catch (Exception)
      {
        return await Task.FromResult(Strings.SR.ResourceManager.GetString("Vorgang nicht erfolgreich", Thread.CurrentThread.CurrentUICulture));
      }
    }
    /// <summary>
    /// Removes the blacklist card record and the customer card's entry together; as with saving,
    /// only all[0] from DeleteBlacklistCard picks the message, and any exception gives the failure
    /// text.
    /// </summary>
    private async Task<string> DeleteBlacklistEntryAsync(string card)
    {
      try
      {
        var all = await Task.WhenAll(DeleteBlacklistCard(card), UpdateCustomerBlacklistEntry(card)).ConfigureAwait(false);

        return await Task.FromResult(all[0]
          ? Strings.SR.ResourceManager.GetString("Vorgang erfolgreich", Thread.CurrentThread.CurrentUICulture)
          : Strings.SR.ResourceManager.GetString("Vorgang nicht erfolgreich", Thread.CurrentThread.CurrentUICulture));
      }
      catch (Exception)
      {
        return await Task.FromResult(Strings.SR.ResourceManager.GetString("Vorgang nicht erfolgreich", Thread.CurrentThread.CurrentUICulture));
      }
    }
    /// <summary>
    /// Clears the blacklist entry on the customer card with this number and saves the customer. A
    /// number owned by no customer, or not among that customer's cards, is treated as done and
    /// returns true. SingleOrDefault throws when a customer has two cards with the number, which
    /// ends in the failure text.
    /// </summary>
    private async Task<bool> UpdateCustomerBlacklistEntry(string card)
    {
      var customer = await customerRepository.GetCustomerByCard(card);
      var ccard = customer?.Cards.SingleOrDefault(t => t.CardNumber == card);
      if (ccard == null)
      {
        return await Task.FromResult(true);
      }

      ccard.BlacklistEntry = null!;
      await customerRepository.Update(customer!);

      return await Task.FromResult(true);
    }
    /// <summary>
    /// Falls back to the customer loaded by FindById(1) when no customer owns the number. If the
    /// chosen customer has no card with the number, a new card carrying the entry is added and
    /// false is returned; an existing card just gets the entry and true is returned.
    /// </summary>
    private async Task<bool> SetCustomerCardEntry(Blacklist b, string card)
    {
      var customer = await customerRepository.GetCustomerByCard(card) ?? 
        await customerRepository.FindById(1);

      var ccard = customer?.Cards.SingleOrDefault(t => t.CardNumber == card);
      if (ccard == null)
      {
        // unregistrierte Nummer/Kundenkarte
        ccard = new Card()
        {
          BlacklistEntry = b!,
          Type = Strings.SR.ResourceManager.GetString("Kundenkarte", Thread.CurrentThread.CurrentUICulture),
          CardNumber = card,
          RemoteChargeValue = 0.00m,
          Validity = new DateTime(2099, 12, 31)
        };

        // The new Card is attached to customer.Cards, so the block is recorded on the customer too.
        customer!.Cards.Add(ccard);
        await customerRepository.Update(customer!);

        return await Task.FromResult(false);
      }

      ccard.BlacklistEntry = b!;
      await customerRepository.Update(customer!);

      return await Task.FromResult(true);
    }
    /// <summary>
    /// Inserts the record and writes a debug entry. The result is true only when ID is non-blank
    /// after the insert call; a re-blocked card already carries the ID found before the insert.
    /// </summary>
    private Task<bool> InsertBlacklistCard(BlacklistCard b)
    {
      blackCardRepository.Insert(b);
      debugServices.SetDebug("Sperrung von Karte", b!);

      if (string.IsNullOrWhiteSpace(b.ID)) return Task.FromResult(false);

      return Task.FromResult(true);
    }
    /// <summary>
    /// A number without a blacklist record is not an error: nothing is deleted, the debug entry
    /// gets a null record, and true is still returned.
    /// </summary>
    private Task<bool> DeleteBlacklistCard(string card)
    {
      var blackCard =  blackCardRepository.FindByCondition(t => t.CardNumber == card)
        .SingleOrDefault();

      if (blackCard != null)
        blackCardRepository.Delete(blackCard);

      debugServices.SetDebug("Sperrung von Karte " + card + " aufgehoben", blackCard!);

      return Task.FromResult(true);
    }
    /// <summary>
    /// Replaces the whole list with a fresh query each time. A failure leaves the previous list in
    /// place and shows the cancelled text.
    /// </summary>
    private async void ExecuteShowBlackListCommand()
    {
      headerViewModel.IsBusy = true;
      try
      {
        BlackListSource = await GetBlacklistAsync().ConfigureAwait(false);

        headerViewModel.Message = string.Empty;
        headerViewModel.IsBusy = false;
      }
      catch (Exception)
      {
        headerViewModel.Message = Strings.SR.ResourceManager.GetString("Vorgang abgebrochen", Thread.CurrentThread.CurrentUICulture);
        headerViewModel.IsBusy = false;
      }
    }
    /// <summary>
    /// Handles three cases by the typed text. Blank only disables locking and leaves reason and
    /// reporter as they were. Exactly eight characters, such as "12345678", enables locking and
    /// loads any existing record. Any other length, such as "1234", clears the selection, the
    /// reason and the reporter.
    /// </summary>
    private void ExecuteTextChangedCommand()
    {
      headerViewModel.Message = string.Empty;
      if (string.IsNullOrWhiteSpace(CardNumber))
      {
        LockEnabled = false;
      }
      else if (CardNumber.Length == 8)
      {
        // Locking is enabled even when no record exists, because blocking a new number needs it.
        LockEnabled = true;

        // SingleOrDefault yields null when no record matches, which the check below turns into the
        // no-entry message.
        SelectedItem = blackCardRepository.FindByCondition(t => t.CardNumber == CardNumber).SingleOrDefault()!;
        if (SelectedItem == null)
        {
          headerViewModel.Message = Strings.SR.ResourceManager.GetString("Kein Blacklist Eintrag vorhanden", Thread.CurrentThread.CurrentUICulture);
        }
        else
        {
          ClosedBy = SelectedItem.Publisher;
          ClosedReason = SelectedItem.Reason;
        }
      }
      else
      {
        SelectedItem = null!;
        LockEnabled = false;
        ClosedBy = string.Empty;
        ClosedReason = string.Empty;
        headerViewModel.Message = string.Empty;
      }
    }
    /// <summary>
    /// Places keyboard focus in the card number box when the view loads; the cast requires View to
    /// be the concrete BlacklistView.
    /// </summary>
    private void ExecuteLoadedCommand()
    {
      FocusManager.SetFocusedElement(((Views.BlacklistView)View).TxtCardNumber,
        ((Views.BlacklistView)View).TxtCardNumber);
    }
    /// <summary>
    /// The query runs synchronously and is wrapped in an already completed task, sorted by card
    /// number.
    /// </summary>
    private async Task<List<BlacklistCard>> GetBlacklistAsync()
    {
      return await Task.FromResult(blackCardRepository.FindAll().OrderBy(t => t.CardNumber).ToList());
    }

    /// <summary>
    /// Links view and view model both ways and subscribes to activation changes, so
    /// CardBackActiveEvent is published whenever this view becomes active.
    /// </summary>
    public BlacklistViewModel(Views.Interfaces.IBlacklistView view
      , IRegionManager regionManager
      , IHeaderViewModel headerViewModel, IBlacklistCardRepository blackCardRepository, IAuthenticationService authenticationService
      , ICustomerRepository customerRepository, IDebugServices debugServices)
    {
      this.headerViewModel = headerViewModel;
      this.blackCardRepository = blackCardRepository;
      this.authenticationService = authenticationService;
      this.customerRepository = customerRepository;
      this.debugServices = debugServices;
      parentRegionManager = regionManager;
      View = view;
      View.ViewModel = this;
      IsActiveChanged += (s, o) => OnActivated();
    }

    // navigation
    private void OnActivated()
    {
      // Only activation publishes the event; deactivation does nothing.
      if (IsActive) Aggregator.GetEvent<CardBackActiveEvent>().Publish();
    }
    /// <summary>
    /// Setting the scoped manager places the shared header view into its "Header" region and
    /// activates it there, but only if a region with that name exists.
    /// </summary>
    public IRegionManager ScopedRegionManager
    {
      get => scopedRegionManager!;
      set
      {
        SetProperty(ref scopedRegionManager, value);
        scopedRegionManager!.SafeAddViewToRegion("Header", headerViewModel.View);
        if (scopedRegionManager.Regions.ContainsRegionWithName("Header"))
        {
          scopedRegionManager.Regions["Header"].Activate(headerViewModel.View);
        }
      }
    }
    public IView View { get; set; }
  }
}
