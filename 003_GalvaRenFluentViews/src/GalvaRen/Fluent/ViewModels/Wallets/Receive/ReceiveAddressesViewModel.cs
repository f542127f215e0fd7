/*
 * Lists the wallet's unused, labelled receiving addresses, highest index first, while the page is
 * shown. It refreshes on arrival and on every wallet sync, and stops listening when the page is
 * left.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Receive;

/// <summary>
/// The addresses given out with labels that nothing has paid yet; a payment found takes its address off.
/// </summary>
public class ReceiveAddressesViewModel : RoutableViewModel
{
	private readonly Wallet _wallet;
	private IDisposable? _synchronized;

	public ReceiveAddressesViewModel(Wallet wallet)
	{
		_wallet = wallet;
		Title = "Addresses Awaiting Payment";
		EnableBack = true;
		EnableCancel = true;
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
	}

	public ObservableCollection<AddressViewModel> Addresses { get; } = [];

	/// <summary>
	/// Only keys that are external, unused, not hidden and have at least one label are listed;
	/// ReceiveViewModel uses the same filter for its button.
	/// </summary>
	public static IEnumerable<AddressKey> GetUnusedKeys(Wallet wallet) =>
		wallet.GetKeys().Where(k => !k.IsInternal && !k.IsUsed && !k.IsHidden && k.Labels.Count > 0).OrderByDescending(k => k.Index);

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		Refresh();
		_synchronized = Observable.FromEventPattern(_wallet, nameof(_wallet.Synchronized)).ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => Refresh());
	}

	public override void OnNavigatedFrom(bool isInHistory)
	{
		base.OnNavigatedFrom(isInHistory);
		_synchronized?.Dispose();
	}

	/// <summary>
	/// Rows are reused for keys still listed, matched by reference, so their state survives; rows
	/// for keys that drop out are discarded.
	/// </summary>
	internal void Refresh() =>
		Addresses.ReplaceWith(GetUnusedKeys(_wallet).Select(k => Addresses.FirstOrDefault(a => a.Key == k) ?? new AddressViewModel(this, _wallet, k)).ToList());
}
