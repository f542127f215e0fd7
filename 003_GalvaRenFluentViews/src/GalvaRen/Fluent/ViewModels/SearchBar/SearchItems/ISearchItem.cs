namespace GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

public interface ISearchItem
{
	string Title { get; }

	string Category { get; }

	IEnumerable<string> Keywords { get; }

	/// <summary>
	/// Whether the item may show at all; the search bar filters again when this changes.
	/// </summary>
	bool IsShown => true;
}

public interface IContentSearchItem : ISearchItem
{
	bool IsEnabled { get; }

	string Icon { get; }

	object Content { get; }
}
