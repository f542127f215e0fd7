/*
 * Avalonia user control whose constructor only loads the XAML markup paired with this class into
 * itself.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Custom;
using Avalonia.Xaml.Interactivity;
using NBitcoin;
using ReactiveUI;
using GalvaRen.Fluent.Controls;
using GalvaRen.Fluent.ViewModels.Wallets.Send;

namespace GalvaRen.Fluent.Views.Wallets.Send;

public partial class PrivacyControlView : UserControl
{
	public PrivacyControlView()
	{
		// Builds the control's content from that markup; without this call the view shows nothing.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
