/*
 * Gives every text cell a TreeDataGridAmountPrivacyTextCell in place of the default control. Its
 * recycle key is that type's name, so recycled controls are pooled apart from other cell kinds.
 */
using Avalonia.Controls;
using Avalonia.Controls.Models.TreeDataGrid;
using Avalonia.Controls.Primitives;

namespace GalvaRen.Fluent.TreeDataGrid;

/// <summary>
/// Makes the text cells of a coin list TreeDataGridAmountPrivacyTextCells.
/// </summary>
public class PrivacyElementFactory : TreeDataGridElementFactory
{
	protected override Control CreateElement(object? data) =>
		data is ITextCell ? new TreeDataGridAmountPrivacyTextCell() : base.CreateElement(data);

	protected override string GetDataRecycleKey(object? data) =>
		data is ITextCell ? typeof(TreeDataGridAmountPrivacyTextCell).FullName! : base.GetDataRecycleKey(data);
}
