/*
 * Receive page. Next takes the labels entered, gives them to the wallet's next external key of the
 * preferred script type, saves the wallet and opens that address. A second stream tells whether
 * labelled unused addresses exist, to offer the list of them.
 */
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.Labels;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Receive;

/// <summary>
/// Asks who the new address is for; Next gives the wallet's next unused address those labels.
/// </summary>
public class ReceiveViewModel : RoutableViewModel
{
	/// <summary>
	/// It starts with a value, so HasUnusedAddresses emits as soon as it is subscribed, and it is
	/// pushed again each time the page is shown.
	/// </summary>
	private readonly BehaviorSubject<Unit> _addressesChanged = new(Unit.Default);

	public ReceiveViewModel(Wallet wallet)
	{
		Title = "Receive";
		EnableCancel = true;
		SuggestionLabels = new SuggestionLabelsViewModel(wallet);

		// Next is enabled when there is a label, or typed text that would become one.
		var hasLabels = Observable.FromEventPattern<NotifyCollectionChangedEventArgs>(SuggestionLabels.Labels, nameof(SuggestionLabels.Labels.CollectionChanged))
			.Select(_ => Unit.Default)
			.Merge(SuggestionLabels.WhenAnyValue(x => x.IsCurrentTextValid).Select(_ => Unit.Default))
			.Select(_ => SuggestionLabels.Labels.Count > 0 || SuggestionLabels.IsCurrentTextValid);
		NextCommand = ReactiveCommand.Create(() =>
		{
			// This must happen before Labels is read, so that text typed but not yet taken ends up
			// among the key's labels.
			SuggestionLabels.ForceAdd = true;
			SuggestionLabels.ForceAdd = false;
			var key = wallet.GetNextKey(wallet.File.PreferredScriptType, isInternal: false);
			key.Labels = SuggestionLabels.Labels.ToList();
			wallet.Save();
			// Clearing after the save leaves the page empty when the user comes back.
			SuggestionLabels.Labels.Clear();
			Navigate().To(new ReceiveAddressViewModel(wallet, key));
		}, hasLabels);

		HasUnusedAddresses = _addressesChanged
			.Merge(Observable.FromEventPattern(wallet, nameof(wallet.Synchronized)).Select(_ => Unit.Default))
			.ObserveOn(RxApp.MainThreadScheduler)
			.Select(_ => ReceiveAddressesViewModel.GetUnusedKeys(wallet).Any());
		ShowExistingAddressesCommand = ReactiveCommand.Create(() => Navigate().To(new ReceiveAddressesViewModel(wallet)));
	}

	public SuggestionLabelsViewModel SuggestionLabels { get; }

	public IObservable<bool> HasUnusedAddresses { get; }

	public ICommand ShowExistingAddressesCommand { get; }

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		_addressesChanged.OnNext(Unit.Default);
	}
}
