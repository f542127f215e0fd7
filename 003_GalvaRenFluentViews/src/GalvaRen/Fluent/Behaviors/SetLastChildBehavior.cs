/*
 * Sets or clears the lastChild class on each row as the grid prepares it, by comparing the row
 * index with the row count minus one.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Gives the last row of a TreeDataGrid the class lastChild.
/// </summary>
public class SetLastChildBehavior : Behavior<Avalonia.Controls.TreeDataGrid>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.RowPrepared += OnRowPrepared;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.RowPrepared -= OnRowPrepared;
	}

	/// <summary>
	/// With 5 rows only index 4 gets the class; with no Rows the bound is -1 and no row matches.
	/// </summary>
	private void OnRowPrepared(object? sender, TreeDataGridRowEventArgs e) =>
		e.Row.Classes.Set("lastChild", e.RowIndex == (AssociatedObject?.Rows?.Count ?? 0) - 1);
}
