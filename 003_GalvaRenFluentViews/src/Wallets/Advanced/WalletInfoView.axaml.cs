/*
 * Defines an Avalonia user control whose visual content comes entirely from its paired XAML
 * markup, loaded on construction.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using GalvaRen.Fluent.ViewModels.Wallets.Advanced.WalletInfo;
using GalvaRen.Fluent.ViewModels.Wallets.Advanced;
using GalvaRen.Fluent.Controls;

namespace GalvaRen.Fluent.Views.Wallets.Advanced
{
	public class WalletInfoView : UserControl
	{
		public WalletInfoView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds this control's children from the matching XAML, so it must run before the control
		/// is used.
		/// </summary>
		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
