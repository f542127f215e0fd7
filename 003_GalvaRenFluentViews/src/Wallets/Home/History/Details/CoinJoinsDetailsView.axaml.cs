/*
 * Avalonia user control whose constructor loads its paired markup layout at runtime.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Home.History.Details;

public partial class CoinJoinsDetailsView : UserControl
{
	public CoinJoinsDetailsView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Loads the matching markup into this instance at runtime.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
