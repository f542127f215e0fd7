/*
 * Overview: Creates a TagControl container for every item that isn't already one. Each tag's
 * MaxWidth is bound to MaxLabelWidth, which defaults to no limit, and StyleKeyOverride gives the
 * control the ItemsControl theme.
 */
using Avalonia;
using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Shows labels side by side as tags.
/// </summary>
public class LabelsItemsPresenter : ItemsControl
{
	public static readonly StyledProperty<bool> InfiniteWidthMeasureProperty = AvaloniaProperty.Register<LabelsItemsPresenter, bool>(nameof(InfiniteWidthMeasure));

	public bool InfiniteWidthMeasure { get => GetValue(InfiniteWidthMeasureProperty); set => SetValue(InfiniteWidthMeasureProperty, value); }

	public static readonly StyledProperty<double> MaxLabelWidthProperty = AvaloniaProperty.Register<LabelsItemsPresenter, double>(nameof(MaxLabelWidth), double.PositiveInfinity);

	public double MaxLabelWidth { get => GetValue(MaxLabelWidthProperty); set => SetValue(MaxLabelWidthProperty, value); }

	protected override Type StyleKeyOverride => typeof(ItemsControl);

	/// <summary>
	/// The indexer syntax creates a binding, so a later change to MaxLabelWidth reaches tags that
	/// already exist.
	/// </summary>
	protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey) => new TagControl { [!MaxWidthProperty] = this[!MaxLabelWidthProperty] };

	/// <summary>
	/// An item that is already a TagControl serves as its own container.
	/// </summary>
	protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey) => NeedsContainer<TagControl>(item, out recycleKey);
}
