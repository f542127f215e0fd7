/*
 * Backs a user control whose content is loaded from its paired XAML when constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs
{
	public class AboutAdvancedInfoView : UserControl
	{
		public AboutAdvancedInfoView()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
