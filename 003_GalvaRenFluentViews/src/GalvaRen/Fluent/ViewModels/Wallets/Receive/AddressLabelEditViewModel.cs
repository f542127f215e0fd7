using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Wallets.Labels;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Receive;

/// <summary>
/// Edits the labels of an address given out; it keeps at least one, so the address stays given out.
/// </summary>
public class AddressLabelEditViewModel : DialogViewModelBase<IReadOnlyList<string>>
{
	private bool _isCurrentTextValid;

	public AddressLabelEditViewModel(Wallet wallet, AddressKey key)
	{
		Title = "Edit Labels";
		EnableCancel = true;
		SuggestionLabels = new SuggestionLabelsViewModel(wallet, key.Labels);

		var canSave = Observable.FromEventPattern<NotifyCollectionChangedEventArgs>(SuggestionLabels.Labels, nameof(SuggestionLabels.Labels.CollectionChanged))
			.Select(_ => Unit.Default)
			.Merge(this.WhenAnyValue(x => x.IsCurrentTextValid).Select(_ => Unit.Default))
			.Select(_ => SuggestionLabels.Labels.Count > 0 && !IsCurrentTextValid);
		NextCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Normal, SuggestionLabels.Labels.ToList()), canSave);
	}

	public SuggestionLabelsViewModel SuggestionLabels { get; }

	/// <summary>
	/// Whether text typed but not yet taken as a label is waiting in the box; Save waits for it.
	/// </summary>
	public bool IsCurrentTextValid
	{
		get => _isCurrentTextValid;
		set => this.RaiseAndSetIfChanged(ref _isCurrentTextValid, value);
	}
}
