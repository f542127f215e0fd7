using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A password box; its revealPasswordButton class shows the reveal button of the text box theme.
/// </summary>
public class CopyablePasswordTextBox : TextBox
{
	protected override Type StyleKeyOverride => typeof(TextBox);
}
