/*
 * Avalonia user control whose constructor builds its content by loading the matching XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.HelpAndSupport
{
	public class LinkView : UserControl
	{
		public LinkView()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
