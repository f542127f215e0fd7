/*
 * Avalonia user control that gets its layout from its associated XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Settings;

public partial class WalletVerifyRecoveryWordsView : UserControl
{
    public WalletVerifyRecoveryWordsView()
    {
        // Controls declared in the markup exist only after this load runs.
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
