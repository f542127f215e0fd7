/*
 * Code-behind for a user control that builds its visual tree from its XAML at construction.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using GalvaRen.Fluent.ViewModels.Dialogs;

namespace GalvaRen.Fluent.Views.CoinJoinProfiles;

public partial class CoinJoinProfilesView : UserControl
{
	public CoinJoinProfilesView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Fills this instance from the markup resource that Avalonia pairs with this class.
	/// </summary>
	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
