/*
 * Avalonia user control whose constructor only loads its XAML markup.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.Wallets.Home.Tiles.PrivacyBar;

public partial class PrivacyBarView : UserControl
{
	public PrivacyBarView()
	{
		InitializeComponent();
	}
}
