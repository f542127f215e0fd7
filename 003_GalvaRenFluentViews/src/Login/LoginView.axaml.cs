/*
 * Avalonia user control whose constructor builds its visual content by loading the matching XAML
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Login
{
    public class LoginView : UserControl
    {
        public LoginView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
