/*
 * A user control with no logic of its own; all of its content comes from XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Styling;
using GalvaRen.Fluent.Controls;

namespace GalvaRen.Fluent.Views.CoinControl.Core.Cells;

public class LabelsCellView : UserControl
{
	public LabelsCellView()
	{
		// Builds the control's children from its associated XAML file each time an instance is
		// constructed.
		AvaloniaXamlLoader.Load(this);
	}
}
