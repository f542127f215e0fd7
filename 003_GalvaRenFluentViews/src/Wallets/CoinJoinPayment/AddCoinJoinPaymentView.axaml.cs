/*
 * Avalonia user control that builds its visual content by loading its matching XAML markup when
 * constructed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.CoinJoinPayment
{
    public class AddCoinJoinPaymentView : UserControl
    {
        public AddCoinJoinPaymentView()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
