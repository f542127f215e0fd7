/*
 * Avalonia user control whose constructor loads its visual layout from the matching XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.AddWallet.Create;

public class MultiShareOptionsView : UserControl
{
	public MultiShareOptionsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
