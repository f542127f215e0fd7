using System.Windows.Input;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

/// <summary>
/// A search result that runs its command, which opens a page.
/// </summary>
public class ActionableItem(string title, string description, Action onExecution, string category, IEnumerable<string>? keywords = null) : ISearchItem
{
	public string Title { get; } = title;

	public string Description { get; } = description;

	public string Category { get; } = category;

	public IEnumerable<string> Keywords { get; } = keywords ?? [];

	public string Icon { get; init; } = "";

	public ICommand Command { get; } = ReactiveCommand.Create(onExecution);
}
