/*
 * Code-behind for a dialog view; the constructor calls AvaloniaXamlLoader.Load so the control's
 * XAML-defined content is built.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs;

public partial class ManualCoinJoinProfileDialogView : UserControl
{
	public ManualCoinJoinProfileDialogView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
