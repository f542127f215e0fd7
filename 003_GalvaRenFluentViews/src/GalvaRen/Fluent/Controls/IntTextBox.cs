using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A text box for a whole number between Minimum and Maximum: it takes digits only.
/// </summary>
public class IntTextBox : TextBox
{
	public static readonly StyledProperty<decimal> MinimumProperty = AvaloniaProperty.Register<IntTextBox, decimal>(nameof(Minimum));
	public static readonly StyledProperty<decimal> MaximumProperty = AvaloniaProperty.Register<IntTextBox, decimal>(nameof(Maximum), decimal.MaxValue);

	protected override Type StyleKeyOverride => typeof(TextBox);

	public decimal Minimum { get => GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

	public decimal Maximum { get => GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

	protected override void OnTextInput(TextInputEventArgs e)
	{
		if (e.Text is { } text && !text.All(char.IsAsciiDigit))
		{
			e.Handled = true;
			return;
		}

		base.OnTextInput(e);
	}

	/// <summary>
	/// Pastes the clipboard's text when it is a number within the limits.
	/// </summary>
	public async Task ModifiedPasteAsync()
	{
		var text = TopLevel.GetTopLevel(this)?.Clipboard is { } clipboard ? await clipboard.GetTextAsync() : null;
		if (int.TryParse(text?.Trim(), out var value) && value >= Minimum && value <= Maximum)
		{
			Text = value.ToString();
		}
	}
}
