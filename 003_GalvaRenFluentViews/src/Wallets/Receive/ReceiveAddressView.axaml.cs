/*
 * Avalonia user control that builds its content by loading its matching XAML markup.
 */
#pragma warning disable AVLN3001
namespace GalvaRen.Fluent.Views.Wallets.Receive
{
	public partial class ReceiveAddressView : global::Avalonia.Controls.UserControl
	{
		public ReceiveAddressView()
		{
			// Without this call the control shows no content.
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
		}
	}
}
#pragma warning restore AVLN3001
