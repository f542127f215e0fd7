/*
 * Avalonia user control whose constructor loads its layout from the matching XAML markup before
 * anything else touches it.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using GalvaRen.Fluent.Controls;

namespace GalvaRen.Fluent.Views.Wallets.Transactions.Outputs.Columns;

public class IsOwnIndicatorView : UserControl
{
	public IsOwnIndicatorView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
