/*
 * Feeds the history table. One collection of rows backs both the read-only Items view and the grid
 * source, and it is rebuilt whenever the wallet's transaction stream emits. The grid's five
 * columns are fixed here.
 */
using System.Collections.ObjectModel;
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using Avalonia.Controls.Templates;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History.HistoryItems;
using GalvaRen.Fluent.Views.Wallets.Home.History.Columns;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History;

/// <summary>
/// The wallet's transactions, newest first, as the rows of the history table.
/// </summary>
public class HistoryViewModel : ViewModelBase
{
	private readonly ObservableCollection<HistoryItemViewModelBase> _items = [];

	public HistoryViewModel(IWalletModel wallet)
	{
		Items = new ReadOnlyObservableCollection<HistoryItemViewModelBase>(_items);
		Source = new FlatTreeDataGridSource<HistoryItemViewModelBase>(_items)
		{
			Columns =
			{
				Column<IndicatorsColumnView>("", new GridLength(90)),
				new TextColumn<HistoryItemViewModelBase, string>("Date", x => x.DateString, new GridLength(140)),
				Column<LabelsColumnView>("Labels", new GridLength(1, GridUnitType.Star)),
				Column<AmountColumnView>("Amount", GridLength.Auto),
				Column<ActionsColumnView>("", GridLength.Auto),
			}
		};
		// Each emission replaces all rows with new row view models, so per-row values such as the
		// speed-up flags are worked out again.
		wallet.Transactions.Subscribe(transactions => _items.ReplaceWith(transactions.Select(t => new TransactionHistoryItemViewModel(wallet, t))));
	}

	public ReadOnlyObservableCollection<HistoryItemViewModelBase> Items { get; }

	public FlatTreeDataGridSource<HistoryItemViewModelBase> Source { get; }

	/// <summary>
	/// Makes a template column whose cells are new instances of the given view; the true flag lets
	/// the template recycle built controls.
	/// </summary>
	private static TemplateColumn<HistoryItemViewModelBase> Column<TView>(string header, GridLength width) where TView : Control, new() =>
		new(header, new FuncDataTemplate<HistoryItemViewModelBase>((_, _) => new TView(), true), width: width);
}
