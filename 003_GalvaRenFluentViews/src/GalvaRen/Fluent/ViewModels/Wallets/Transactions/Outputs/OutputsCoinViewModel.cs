using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Transactions.Inputs;
using NBitcoin;

namespace GalvaRen.Fluent.ViewModels.Wallets.Transactions.Outputs;

/// <summary>
/// A row of the outputs list: the header row (Title, total, Children) or one output; IsOwn when it pays
/// the wallet, IsChange when it pays one of its change addresses.
/// </summary>
public class OutputsCoinViewModel : ViewModelBase
{
	public OutputsCoinViewModel(string title, IReadOnlyList<OutputsCoinViewModel> children)
	{
		Title = title;
		Children = children;
		Amount = new Amount(children.Select(c => c.Amount.Btc).Sum());
		AmountText = $"{Amount.Btc.ToString(false, false)} BTC";
	}

	public OutputsCoinViewModel(BitcoinAddress? address, Money amount, bool isOwn, bool isChange)
	{
		Address = address;
		Title = address is null ? "Unknown" : InputsCoinViewModel.Shorten(address.ToString());
		Amount = new Amount(amount);
		AmountText = $"{amount.ToString(false, false)} BTC";
		IsOwn = isOwn;
		IsChange = isChange;
	}

	public IReadOnlyList<OutputsCoinViewModel> Children { get; } = [];

	public bool IsExpanded { get; set; } = true;

	public string Title { get; }

	public BitcoinAddress? Address { get; }

	public Amount Amount { get; }

	public string AmountText { get; }

	public bool IsOwn { get; }

	public bool IsChange { get; }
}
