using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

namespace GalvaRen.Fluent.ViewModels.SearchBar;

/// <summary>
/// The items the search bar offers: each opens a page of the program.
/// </summary>
public static class SearchItemProvider
{
	public static IEnumerable<ISearchItem> GetItems()
	{
		yield break;
	}
}
