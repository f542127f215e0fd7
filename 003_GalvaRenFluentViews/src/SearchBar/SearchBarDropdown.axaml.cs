/*
 * Code-behind for a user control whose visual content is loaded from its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels.SearchBar;

namespace GalvaRen.Fluent.Views.SearchBar;

public class SearchBarDropdown : UserControl
{
	public SearchBarDropdown()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Without this load, the control has no content.
	/// </summary>
	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
