/*
 * Builds a vertical list of rows from Sortables. Each row is a name with an up button bound to its
 * ascending command and a down button bound to its descending command. The whole content is
 * rebuilt only when the Sortables property is replaced; changes inside the same collection are not
 * picked up.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace GalvaRen.Fluent.Controls.Sorting;

public interface ISortableItem
{
	string Name { get; }

	ICommand SortByAscendingCommand { get; }

	ICommand SortByDescendingCommand { get; }
}

public record SortableItem(string Name, ICommand SortByAscendingCommand, ICommand SortByDescendingCommand) : ISortableItem;

/// <summary>
/// One row per sortable column, each with ascending and descending buttons.
/// </summary>
public class SortControl : UserControl
{
	public static readonly StyledProperty<IEnumerable<ISortableItem>?> SortablesProperty = AvaloniaProperty.Register<SortControl, IEnumerable<ISortableItem>?>(nameof(Sortables));

	public IEnumerable<ISortableItem>? Sortables { get => GetValue(SortablesProperty); set => SetValue(SortablesProperty, value); }

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == SortablesProperty)
		{
			var panel = new StackPanel { Spacing = 4 };
			// A null Sortables yields an empty panel.
			foreach (var item in Sortables ?? [])
			{
				var row = new DockPanel { LastChildFill = true };
				var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, [DockPanel.DockProperty] = Dock.Right };
				buttons.Children.Add(new Button { Content = "↑", Command = item.SortByAscendingCommand, [ToolTip.TipProperty] = "Ascending" });
				buttons.Children.Add(new Button { Content = "↓", Command = item.SortByDescendingCommand, [ToolTip.TipProperty] = "Descending" });
				// The buttons must be added before the name: DockPanel docks children in order,
				// and the last one fills the space that remains.
				row.Children.Add(buttons);
				row.Children.Add(new TextBlock { Text = item.Name, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 12, 0) });
				panel.Children.Add(row);
			}

			Content = panel;
		}
	}
}
