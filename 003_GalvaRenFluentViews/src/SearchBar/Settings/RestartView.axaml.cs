/*
 * Avalonia user control that loads its visual tree from its XAML markup when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.SearchBar.Settings;

public class RestartView : UserControl
{
    public RestartView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
