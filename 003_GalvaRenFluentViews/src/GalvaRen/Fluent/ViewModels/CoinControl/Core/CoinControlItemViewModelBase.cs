/*
 * Holds the display data for one coin row and one mutable selection flag. Derived classes fill the
 * data once through init setters, and the view can toggle the flag.
 */
using GalvaRen.Fluent.Models.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.CoinControl.Core;

/// <summary>
/// A row of a coin list, as the coin-control cells show it.
/// </summary>
public abstract class CoinControlItemViewModelBase : ViewModelBase
{
	private bool _isSelected;

	public Amount Amount { get; protected init; } = Amount.Zero;

	public string AmountToolTip { get; protected init; } = "";

	/// <summary>
	/// This is computed from IsSelected, so it raises no change of its own; the IsSelected setter
	/// raises it.
	/// </summary>
	public bool ForceShowAmount => IsSelected;

	public int? AnonymityScore { get; protected init; }

	public bool IsConfirmed { get; protected init; }

	public string ConfirmationStatus { get; protected init; } = "";

	public bool IsBanned { get; protected init; }

	public string BannedUntilUtcToolTip { get; protected init; } = "";

	public bool IsExcludedFromCoinJoin { get; protected init; }

	public bool IsCoinjoining { get; protected init; }

	public CoinScriptType? ScriptType { get; protected init; }

	public IReadOnlyList<string> Labels { get; protected init; } = [];

	public bool IsPrivate { get; protected init; }

	public bool IsSemiPrivate { get; protected init; }

	/// <summary>
	/// True only when both IsPrivate and IsSemiPrivate are false.
	/// </summary>
	public bool IsNonPrivate => !IsPrivate && !IsSemiPrivate;

	public bool CanBeSelected { get; protected init; } = true;

	public bool IsSelected
	{
		get => _isSelected;
		set
		{
			this.RaiseAndSetIfChanged(ref _isSelected, value);
			// This runs even when the value is unchanged, because RaiseAndSetIfChanged skips only
			// its own notification.
			this.RaisePropertyChanged(nameof(ForceShowAmount));
		}
	}
}

public record CoinScriptType(string Name, string ShortName);
