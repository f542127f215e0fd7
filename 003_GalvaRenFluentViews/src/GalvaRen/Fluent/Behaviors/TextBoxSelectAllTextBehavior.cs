using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Selects the text box's whole text once it is shown, so that typing replaces it.
/// </summary>
public class TextBoxSelectAllTextBehavior : Behavior<TextBox>
{
	protected override void OnAttachedToVisualTree()
	{
		base.OnAttachedToVisualTree();
		Dispatcher.UIThread.Post(() => AssociatedObject?.SelectAll(), DispatcherPriority.Loaded);
	}
}
