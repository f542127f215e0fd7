using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Navigation;

namespace GalvaRen.Fluent.Extensions;

public static class RoutableViewModelExtensions
{
	/// <summary>
	/// Shows an error over everything else and returns once the user has closed it.
	/// </summary>
	public static Task ShowErrorAsync(this RoutableViewModel page, string title, string message, string caption = "", NavigationTarget target = NavigationTarget.CompactDialogScreen) =>
		page.NavigateDialogAsync(new ShowErrorDialogViewModel(message, title, caption), target);
}
