/*
 * Loads the title bar's XAML layout and, once it is in the visual tree, exposes its search results
 * popup through a styled property.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;
using System.Linq;

namespace GalvaRen.Fluent.Views.Shell;

public class TitleBar : UserControl
{
	public static readonly StyledProperty<Popup?> SearchResultsPopupProperty = AvaloniaProperty.Register<TitleBar, Popup?>(nameof(SearchResultsPopup));

	public TitleBar()
	{
		InitializeComponent();
	}

	public Popup? SearchResultsPopup
	{
		get => GetValue(SearchResultsPopupProperty);
		set => SetValue(SearchResultsPopupProperty, value);
	}

	protected override void OnLoaded(RoutedEventArgs e)
	{
		base.OnLoaded(e);
		// Searched here because descendants exist only after loading; First throws if no popup has
		// that name.
		SearchResultsPopup = this.GetVisualDescendants().OfType<Popup>().First(popup => popup.Name == "SearchResultsPopup");
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
