/*
 * Code-behind for a UserControl that loads its XAML content as soon as it is constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace GalvaRen.Fluent.Views.Wallets.Receive.Columns;

public class ScriptTypeView : UserControl
{
	public ScriptTypeView()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
