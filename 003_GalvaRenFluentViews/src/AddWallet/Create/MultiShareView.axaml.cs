/*
 * Avalonia user control with no behaviour in code; its content comes from the matching XAML,
 * loaded at construction.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Styling;
using GalvaRen.Fluent.Controls;

namespace GalvaRen.Fluent.Views.AddWallet.Create;

public class MultiShareView : UserControl
{
	public MultiShareView()
	{
		// Fills the control from its XAML markup; without this call it stays empty.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
