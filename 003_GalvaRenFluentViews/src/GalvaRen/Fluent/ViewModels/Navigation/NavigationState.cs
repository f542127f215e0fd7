/*
 * Holds the shared set of four stacks, each created with its own target, and maps a target to its
 * stack. MainViewModel replaces Instance with a fresh set at start.
 */
namespace GalvaRen.Fluent.ViewModels.Navigation;

/// <summary>
/// The four navigation stacks of the main window.
/// </summary>
public class NavigationState
{
	public static NavigationState Instance { get; set; } = new();

	public NavigationStack HomeScreen { get; } = new(NavigationTarget.HomeScreen);

	public DialogScreenViewModel DialogScreen { get; } = new(NavigationTarget.DialogScreen);

	public DialogScreenViewModel FullScreen { get; } = new(NavigationTarget.FullScreen);

	public DialogScreenViewModel CompactDialogScreen { get; } = new(NavigationTarget.CompactDialogScreen);

	/// <summary>
	/// Any value other than the first three, including CompactDialogScreen, maps to the compact
	/// dialog stack.
	/// </summary>
	public NavigationStack Navigate(NavigationTarget target) => target switch
	{
		NavigationTarget.HomeScreen => HomeScreen,
		NavigationTarget.DialogScreen => DialogScreen,
		NavigationTarget.FullScreen => FullScreen,
		_ => CompactDialogScreen
	};
}
