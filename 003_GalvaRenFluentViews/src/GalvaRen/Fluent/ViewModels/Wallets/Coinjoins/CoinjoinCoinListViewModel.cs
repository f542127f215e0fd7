/*
 * Builds a tree grid of a coinjoin transaction's inputs or outputs, largest amount first, with
 * amount, anonymity score and address columns. ForInputs looks each spent output up in the
 * wallet's coins and otherwise in the chain's stored transaction, so foreign inputs still show an
 * amount and address; ForOutputs reads the outputs themselves. Only outputs the wallet owns get an
 * anonymity score. Children is always empty, so rows have nothing to expand.
 */
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using Avalonia.Controls.Templates;
using System.Windows.Input;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.Views.Wallets.Coinjoins.Columns;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Coinjoins;

/// <summary>
/// The inputs or the outputs of a coinjoin: amount, anonymity score (the wallet's own coins) and address.
/// </summary>
public class CoinjoinCoinListViewModel : ViewModelBase
{
	public CoinjoinCoinListViewModel(IEnumerable<CoinjoinCoinViewModel> coins)
	{
		// A sorted copy; the grid shows it in this order.
		Coins = coins.OrderByDescending(c => c.Amount).ToList();
		Source = new HierarchicalTreeDataGridSource<CoinjoinCoinViewModel>(Coins)
		{
			Columns =
			{
				new HierarchicalExpanderColumn<CoinjoinCoinViewModel>(
					new TextColumn<CoinjoinCoinViewModel, string>("Amount", c => c.AmountText, GridLength.Auto),
					c => c.Children),
				new TemplateColumn<CoinjoinCoinViewModel>("Anonymity Score", new FuncDataTemplate<CoinjoinCoinViewModel>((_, _) => new AnonymityScoreColumnView(), true), width: GridLength.Auto),
				new TextColumn<CoinjoinCoinViewModel, string>("Address", c => c.AddressText, new GridLength(1, GridUnitType.Star)),
			},
		};
	}

	public IReadOnlyList<CoinjoinCoinViewModel> Coins { get; }

	public HierarchicalTreeDataGridSource<CoinjoinCoinViewModel> Source { get; }

	/// <summary>
	/// The transaction's inputs; the wallet's own with their anonymity scores.
	/// </summary>
	public static CoinjoinCoinListViewModel ForInputs(Wallet wallet, Transaction transaction) =>
		new(transaction.Inputs.Select(i =>
		{
			var own = wallet.AllCoins.GetValueOrDefault(i.PrevOut);
			// When neither the wallet nor the chain has the spent transaction, the row shows zero
			// and no address.
			var spent = own?.Coin.TxOut ?? wallet.Chain.GetTransaction(i.PrevOut.Hash)?.Transaction.Outputs[(int)i.PrevOut.N];
			// GetDestinationAddress gives null for scripts with no address form, shown as empty
			// text.
			return new CoinjoinCoinViewModel(spent?.Value ?? Money.Zero, spent?.ScriptPubKey.GetDestinationAddress(wallet.Network), own?.AnonymityScore);
		}));

	public static CoinjoinCoinListViewModel ForOutputs(Wallet wallet, Transaction transaction) =>
		new(transaction.Outputs.AsIndexedOutputs().Select(o =>
			new CoinjoinCoinViewModel(o.TxOut.Value, o.TxOut.ScriptPubKey.GetDestinationAddress(wallet.Network), wallet.AllCoins.GetValueOrDefault(new OutPoint(transaction, o.N))?.AnonymityScore)));
}

public class CoinjoinCoinViewModel : ViewModelBase
{
	public CoinjoinCoinViewModel(Money amount, BitcoinAddress? address, double? anonymityScore)
	{
		Amount = amount;
		Address = address;
		// The cast truncates, e.g. 4.9 shows as 4.
		AnonymityScore = anonymityScore is { } score ? (int)score : null;
		// Copies the text the view passes in; without a clipboard it does nothing.
		CopyAddressCommand = ReactiveCommand.CreateFromTask<string>(async text =>
		{
			if (ApplicationHelper.Clipboard is { } clipboard)
			{
				await clipboard.SetTextAsync(text);
			}
		});
	}

	public Money Amount { get; }

	public string AmountText => $"{Amount.ToString(false, true)} BTC";

	public BitcoinAddress? Address { get; }

	public string AddressText => Address?.ToString() ?? "";

	/// <summary>
	/// Set for the wallet's own coins.
	/// </summary>
	public int? AnonymityScore { get; }

	/// <summary>
	/// Always empty, so the expander column has no children.
	/// </summary>
	public IReadOnlyList<CoinjoinCoinViewModel> Children { get; } = [];

	public ICommand CopyAddressCommand { get; }
}
