/*
 * Avalonia settings-tab control whose content is built by loading its companion XAML markup.
 */
namespace GalvaRen.Fluent.Views.Settings
{
    public class CoordinatorTabSettingsView : Avalonia.Controls.UserControl
    {
        public CoordinatorTabSettingsView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
    }
}
