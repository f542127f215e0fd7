/*
 * Collects the shares of a multi-share backup one at a time. Each edit re-checks the words against
 * the share word list and the 33-word cap, and IsMnemonicsValid tells whether they parse as a
 * further share of the same backup. Next stores an accepted share, clears the words and reports
 * what is left. Once enough groups meet their member thresholds, Next combines the shares to check
 * them, then asks for the password and creates the wallet.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Crypto;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

/// <summary>
/// The shares of a multi-share backup, typed one at a time until enough of the set are in.
/// </summary>
public class RecoverMultiShareWalletViewModel : RoutableViewModel
{
	private const int MaxWords = 33;

	/// <summary>
	/// Each share is kept with its typed text, since the text is what is later combined.
	/// </summary>
	private readonly List<(Slip39Share Share, string Mnemonic)> _shares = [];
	private bool _isMnemonicsValid;

	public RecoverMultiShareWalletViewModel(WalletCreationOptions options)
	{
		Title = "Enter shares";
		Caption = "Type in the words of one share, then continue.";
		EnableBack = true;
		EnableCancel = true;

		Observable.FromEventPattern(Mnemonics, nameof(Mnemonics.CollectionChanged)).Subscribe(change =>
		{
			var unknown = Mnemonics.FirstOrDefault(word => !Slip39.WordList.Contains(word));
			SetError(nameof(Mnemonics), unknown is not null ? $"\"{unknown}\" is not a share word."
				: Mnemonics.Count > MaxWords ? $"A share has at most {MaxWords} words."
				: null);
			IsMnemonicsValid = unknown is null && Check(out _) is null;
		});

		NextCommand = ReactiveCommand.CreateFromTask(() => NextAsync(options));
		AdvancedRecoveryOptionsDialogCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			var result = await NavigateDialogAsync(new AdvancedRecoveryOptionsViewModel(options.MinGapLimit), NavigationTarget.CompactDialogScreen);
			if (result.Kind == DialogResultKind.Normal)
			{
				options.MinGapLimit = result.Result;
			}
		});
	}

	public ObservableCollection<string> Mnemonics { get; } = [];

	public IEnumerable<string> Suggestions { get; } = Slip39.WordList;

	public bool IsMnemonicsValid
	{
		get => _isMnemonicsValid;
		private set => this.RaiseAndSetIfChanged(ref _isMnemonicsValid, value);
	}

	public bool IsAdvancedRecoveryOptionsVisible => true;

	public ICommand AdvancedRecoveryOptionsDialogCommand { get; }

	/// <summary>
	/// These are the groups whose share count has reached the member threshold carried by the
	/// group's first share.
	/// </summary>
	private List<IGrouping<int, (Slip39Share Share, string Mnemonic)>> CompleteGroups =>
		_shares.GroupBy(s => s.Share.GroupIndex).Where(g => g.Count() >= g.First().Share.MemberThreshold).ToList();

	/// <summary>
	/// For example, a backup with a group threshold of 2 is complete once two groups are full. With
	/// no shares it is never complete.
	/// </summary>
	private bool IsComplete => _shares.Count > 0 && CompleteGroups.Count >= _shares[0].Share.GroupThreshold;

	private async Task NextAsync(WalletCreationOptions options)
	{
		// Once complete, a further Next skips adding a share and retries creation, for instance
		// after the password dialog was cancelled.
		if (!IsComplete)
		{
			var error = Check(out var share);
			SetError(nameof(Mnemonics), error);
			if (error is not null)
			{
				return;
			}

			_shares.Add((share!, string.Join(' ', Mnemonics)));
			Mnemonics.Clear();
			Caption = Remaining();
			if (!IsComplete)
			{
				return;
			}
		}

		try
		{
			// Only as many full groups as the threshold asks for are used, in the order their
			// first shares were entered.
			var groups = CompleteGroups.Take(_shares[0].Share.GroupThreshold);
			options.SecretShares = groups.SelectMany(g => g.Select(s => s.Mnemonic)).ToList();
			// A failure here leaves the entered shares in place.
			Slip39.Combine(options.SecretShares); // checks the shares before the passphrase is asked
		}
		catch (Slip39Exception e)
		{
			SetError(nameof(Mnemonics), e.Message);
			return;
		}

		await options.CreateWalletAsync(this);
	}

	/// <summary>
	/// Why the words typed are not a further share of the set being entered, or null when they are.
	/// </summary>
	private string? Check(out Slip39Share? share)
	{
		share = null;
		try
		{
			share = Slip39.Parse(string.Join(' ', Mnemonics));
		}
		catch (Slip39Exception e)
		{
			return e.Message;
		}

		// The first share sets the backup; later ones must match its identifier, settings and
		// value length.
		if (_shares.Count == 0)
		{
			return null;
		}

		var (first, s) = (_shares[0].Share, share);
		var group = _shares.Select(x => x.Share).Where(x => x.GroupIndex == s.GroupIndex).ToList();
		return (s.Identifier, s.Extendable, s.IterationExponent, s.GroupThreshold, s.GroupCount, s.Value.Length) != (first.Identifier, first.Extendable, first.IterationExponent, first.GroupThreshold, first.GroupCount, first.Value.Length)
			|| group.Any(x => x.MemberThreshold != s.MemberThreshold) ? "This share belongs to another backup."
			: group.Any(x => x.MemberIndex == s.MemberIndex) ? "This share was entered already."
			: group.Count >= s.MemberThreshold ? "Enough shares of this group are in already."
			: null;
	}

	private string Remaining()
	{
		var first = _shares[0].Share;
		// With one group, the count left is the member threshold minus the shares in; for example,
		// a threshold of 3 with 1 share in leaves 2. Otherwise it counts the groups still to fill.
		var remaining = first.GroupCount == 1 ? first.MemberThreshold - _shares.Count : first.GroupThreshold - CompleteGroups.Count;
		var (one, many) = first.GroupCount == 1 ? ("share is", "shares are") : ("group is", "groups are");
		return remaining <= 0 ? "All the shares needed are in." : $"Share accepted. {remaining} more {(remaining == 1 ? one : many)} needed.";
	}
}
