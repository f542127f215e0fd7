/*
 * Keeps the page shown plus a stack of earlier pages, and calls each page's OnNavigatedTo and
 * OnNavigatedFrom as pages come and go. The isInHistory flag tells a page whether it stays
 * reachable; DialogViewModelBase resolves a dialog as cancelled when it leaves with false.
 */
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Navigation;

/// <summary>
/// A stack of pages of which the top one is shown as CurrentPage.
/// </summary>
public class NavigationStack(NavigationTarget target) : ViewModelBase
{
	private readonly Stack<RoutableViewModel> _backStack = new();
	private RoutableViewModel? _currentPage;

	public RoutableViewModel? CurrentPage
	{
		get => _currentPage;
		private set => this.RaiseAndSetIfChanged(ref _currentPage, value);
	}

	public bool CanNavigateBack => _backStack.Count > 0;

	public void To(RoutableViewModel page, NavigationMode mode = NavigationMode.Normal)
	{
		// The target is set first, so the page's own Navigate(), Back and Cancel act on this
		// stack.
		page.CurrentTarget = target;
		if (mode == NavigationMode.Clear)
		{
			ClearStack();
		}
		else if (CurrentPage is { } current)
		{
			// Normal passes true and pushes the old page; Skip passes false and drops it, so Back
			// passes over it.
			current.OnNavigatedFrom(mode == NavigationMode.Normal);
			if (mode == NavigationMode.Normal)
			{
				_backStack.Push(current);
			}
		}

		Show(page, false);
	}

	public void Back()
	{
		// Back on the bottom page empties the stack, and on a DialogScreenViewModel that closes
		// the dialog.
		if (_backStack.Count == 0)
		{
			Clear();
			return;
		}

		CurrentPage?.OnNavigatedFrom(false);
		Show(_backStack.Pop(), true);
	}

	public void Clear()
	{
		ClearStack();
		Show(null, false);
	}

	protected virtual void Show(RoutableViewModel? page, bool isInHistory)
	{
		CurrentPage = page;
		page?.OnNavigatedTo(isInHistory);
	}

	private void ClearStack()
	{
		CurrentPage?.OnNavigatedFrom(false);
		while (_backStack.Count > 0)
		{
			_backStack.Pop().OnNavigatedFrom(false);
		}
	}
}

public enum NavigationMode
{
	Normal,
	Clear,
	Skip
}
