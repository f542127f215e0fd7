/*
 * Avalonia user control whose constructor loads its layout from the matching markup.
 */
using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.AddWallet.Create;

public partial class ConfirmRecoveryWordsView : UserControl
{
	public ConfirmRecoveryWordsView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
