using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.VisualTree;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// The text box of a conversation's input row: Enter is left to the row (it sends), Shift+Enter makes a new line.
/// </summary>
public class ChatTextBox : TextBox
{
	protected override Type StyleKeyOverride => typeof(TextBox);

	protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
	{
		base.OnApplyTemplate(e);

		// The views hide "TextBox /template/ DataValidationErrors" to keep errors out of the input row; in this
		// theme that part holds the whole box, so it stays shown (the row's errors go to the conversation instead).
		if (this.GetVisualChildren().OfType<DataValidationErrors>().FirstOrDefault() is { } errors)
		{
			errors.IsVisible = true;
		}
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (e is { Key: Key.Enter, KeyModifiers: KeyModifiers.None })
		{
			return;
		}

		base.OnKeyDown(e);
	}
}
