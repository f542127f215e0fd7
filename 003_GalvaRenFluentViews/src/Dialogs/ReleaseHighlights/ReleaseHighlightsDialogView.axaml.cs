/*
 * Backs an Avalonia user control whose layout is loaded from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs.ReleaseHighlights;

public partial class ReleaseHighlightsDialogView : UserControl
{
	public ReleaseHighlightsDialogView()
	{
		// Builds the XAML-defined content; until this runs the control has none.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
