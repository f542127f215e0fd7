/*
 * Keeps the tags as the strings of the bound Items list. It rebuilds one TagControl per string in
 * the template panel, ahead of the AutoCompleteBox, whenever the list, the delete option or the
 * limit changes. Every route that adds a tag goes through TryAdd, which trims the text and runs
 * Check. It then either appends to Items, creating an ObservableCollection when Items is null, or
 * records an input error. The input error and any binding error on Items share one data-validation
 * slot, and the input error wins. The _settingText flag stops the control's own edits from being
 * handled as typing, and _pickPending stops one pick from being added twice.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Words or labels typed one after another and shown as tags; the tags are the bound Items list.
/// A tag is added on Enter, on the separator, on picking a suggestion or when ForceAdd turns true;
/// Backspace in the empty text removes the last one. A refused text stays, with a message.
/// </summary>
public class TagsBox : TemplatedControl
{
	/// <summary>
	/// enableDataValidation lets binding errors on Items reach UpdateDataValidation.
	/// </summary>
	public static readonly StyledProperty<IList<string>?> ItemsProperty = AvaloniaProperty.Register<TagsBox, IList<string>?>(nameof(Items), enableDataValidation: true);
	public static readonly StyledProperty<IEnumerable<string>?> SuggestionsProperty = AvaloniaProperty.Register<TagsBox, IEnumerable<string>?>(nameof(Suggestions));
	public static readonly StyledProperty<IEnumerable<string>?> TopItemsProperty = AvaloniaProperty.Register<TagsBox, IEnumerable<string>?>(nameof(TopItems));
	public static readonly StyledProperty<int> ItemCountLimitProperty = AvaloniaProperty.Register<TagsBox, int>(nameof(ItemCountLimit));
	public static readonly StyledProperty<bool> SuggestionsAreCaseSensitiveProperty = AvaloniaProperty.Register<TagsBox, bool>(nameof(SuggestionsAreCaseSensitive));
	public static readonly StyledProperty<bool> RestrictInputToSuggestionsProperty = AvaloniaProperty.Register<TagsBox, bool>(nameof(RestrictInputToSuggestions));
	public static readonly StyledProperty<bool> AllowDuplicationProperty = AvaloniaProperty.Register<TagsBox, bool>(nameof(AllowDuplication));
	public static readonly StyledProperty<bool> EnableCounterProperty = AvaloniaProperty.Register<TagsBox, bool>(nameof(EnableCounter));
	public static readonly StyledProperty<bool> EnableDeleteProperty = AvaloniaProperty.Register<TagsBox, bool>(nameof(EnableDelete), true);
	public static readonly StyledProperty<string?> WatermarkProperty = AvaloniaProperty.Register<TagsBox, string?>(nameof(Watermark));
	public static readonly StyledProperty<int> MaxTextLengthProperty = AvaloniaProperty.Register<TagsBox, int>(nameof(MaxTextLength));
	public static readonly StyledProperty<string> TagSeparatorProperty = AvaloniaProperty.Register<TagsBox, string>(nameof(TagSeparator), " ");
	public static readonly StyledProperty<bool> ForceAddProperty = AvaloniaProperty.Register<TagsBox, bool>(nameof(ForceAdd));
	public static readonly DirectProperty<TagsBox, bool> IsCurrentTextValidProperty =
		AvaloniaProperty.RegisterDirect<TagsBox, bool>(nameof(IsCurrentTextValid), o => o.IsCurrentTextValid, (o, v) => o.IsCurrentTextValid = v);

	private bool _isCurrentTextValid;
	private AutoCompleteBox? _box;
	private Panel? _panel;
	private TextBlock? _counter;
	private INotifyCollectionChanged? _observed;
	private Exception? _itemsError;
	private string? _inputError;
	private bool _settingText;
	private bool _pickPending;

	static TagsBox()
	{
		// The control can take focus and hands it to the inner box, but it is no tab stop, so Tab
		// lands on the box directly.
		FocusableProperty.OverrideDefaultValue<TagsBox>(true);
		KeyboardNavigation.IsTabStopProperty.OverrideDefaultValue<TagsBox>(false);
	}

	public IList<string>? Items { get => GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }

	public IEnumerable<string>? Suggestions { get => GetValue(SuggestionsProperty); set => SetValue(SuggestionsProperty, value); }

	/// <summary>
	/// Suggestions offered before the others.
	/// </summary>
	public IEnumerable<string>? TopItems { get => GetValue(TopItemsProperty); set => SetValue(TopItemsProperty, value); }

	/// <summary>
	/// The most tags it takes; 0 for no limit.
	/// </summary>
	public int ItemCountLimit { get => GetValue(ItemCountLimitProperty); set => SetValue(ItemCountLimitProperty, value); }

	public bool SuggestionsAreCaseSensitive { get => GetValue(SuggestionsAreCaseSensitiveProperty); set => SetValue(SuggestionsAreCaseSensitiveProperty, value); }

	public bool RestrictInputToSuggestions { get => GetValue(RestrictInputToSuggestionsProperty); set => SetValue(RestrictInputToSuggestionsProperty, value); }

	public bool AllowDuplication { get => GetValue(AllowDuplicationProperty); set => SetValue(AllowDuplicationProperty, value); }

	public bool EnableCounter { get => GetValue(EnableCounterProperty); set => SetValue(EnableCounterProperty, value); }

	/// <summary>
	/// Whether each tag has a button that removes it.
	/// </summary>
	public bool EnableDelete { get => GetValue(EnableDeleteProperty); set => SetValue(EnableDeleteProperty, value); }

	public string? Watermark { get => GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }

	/// <summary>
	/// The longest text of a tag; 0 for no limit.
	/// </summary>
	public int MaxTextLength { get => GetValue(MaxTextLengthProperty); set => SetValue(MaxTextLengthProperty, value); }

	public string TagSeparator { get => GetValue(TagSeparatorProperty); set => SetValue(TagSeparatorProperty, value); }

	/// <summary>
	/// Turning it true adds the text being typed as a tag.
	/// </summary>
	public bool ForceAdd { get => GetValue(ForceAddProperty); set => SetValue(ForceAddProperty, value); }

	/// <summary>
	/// Whether the text being typed would be taken as a tag.
	/// </summary>
	public bool IsCurrentTextValid { get => _isCurrentTextValid; set => SetAndRaise(IsCurrentTextValidProperty, ref _isCurrentTextValid, value); }

	/// <summary>
	/// Empty until a template with an AutoCompleteBox is applied.
	/// </summary>
	private string Text => _box?.Text ?? "";

	private StringComparison Comparison => SuggestionsAreCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

	/// <summary>
	/// Top items come first, so they are tried first when Check looks for a match.
	/// </summary>
	private IEnumerable<string> AllSuggestions => (TopItems ?? []).Concat(Suggestions ?? []);

	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);
		if (_box is not null)
		{
			// Handlers come off the previous box so that a reapplied template does not leave them
			// attached twice.
			_box.RemoveHandler(KeyDownEvent, OnBoxKeyDown);
			_box.TextChanged -= OnBoxTextChanged;
			_box.DropDownClosed -= OnDropDownClosed;
		}

		_panel = e.NameScope.Find<Panel>("PART_TagsPanel");
		_counter = e.NameScope.Find<TextBlock>("PART_Counter");
		_box = e.NameScope.Find<AutoCompleteBox>("PART_AutoCompleteBox");
		if (_box is not null)
		{
			// Tunnel routing runs OnBoxKeyDown before the AutoCompleteBox handles Enter or
			// Backspace itself.
			_box.AddHandler(KeyDownEvent, OnBoxKeyDown, RoutingStrategies.Tunnel);
			_box.TextChanged += OnBoxTextChanged;
			_box.DropDownClosed += OnDropDownClosed;
			if (IsFocused)
			{
				_box.Focus();
			}
		}

		UpdateSuggestions();
		UpdateTags();
	}

	protected override void OnGotFocus(GotFocusEventArgs e)
	{
		base.OnGotFocus(e);
		// Only focus landing on the control itself is passed on; focus that has reached the inner
		// box arrives here with the box as source.
		if (e.Source == this)
		{
			_box?.Focus();
		}
	}

	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		Observe(Items);
		UpdateTags();
	}

	protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnDetachedFromVisualTree(e);
		Observe(null);
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == ItemsProperty)
		{
			// The list is watched only while the control is in a visual tree; attaching and
			// detaching switch the watching on and off.
			Observe(VisualRoot is null ? null : Items);
			UpdateTags();
		}
		else if (change.Property == SuggestionsProperty || change.Property == TopItemsProperty || change.Property == SuggestionsAreCaseSensitiveProperty)
		{
			UpdateSuggestions();
		}
		else if (change.Property == EnableDeleteProperty || change.Property == ItemCountLimitProperty)
		{
			UpdateTags();
		}
		else if (change.Property == ForceAddProperty && ForceAdd && Text.Trim().Length > 0 && TryAdd(Text))
		{
			// Reached only when ForceAdd has just turned true and TryAdd took the non-blank text.
			// ForceAdd must go back to false before it can add again, and refused text stays in
			// the box.
			SetText("");
		}
	}

	protected override void UpdateDataValidation(AvaloniaProperty property, BindingValueType state, Exception? error)
	{
		base.UpdateDataValidation(property, state, error);
		if (property == ItemsProperty)
		{
			// Kept so ShowErrors can bring the binding error back once the input error is cleared.
			_itemsError = error;
			ShowErrors();
		}
	}

	/// <summary>
	/// Adds the text as a tag when it is allowed; otherwise shows why not and returns false.
	/// </summary>
	private bool TryAdd(string text)
	{
		_inputError = Check(text.Trim(), out var item);
		ShowErrors();
		if (_inputError is not null)
		{
			return false;
		}

		// SetCurrentValue puts a new list in place without removing a binding on Items.
		if (Items is null)
		{
			SetCurrentValue(ItemsProperty, new ObservableCollection<string>());
		}

		Items!.Add(item);
		// Called directly because the list may not raise change notifications.
		UpdateTags();

		return true;
	}

	private string? Check(string text, out string item)
	{
		item = text;
		if (text.Length == 0)
		{
			return "Type something first.";
		}

		if (RestrictInputToSuggestions)
		{
			// The tag takes the suggestion's own spelling: with case-insensitive matching, "apple"
			// against "Apple" adds "Apple".
			if (AllSuggestions.FirstOrDefault(s => string.Equals(s, text, Comparison)) is not { } match)
			{
				return $"\"{text}\" is not in the list.";
			}

			item = match;
		}

		var items = Items ?? [];
		// Checks run in order and the first failure gives the message. With a limit of 3 and 3
		// tags, any text is refused for the count before length or duplicates are looked at. The
		// length and duplicate checks use the matched spelling.
		return ItemCountLimit > 0 && items.Count >= ItemCountLimit ? $"No more than {ItemCountLimit} can be entered."
			: MaxTextLength > 0 && item.Length > MaxTextLength ? $"At most {MaxTextLength} characters."
			: !AllowDuplication && items.Contains(item, SuggestionsAreCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase) ? $"\"{item}\" is there already."
			: null;
	}

	private void OnBoxKeyDown(object? sender, KeyEventArgs e)
	{
		if (_box is null)
		{
			return;
		}

		if (e.Key == Key.Enter)
		{
			// Enter on a highlighted suggestion first puts it in the box, so that spelling is the
			// one added.
			if (_box.IsDropDownOpen && _box.SelectedItem is string selected)
			{
				SetText(selected);
			}

			// Blank text is not handled here, so Enter then goes on to the box.
			if (Text.Trim().Length > 0)
			{
				e.Handled = true;
				// Set while the drop-down closes so that OnDropDownClosed does not post a second
				// add for the same pick.
				_pickPending = true;
				_box.IsDropDownOpen = false;
				_pickPending = false;
				if (TryAdd(Text))
				{
					SetText("");
				}
			}
		}
		else if (e.Key == Key.Back && Text.Length == 0 && Items is { Count: > 0 } items)
		{
			// Backspace in an empty box removes the last tag; with text present it edits the text
			// as usual.
			e.Handled = true;
			items.RemoveAt(items.Count - 1);
			UpdateTags();
		}
	}

	private void OnBoxTextChanged(object? sender, TextChangedEventArgs e)
	{
		// Changes made through SetText are skipped, so they neither clear an input error TryAdd
		// just set nor run the separator split again.
		if (_settingText)
		{
			return;
		}

		_inputError = null;
		ShowErrors();
		// The text box is still handling the input that changed the text; take the tags after it.
		Dispatcher.UIThread.Post(TakeSeparatedTags);
	}

	private void TakeSeparatedTags()
	{
		var separator = TagSeparator;
		if (separator.Length > 0 && Text.Contains(separator))
		{
			// Every part but the last is a finished tag; the last is still being typed. With
			// separator " " and text "red green bl", red and green are added and "bl" remains.
			var parts = Text.Split(separator);
			var taken = 0;
			// Stops at the first refused part, which stays in the box with the rest and its error
			// shown. Blank parts from doubled separators count as taken.
			while (taken < parts.Length - 1 && (parts[taken].Trim().Length == 0 || TryAdd(parts[taken])))
			{
				taken++;
			}

			if (taken > 0)
			{
				SetText(string.Join(separator, parts[taken..]));
			}
		}

		UpdateIsCurrentTextValid();
	}

	private void OnDropDownClosed(object? sender, EventArgs e)
	{
		// Only a close that leaves the chosen suggestion as the text counts as a pick; a drop-down
		// dismissed with other text adds nothing.
		if (!_pickPending && _box?.SelectedItem is string selected && string.Equals(selected, Text, Comparison))
		{
			// A pick from the list: the box is not done with it until this returns.
			_pickPending = true;
			Dispatcher.UIThread.Post(() =>
			{
				_pickPending = false;
				if (TryAdd(selected))
				{
					SetText("");
				}
			});
		}
	}

	private void SetText(string text)
	{
		if (_box is null)
		{
			return;
		}

		_settingText = true;
		_box.Text = text;
		// The caret goes to the end so typing continues after the new text.
		_box.CaretIndex = text.Length;
		_settingText = false;
		UpdateIsCurrentTextValid();
	}

	/// <summary>
	/// Blank text is never valid; other text is valid when Check finds no reason to refuse it.
	/// </summary>
	private void UpdateIsCurrentTextValid() => IsCurrentTextValid = Text.Trim().Length > 0 && Check(Text.Trim(), out _) is null;

	private void Observe(IList<string>? items)
	{
		if (_observed is not null)
		{
			_observed.CollectionChanged -= OnItemsChanged;
		}

		// Lists without change notifications are not watched; their tags then follow only edits
		// made through this control.
		_observed = items as INotifyCollectionChanged;
		if (_observed is not null)
		{
			_observed.CollectionChanged += OnItemsChanged;
		}
	}

	private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) => UpdateTags();

	private void UpdateSuggestions()
	{
		if (_box is not null)
		{
			_box.FilterMode = SuggestionsAreCaseSensitive ? AutoCompleteFilterMode.StartsWithCaseSensitive : AutoCompleteFilterMode.StartsWith;
			// Duplicates across top and other suggestions are listed once.
			_box.ItemsSource = AllSuggestions.Distinct().ToList();
		}
	}

	private void UpdateTags()
	{
		if (_panel is null || _box is null)
		{
			return;
		}

		// Every child but the box is removed and the tags are inserted at the front, so the box
		// stays after the last tag.
		_panel.Children.RemoveAll(_panel.Children.Where(c => c != _box).ToList());
		var items = Items ?? [];
		for (var i = 0; i < items.Count; i++)
		{
			_panel.Children.Insert(i, CreateTag(items, i));
		}

		if (_counter is not null)
		{
			// Shows "2/5" with a limit of 5, or just "2" with no limit.
			_counter.Text = ItemCountLimit > 0 ? $"{items.Count}/{ItemCountLimit}" : items.Count.ToString();
		}

		UpdateIsCurrentTextValid();
	}

	private TagControl CreateTag(IList<string> items, int index)
	{
		if (!EnableDelete)
		{
			return new TagControl { Content = items[index] };
		}

		var delete = new Button { Content = "✕", Classes = { "plain" }, Padding = new Thickness(4, 0, 0, 0) };
		delete.Click += (_, _) =>
		{
			// The index is the tag's position at the last rebuild; each removal rebuilds all tags,
			// so the remaining buttons get fresh indexes.
			items.RemoveAt(index);
			UpdateTags();
		};
		return new TagControl { Content = new StackPanel { Orientation = Avalonia.Layout.Orientation.Horizontal, Children = { new TextBlock { Text = items[index] }, delete } } };
	}

	/// <summary>
	/// The input error wins over the binding error; with neither set, the error is cleared.
	/// </summary>
	private void ShowErrors() =>
		DataValidationErrors.SetError(this, _inputError is not null ? new DataValidationException(_inputError) : _itemsError);
}
