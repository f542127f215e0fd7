/*
 * Avalonia user control whose visual content is loaded from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Send;

public class SendSuccessView : UserControl
{
    public SendSuccessView()
    {
        // Populates this instance from the markup during construction.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
