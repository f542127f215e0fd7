/*
 * Lets the user choose which coin labels a payment may draw on, then rebuilds the payment from the
 * coins whose labels are all allowed. A label starts on the allowed side when the automatic choice
 * already spent a coin carrying it. Clicking a label moves it between the two collections of
 * LabelSelectionViewModel and reruns the danger check. The candidate pool is the earlier allowed
 * coins if set, otherwise every wallet coin. The shared TransactionInfo is changed in place and
 * put back if building fails.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// Shown when the automatic coin choice would mix coins of different labels: the labels whose coins may be
/// spent (they could see this transaction) and those whose coins stay out; Next builds from the allowed coins.
/// </summary>
public class PrivacyControlViewModel : DialogViewModelBase<BuiltPayment>
{
	private readonly TransactionInfo _info;

	public PrivacyControlViewModel(TransactionInfo info, BuiltPayment payment)
	{
		_info = info;
		Title = "Send - Control your privacy";
		EnableBack = true;
		EnableCancel = true;
		// A label counts as spent when any spent coin carries it, so such labels open on the
		// allowed side.
		var spentLabels = payment.SpentCoins.SelectMany(c => c.Key.Labels).ToHashSet();
		// Labels come from the whole candidate pool, not only from the spent coins, and are sorted
		// without duplicates.
		var labels = Coins.SelectMany(c => c.Key.Labels).Distinct().Order().ToList();
		PrivacyModeTabContent = new LabelSelectionViewModel(labels.Select(l => new LabelViewModel(l, spentLabels.Contains(l), Toggle)));
		UpdateDangerous();
		NextCommand = ReactiveCommand.CreateFromTask(NextAsync);
	}

	public LabelSelectionViewModel PrivacyModeTabContent { get; }

	private IReadOnlyList<WalletCoin> Coins => _info.AllowedCoins ?? _info.Wallet.Coins;

	private IReadOnlyList<WalletCoin> AllowedCoins(IEnumerable<string> blocked)
	{
		var set = blocked.ToHashSet();
		// A coin is dropped if any one of its labels is blocked, and a coin with no labels is
		// always kept.
		return Coins.Where(c => !c.Key.Labels.Any(set.Contains)).ToList();
	}

	private void Toggle(LabelViewModel label)
	{
		PrivacyModeTabContent.Move(label, !label.IsAllowed);
		UpdateDangerous();
	}

	/// <summary>
	/// A label is dangerous when the payment can't be made without its coins.
	/// </summary>
	private void UpdateDangerous()
	{
		var blocked = PrivacyModeTabContent.TagsBlacklist.Select(l => l.Label).ToList();
		foreach (var label in PrivacyModeTabContent.TagsWhitelist.Concat(PrivacyModeTabContent.TagsBlacklist))
		{
			// Blocked labels are never dangerous. An allowed label is tried as blocked on top of
			// the current blacklist. For example, with a 0.5 BTC payment, if the coins left then
			// sum to 0.3 BTC, the label is marked dangerous. Only the amount is compared, not any
			// fee.
			label.IsDangerous = label.IsAllowed && AllowedCoins(blocked.Append(label.Label)).Select(c => c.Amount).Sum() < _info.Amount;
		}
	}

	private async Task NextAsync()
	{
		var allowed = AllowedCoins(PrivacyModeTabContent.TagsBlacklist.Select(l => l.Label));
		var previous = _info.AllowedCoins;
		// Build reads AllowedCoins from the shared info, so it is set before the build and
		// restored on failure, and the earlier steps keep their choice.
		_info.AllowedCoins = allowed;
		try
		{
			Close(DialogResultKind.Normal, _info.Build());
		}
		catch (InvalidOperationException ex)
		{
			_info.AllowedCoins = previous;
			await this.ShowErrorAsync(Title, ex.Message, "The allowed coins can't pay this.");
		}
	}
}

public class LabelSelectionViewModel
{
	public LabelSelectionViewModel(IEnumerable<LabelViewModel> labels)
	{
		// The initial IsAllowed flag decides which list each label starts in.
		foreach (var label in labels)
		{
			(label.IsAllowed ? TagsWhitelist : TagsBlacklist).Add(label);
		}
	}

	public ObservableCollection<LabelViewModel> TagsWhitelist { get; } = [];

	public ObservableCollection<LabelViewModel> TagsBlacklist { get; } = [];

	/// <summary>
	/// The label is removed from the list that matches its current flag before the flag changes, so
	/// it never sits in both lists.
	/// </summary>
	public void Move(LabelViewModel label, bool allowed)
	{
		(label.IsAllowed ? TagsWhitelist : TagsBlacklist).Remove(label);
		label.IsAllowed = allowed;
		(allowed ? TagsWhitelist : TagsBlacklist).Add(label);
	}
}

public class LabelViewModel : ViewModelBase
{
	private bool _isAllowed;
	private bool _isHovered;
	private bool _isDangerous;

	public LabelViewModel(string label, bool isAllowed, Action<LabelViewModel> clicked)
	{
		Label = label;
		_isAllowed = isAllowed;
		OnTagClicked = ReactiveCommand.Create(() => clicked(this));
	}

	public string Label { get; }

	public ICommand OnTagClicked { get; }

	public bool IsAllowed
	{
		get => _isAllowed;
		set => this.RaiseAndSetIfChanged(ref _isAllowed, value);
	}

	public bool IsHovered
	{
		get => _isHovered;
		set => this.RaiseAndSetIfChanged(ref _isHovered, value);
	}

	public bool IsDangerous
	{
		get => _isDangerous;
		set => this.RaiseAndSetIfChanged(ref _isDangerous, value);
	}
}
