using Avalonia.Controls.Primitives;

namespace GalvaRen.Fluent.TreeDataGrid;

/// <summary>
/// A text cell of a coin list, styled apart from other text cells.
/// </summary>
public class TreeDataGridAmountPrivacyTextCell : TreeDataGridTextCell
{
}
