/*
 * Code-behind that loads the XAML markup directly in the constructor.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Dialogs;

public class AdvancedRecoveryOptionsView : UserControl
{
	public AdvancedRecoveryOptionsView()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
