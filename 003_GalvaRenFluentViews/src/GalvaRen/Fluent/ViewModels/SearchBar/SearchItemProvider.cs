using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Scheme;
using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

namespace GalvaRen.Fluent.ViewModels.SearchBar;

/// <summary>
/// The items the search bar offers: each opens a page of the program.
/// </summary>
public static class SearchItemProvider
{
	public static IEnumerable<ISearchItem> GetItems()
	{
		yield return new ActionableItem("Scheme Console", "Run Scheme scripts", () => RoutableViewModel.NavigateTo(new SchemeConsoleViewModel(), NavigationTarget.HomeScreen, NavigationMode.Clear), "Advanced", ["scheme", "console", "script", "repl", "lisp"]) { Icon = "entities_regular" };
	}
}
