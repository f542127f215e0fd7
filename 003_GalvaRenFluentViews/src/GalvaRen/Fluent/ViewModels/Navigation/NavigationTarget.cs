/*
 * Names the four stacks that NavigationState maps each value to.
 */
namespace GalvaRen.Fluent.ViewModels.Navigation;

public enum NavigationTarget
{
	HomeScreen,
	DialogScreen,
	FullScreen,
	CompactDialogScreen
}
