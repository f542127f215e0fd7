/*
 * Builds the tree grid source for a transaction's outputs: one header row, labelled with the
 * output count, holds the given outputs as children. The first column shows Title with an
 * expander, followed by auto-sized amount and indicator cells built from new views.
 */
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using Avalonia.Controls.Templates;
using GalvaRen.Fluent.Views.Wallets.Transactions.Outputs.Cells;
using GalvaRen.Fluent.Views.Wallets.Transactions.Outputs.Columns;

namespace GalvaRen.Fluent.ViewModels.Wallets.Transactions.Outputs;

/// <summary>
/// The outputs of a transaction under one expandable header row that shows their total.
/// </summary>
public class OutputsCoinListViewModel : ViewModelBase
{
	public OutputsCoinListViewModel(IReadOnlyList<OutputsCoinViewModel> outputs)
	{
		// The header constructor sums every child's amount, which is never null for outputs; the
		// label reads "1 output" or "N outputs".
		var header = new OutputsCoinViewModel(outputs.Count == 1 ? "1 output" : $"{outputs.Count} outputs", outputs);
		// Only rows with children get an expander, and IsExpanded starts true, so the outputs show
		// at once.
		TreeDataGridSource = new HierarchicalTreeDataGridSource<OutputsCoinViewModel>([header])
		{
			Columns =
			{
				new HierarchicalExpanderColumn<OutputsCoinViewModel>(new TextColumn<OutputsCoinViewModel, string>("", x => x.Title, new GridLength(1, GridUnitType.Star)), x => x.Children, x => x.Children.Count > 0, x => x.IsExpanded),
				Column<AmountCellView>(GridLength.Auto),
				Column<IsOwnIndicatorView>(GridLength.Auto),
			}
		};
	}

	public ITreeDataGridSource TreeDataGridSource { get; }

	private static TemplateColumn<OutputsCoinViewModel> Column<TView>(GridLength width) where TView : Control, new() =>
		new("", new FuncDataTemplate<OutputsCoinViewModel>((_, _) => new TView(), true), width: width);
}
