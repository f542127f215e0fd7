using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A stack panel that measures again when a child's visibility changes, as cells of a data grid don't.
/// </summary>
public class InvalidatingStackPanel : StackPanel
{
	protected override void ChildrenChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		base.ChildrenChanged(sender, e);
		foreach (var child in Children)
		{
			child.PropertyChanged -= OnChildPropertyChanged;
			child.PropertyChanged += OnChildPropertyChanged;
		}
	}

	private void OnChildPropertyChanged(object? sender, Avalonia.AvaloniaPropertyChangedEventArgs e)
	{
		if (e.Property == IsVisibleProperty)
		{
			InvalidateMeasure();
		}
	}
}
