/*
 * Code-behind that loads this view's XAML markup when the control is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.AddWallet.Create;

public class RecoveryWordsView : UserControl
{
	public RecoveryWordsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
