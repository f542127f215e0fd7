namespace GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

public interface ISearchItem
{
	string Title { get; }

	string Category { get; }

	IEnumerable<string> Keywords { get; }
}

public interface IContentSearchItem : ISearchItem
{
	bool IsEnabled { get; }

	string Icon { get; }

	object Content { get; }
}
