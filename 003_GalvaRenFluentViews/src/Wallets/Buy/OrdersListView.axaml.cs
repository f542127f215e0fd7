/*
 * Avalonia user control whose constructor loads its associated XAML markup to build its content.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Buy
{
    public class OrdersListView : UserControl
    {
        public OrdersListView()
        {
            // The markup must load here, or the control stays empty.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
