using Avalonia.Controls;
using Avalonia.Input;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// The text box of a conversation's input row: Enter is left to the row (it sends), Shift+Enter makes a new line.
/// </summary>
public class ChatTextBox : TextBox
{
	protected override Type StyleKeyOverride => typeof(TextBox);

	protected override void OnKeyDown(KeyEventArgs e)
	{
		if (e is { Key: Key.Enter, KeyModifiers: KeyModifiers.None })
		{
			return;
		}

		base.OnKeyDown(e);
	}
}
