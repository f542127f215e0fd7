/*
 * Avalonia user control whose constructor loads the associated XAML markup to build the view.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Send;

public partial class CustomFeeRateDialogView : UserControl
{
    public CustomFeeRateDialogView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
