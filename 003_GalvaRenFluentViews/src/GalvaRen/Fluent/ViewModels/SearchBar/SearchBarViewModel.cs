/*
 * Keeps Items as the shown search items whose title or keywords contain every typed term, grouped
 * by category. Filtering reruns when SearchText changes or when an item raises a change of
 * IsShown. SearchSignal fires after ActivateFirstItemCommand runs an item, or when ShowSearchPage
 * executes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.SearchBar;

/// <summary>
/// Filters the search items by the typed text and groups them by category.
/// </summary>
public class SearchBarViewModel : ViewModelBase
{
	private readonly IReadOnlyList<ISearchItem> _items;
	private readonly ObservableCollection<SearchItemGroup> _groups = [];
	private readonly Subject<Unit> _searchSignal = new();
	private string _searchText = "";

	public SearchBarViewModel(IEnumerable<ISearchItem> items)
	{
		// The items are copied once, so the item set is fixed for this view model's life.
		_items = items.ToList();
		Items = new ReadOnlyObservableCollection<SearchItemGroup>(_groups);
		// WhenAnyValue also emits the current text at once, so Items is filled before any typing.
		this.WhenAnyValue(x => x.SearchText).Subscribe(Filter);
		foreach (var item in _items.OfType<INotifyPropertyChanged>())
		{
			item.PropertyChanged += (_, e) =>
			{
				if (e.PropertyName == nameof(ISearchItem.IsShown))
				{
					Filter(SearchText);
				}
			};
		}

		ActivateFirstItemCommand = ReactiveCommand.Create(() =>
		{
			// Content items are skipped, and the signal fires only when an actionable item ran.
			if (Items.SelectMany(g => g.View).OfType<ActionableItem>().FirstOrDefault() is { } first)
			{
				first.Command.Execute(null);
				_searchSignal.OnNext(Unit.Default);
			}
		});
		ShowSearchPage = ReactiveCommand.Create(() => _searchSignal.OnNext(Unit.Default));
	}

	public string SearchText
	{
		get => _searchText;
		set => this.RaiseAndSetIfChanged(ref _searchText, value);
	}

	public ReadOnlyObservableCollection<SearchItemGroup> Items { get; }

	public ICommand ActivateFirstItemCommand { get; }

	/// <summary>
	/// Closes the results after an item ran.
	/// </summary>
	public ICommand ShowSearchPage { get; }

	/// <summary>
	/// Fires when the search box should give up the focus.
	/// </summary>
	public IObservable<Unit> SearchSignal => _searchSignal;

	private void Filter(string text)
	{
		var terms = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Empty text gives no terms, so every shown item matches. Example: "dark mode" matches the
		// title "Dark mode", because both terms appear in it when case is ignored.
		var matches = _items.Where(item => item.IsShown && terms.All(term => item.Keywords.Prepend(item.Title).Any(k => k.Contains(term, StringComparison.OrdinalIgnoreCase))));
		_groups.ReplaceWith(matches.GroupBy(item => item.Category).Select(group => new SearchItemGroup(group.Key, group.ToList())));
	}
}
