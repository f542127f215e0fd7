/*
 * Exposes Yes and No commands and icon content for a template, and marks one of its template
 * buttons with the "action" class according to HighlightButton. The buttons are looked up by name
 * when the template is applied. The class is reapplied both then and whenever HighlightButton
 * changes, so it is correct whichever of the two happens first.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace GalvaRen.Fluent.Controls;

public enum HighlightedButton
{
	/// <summary>
	/// Neither button gets the "action" class; this is the default value.
	/// </summary>
	None,
	YesButton,
	NoButton
}

/// <summary>
/// A question with an icon above it and Yes and No buttons below it.
/// </summary>
public class QuestionControl : ContentControl
{
	public static readonly StyledProperty<ICommand?> YesCommandProperty = AvaloniaProperty.Register<QuestionControl, ICommand?>(nameof(YesCommand));
	public static readonly StyledProperty<ICommand?> NoCommandProperty = AvaloniaProperty.Register<QuestionControl, ICommand?>(nameof(NoCommand));
	public static readonly StyledProperty<object?> IconContentProperty = AvaloniaProperty.Register<QuestionControl, object?>(nameof(IconContent));
	public static readonly StyledProperty<HighlightedButton> HighlightButtonProperty = AvaloniaProperty.Register<QuestionControl, HighlightedButton>(nameof(HighlightButton));

	private Button? _yesButton;
	private Button? _noButton;

	public ICommand? YesCommand { get => GetValue(YesCommandProperty); set => SetValue(YesCommandProperty, value); }

	public ICommand? NoCommand { get => GetValue(NoCommandProperty); set => SetValue(NoCommandProperty, value); }

	public object? IconContent { get => GetValue(IconContentProperty); set => SetValue(IconContentProperty, value); }

	public HighlightedButton HighlightButton { get => GetValue(HighlightButtonProperty); set => SetValue(HighlightButtonProperty, value); }

	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);
		// Either part may be missing from the template; UpdateHighlight then skips the null
		// button.
		_yesButton = e.NameScope.Find<Button>("PART_YesButton");
		_noButton = e.NameScope.Find<Button>("PART_NoButton");
		UpdateHighlight();
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == HighlightButtonProperty)
		{
			UpdateHighlight();
		}
	}

	private void UpdateHighlight()
	{
		// Set adds the class when the condition holds and removes it otherwise, so switching from
		// Yes to No takes it off the Yes button.
		_yesButton?.Classes.Set("action", HighlightButton == HighlightedButton.YesButton);
		_noButton?.Classes.Set("action", HighlightButton == HighlightedButton.NoButton);
	}
}
