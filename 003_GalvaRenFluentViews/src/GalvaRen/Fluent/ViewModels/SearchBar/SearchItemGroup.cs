/*
 * Pairs a category title with the items that matched under it.
 */
using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

namespace GalvaRen.Fluent.ViewModels.SearchBar;

public record SearchItemGroup(string Title, IReadOnlyList<ISearchItem> View);
