/*
 * Builds the tree grid source for a transaction's inputs: a single header row whose children are
 * the given inputs. It is shown as an expandable text column, an amount column and an anonymity
 * score column, each with an empty header.
 */
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using Avalonia.Controls.Templates;
using GalvaRen.Fluent.Views.Wallets.Transactions.Inputs.Cells;
using GalvaRen.Fluent.Views.Wallets.Transactions.Inputs.Columns;

namespace GalvaRen.Fluent.ViewModels.Wallets.Transactions.Inputs;

/// <summary>
/// The inputs of a transaction under one expandable header row.
/// </summary>
public class InputsCoinListViewModel : ViewModelBase
{
	public InputsCoinListViewModel(IReadOnlyList<InputsCoinViewModel> inputs)
	{
		// The label follows the count, e.g. 1 gives "1 input" and 3 gives "3 inputs"; an empty
		// list gives "0 inputs" and a row with nothing to expand.
		var header = new InputsCoinViewModel(inputs.Count == 1 ? "1 input" : $"{inputs.Count} inputs", inputs);
		TreeDataGridSource = new HierarchicalTreeDataGridSource<InputsCoinViewModel>([header])
		{
			Columns =
			{
				new HierarchicalExpanderColumn<InputsCoinViewModel>(Column<TextCellView>(new GridLength(1, GridUnitType.Star)), x => x.Children, x => x.Children.Count > 0, x => x.IsExpanded),
				Column<AmountCellView>(GridLength.Auto),
				Column<AnonymityScoreColumnView>(GridLength.Auto),
			}
		};
	}

	public ITreeDataGridSource TreeDataGridSource { get; }

	/// <summary>
	/// The template builds a new TView for each cell, and the true argument lets Avalonia recycle
	/// it.
	/// </summary>
	private static TemplateColumn<InputsCoinViewModel> Column<TView>(GridLength width) where TView : Control, new() =>
		new("", new FuncDataTemplate<InputsCoinViewModel>((_, _) => new TView(), true), width: width);
}
