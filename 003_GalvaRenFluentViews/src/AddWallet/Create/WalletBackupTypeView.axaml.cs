/*
 * An Avalonia user control whose visual content comes from its XAML markup, loaded when it is
 * constructed.
 */
using System.Reactive.Disposables;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using GalvaRen.Fluent.ViewModels.AddWallet.Create;

namespace GalvaRen.Fluent.Views.AddWallet.Create;

public partial class WalletBackupTypeView : UserControl
{
	public WalletBackupTypeView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Loads the matching XAML into this instance, which builds its child controls.
	/// </summary>
	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
