/*
 * Checks the app shell. The main window contains the main screen, nav bar, status icon and search
 * box, and every concrete page type maps to a view. Search finds the Scheme console and opens it,
 * the window state is kept between instances, and the crash window shows a trace that has been
 * serialized and read back.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using GalvaRen.Fluent;
using GalvaRen.Fluent.CrashReport.ViewModels;
using GalvaRen.Fluent.CrashReport.Views;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Scheme;
using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;
using GalvaRen.Fluent.Views;
using GalvaRen.Fluent.Views.Shell;
using GalvaRen.Models;

namespace GalvaRen.Tests;

public class ShellTests
{
	[AvaloniaFact]
	public void MainWindowShowsMainScreenWithItsParts()
	{
		var window = new MainWindow { DataContext = new MainViewModel() };
		window.Show();

		// Type names of all visual descendants; two parts are matched by full name as strings.
		var names = window.GetVisualDescendants().Select(v => v.GetType().FullName).ToHashSet();
		Assert.Contains(typeof(MainScreen).FullName, names);
		Assert.Contains("GalvaRen.Fluent.Views.NavBar.NavBar", names);
		Assert.Contains("GalvaRen.Fluent.Views.StatusIcon.StatusIcon", names);
		Assert.Contains(window.GetVisualDescendants().OfType<TextBox>(), t => t.Name == "SearchBox");
	}

	[AvaloniaFact]
	public void EveryPageResolvesToItsView()
	{
		// Reflection collects every concrete subclass of RoutableViewModel in the assembly.
		var pages = typeof(RoutableViewModel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(RoutableViewModel)) && !t.IsAbstract);
		Assert.NotEmpty(pages);
		Assert.All(pages, page => Assert.NotNull(ViewLocator.FindViewType(page)));
	}

	[AvaloniaFact]
	public void SearchFindsTheSchemeConsoleAndOpensIt()
	{
		var main = new MainViewModel();
		// A search with no match yields no groups.
		main.SearchBar.SearchText = "no such thing";
		Assert.Empty(main.SearchBar.Items);

		// "sche" matches exactly one actionable item, which opens the console.
		main.SearchBar.SearchText = "sche";
		var item = Assert.IsType<ActionableItem>(Assert.Single(Assert.Single(main.SearchBar.Items).View));
		item.Command.Execute(null);

		var page = Assert.IsType<SchemeConsoleViewModel>(main.MainScreen.CurrentPage);
		Assert.True(page.IsActive);
		Assert.IsType<GalvaRen.Fluent.Views.Scheme.SchemeConsoleView>(new ViewLocator().Build(page));
	}

	[AvaloniaFact]
	public void WindowStateIsKeptAcrossStarts()
	{
		// Setting WindowState on one instance is read back by the next; the last line restores
		// Normal for later runs.
		new MainViewModel { WindowState = WindowState.Maximized };
		Assert.Equal(WindowState.Maximized, new MainViewModel().WindowState);
		new MainViewModel { WindowState = WindowState.Normal };
	}

	[AvaloniaFact]
	public void CrashReportShowsTheSerializedTrace()
	{
		Exception thrown;
		try
		{
			throw new InvalidOperationException("Boom");
		}
		catch (Exception ex)
		{
			thrown = ex;
		}

		// The exception goes through a serialize and deserialize round trip before being shown.
		var exception = SerializableException.Deserialize(SerializableException.Serialize(new SerializableException(thrown)));
		var window = new CrashReportWindow { DataContext = new CrashReportWindowViewModel(null, exception) };
		window.Show();

		var trace = window.GetVisualDescendants().OfType<TextBox>().Single().Text;
		Assert.Contains("System.InvalidOperationException: Boom", trace);
		// The trace contains this method's name because the exception was thrown here.
		Assert.Contains(nameof(CrashReportShowsTheSerializedTrace), trace);
	}
}
