/*
 * Code-behind for an Avalonia user control whose content comes entirely from its paired XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using GalvaRen.Fluent.ViewModels.CoinControl.Core;

namespace GalvaRen.Fluent.Views.CoinControl.Core.Cells;

public class AnonymityScoreCellView : UserControl
{
	public AnonymityScoreCellView()
	{
		// Must run in the constructor, or the control shows nothing.
		this.InitializeComponent();
	}
	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
