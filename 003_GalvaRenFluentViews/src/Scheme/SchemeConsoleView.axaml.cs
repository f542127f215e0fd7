/*
 * Avalonia user control whose content comes from its paired XAML, loaded when the control is
 * constructed.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels.Scheme;

namespace GalvaRen.Fluent.Views.Scheme;

public class SchemeConsoleView : UserControl
{
	public SchemeConsoleView()
	{
		// Runs first so the children defined in the XAML exist before any later code uses them.
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
