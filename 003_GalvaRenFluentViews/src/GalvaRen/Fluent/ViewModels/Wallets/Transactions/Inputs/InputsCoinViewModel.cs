/*
 * One row of the inputs tree, in two shapes. The header constructor totals its children. The leaf
 * constructor shows one spent output with a shortened address, an amount and an anonymity score,
 * and the address, amount and score may each be unknown. Both feed the bindable properties the
 * cell views read, and the copy command writes text to the clipboard only when one is available.
 */
using System.Windows.Input;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.Models.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Transactions.Inputs;

/// <summary>
/// A row of the inputs list: the header row (Title, Children) or one spent output.
/// </summary>
public class InputsCoinViewModel : ViewModelBase
{
	public InputsCoinViewModel(string title, IReadOnlyList<InputsCoinViewModel> children)
	{
		Title = title;
		Children = children;
		// The header gets a total only when every child's amount is known; a single unknown amount
		// leaves Amount and Tip null.
		if (children.All(c => c.Amount is not null))
		{
			Amount = new Amount(children.Select(c => c.Amount!.Btc).Sum());
			Tip = $"{Amount.Btc.ToString(false, false)} BTC";
		}
	}

	public InputsCoinViewModel(BitcoinAddress? address, Money? amount, int? anonymityScore)
	{
		Address = address;
		Title = address is null ? "Unknown" : Shorten(address.ToString());
		TitleTip = address?.ToString();
		Amount = amount is null ? null : new Amount(amount);
		Tip = amount is null ? "Amount unknown" : $"{amount.ToString(false, false)} BTC";
		AnonymityScore = anonymityScore;
	}

	public IReadOnlyList<InputsCoinViewModel> Children { get; } = [];

	public bool IsExpanded { get; set; } = true;

	public string Title { get; }

	public string? TitleTip { get; }

	public int? Count { get; init; }

	public BitcoinAddress? Address { get; }

	public Amount? Amount { get; }

	public string? Tip { get; }

	public int? AnonymityScore { get; }

	public ICommand ClipboardCopyCommand { get; } = ReactiveCommand.CreateFromTask<string>(async text =>
	{
		if (ApplicationHelper.Clipboard is { } clipboard)
		{
			await clipboard.SetTextAsync(text);
		}
	});

	/// <summary>
	/// Addresses over 20 characters keep their first 10 and last 6 characters around an ellipsis,
	/// so a 42-character address becomes 17 characters.
	/// </summary>
	public static string Shorten(string address) => address.Length <= 20 ? address : $"{address[..10]}…{address[^6..]}";
}
