/*
 * Window whose constructor builds its content from the paired XAML markup using Avalonia's loader.
 */
using Avalonia;
using Avalonia.Controls;
using GalvaRen.Fluent.Controls;
using GalvaRen.Logging;

namespace GalvaRen.Fluent.CrashReport.Views;

public partial class CrashReportWindow : Window
{
	public CrashReportWindow()
	{
		InitializeComponent();
	}

	private void InitializeComponent()
	{
		Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
	}
}
