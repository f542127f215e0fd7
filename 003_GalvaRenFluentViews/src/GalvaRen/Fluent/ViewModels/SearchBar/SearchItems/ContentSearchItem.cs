using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;

/// <summary>
/// A search result that shows its content in place, e.g. a toggle of a setting.
/// </summary>
public class ContentSearchItem(object content, string title, string category, IEnumerable<string> keywords, bool isEnabled = true) : ReactiveObject, IContentSearchItem
{
	private bool _isShown = true;

	public string Title { get; } = title;

	public string Category { get; } = category;

	public IEnumerable<string> Keywords { get; } = keywords;

	public bool IsEnabled { get; } = isEnabled;

	public string Icon { get; init; } = "";

	public object Content { get; } = content;

	public bool IsShown
	{
		get => _isShown;
		set => this.RaiseAndSetIfChanged(ref _isShown, value);
	}
}
