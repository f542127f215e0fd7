/*
 * Code-behind for an Avalonia dialog control that adds no logic of its own; its layout and
 * bindings come from the paired XAML.
 */
using System.Reactive.Disposables;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using ReactiveUI;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Controls.Sorting;
using GalvaRen.Fluent.ViewModels.CoinControl;

namespace GalvaRen.Fluent.Views.CoinControl;

public class SelectCoinsDialogView : UserControl
{
	public SelectCoinsDialogView()
	{
		this.InitializeComponent();
	}
	/// <summary>
	/// Loads that XAML into this instance, building its child controls.
	/// </summary>
	private void InitializeComponent()
	{
		global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
