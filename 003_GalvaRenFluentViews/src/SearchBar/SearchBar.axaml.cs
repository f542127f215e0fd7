/*
 * A user control that loads its markup when constructed and can drop keyboard focus by focusing
 * the desktop main window instead.
 */
namespace GalvaRen.Fluent.Views.SearchBar
{
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.ApplicationLifetimes;
    using Avalonia.Markup.Xaml;

    public class SearchBar : Avalonia.Controls.UserControl
    {
        public SearchBar()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public void Unfocus()
        {
            // Only a classic desktop lifetime exposes a main window; with any other lifetime, no
            // running application or no window, Unfocus does nothing.
            if (global::Avalonia.Application.Current?.ApplicationLifetime is global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime lifetime)
            {
                if (lifetime.MainWindow is Avalonia.Controls.Window mainWindow)
                {
                    mainWindow.Focus();
                }
            }
        }
    }
}
