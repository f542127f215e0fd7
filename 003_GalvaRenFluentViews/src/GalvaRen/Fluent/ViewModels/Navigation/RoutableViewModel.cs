using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Navigation;

/// <summary>
/// The base of every page: what the page frame (ContentArea) and the dialog host bind.
/// </summary>
public abstract class RoutableViewModel : ViewModelBase
{
	private string _title = "";
	private string? _caption;
	private bool _isActive;
	private bool _isBusy;
	private bool _enableBack;
	private bool _enableCancel;
	private bool _enableSkip;
	private bool _enableCancelOnPressed = true;
	private bool _enableCancelOnEscape = true;

	protected RoutableViewModel()
	{
		BackCommand = ReactiveCommand.Create(() => Navigate().Back());
		CancelCommand = ReactiveCommand.Create(() => Navigate().Clear());
	}

	public NavigationTarget CurrentTarget { get; internal set; }

	public string Title
	{
		get => _title;
		protected set => this.RaiseAndSetIfChanged(ref _title, value);
	}

	public string? Caption
	{
		get => _caption;
		protected set => this.RaiseAndSetIfChanged(ref _caption, value);
	}

	public bool IsActive
	{
		get => _isActive;
		private set => this.RaiseAndSetIfChanged(ref _isActive, value);
	}

	public bool IsBusy
	{
		get => _isBusy;
		set => this.RaiseAndSetIfChanged(ref _isBusy, value);
	}

	public bool EnableBack
	{
		get => _enableBack;
		set => this.RaiseAndSetIfChanged(ref _enableBack, value);
	}

	public bool EnableCancel
	{
		get => _enableCancel;
		set => this.RaiseAndSetIfChanged(ref _enableCancel, value);
	}

	public bool EnableSkip
	{
		get => _enableSkip;
		set => this.RaiseAndSetIfChanged(ref _enableSkip, value);
	}

	public bool EnableCancelOnPressed
	{
		get => _enableCancelOnPressed;
		set => this.RaiseAndSetIfChanged(ref _enableCancelOnPressed, value);
	}

	public bool EnableCancelOnEscape
	{
		get => _enableCancelOnEscape;
		set => this.RaiseAndSetIfChanged(ref _enableCancelOnEscape, value);
	}

	public ICommand? NextCommand { get; protected set; }

	public ICommand? SkipCommand { get; protected set; }

	public ICommand BackCommand { get; protected set; }

	public ICommand CancelCommand { get; protected set; }

	public NavigationStack Navigate() => NavigationState.Instance.Navigate(CurrentTarget);

	public NavigationStack Navigate(NavigationTarget target) => NavigationState.Instance.Navigate(target);

	/// <summary>
	/// Shows a page on the given stack, which the page then uses for its own Back and Cancel.
	/// </summary>
	public static void NavigateTo(RoutableViewModel page, NavigationTarget target, NavigationMode mode = NavigationMode.Normal) =>
		NavigationState.Instance.Navigate(target).To(page, mode);

	/// <summary>
	/// Opens a dialog and returns its result to this page once the dialog closes; the page is inactive meanwhile
	/// (its default button doesn't take the dialog's Enter).
	/// </summary>
	public async Task<DialogResult<TResult>> NavigateDialogAsync<TResult>(DialogViewModelBase<TResult> dialog, NavigationTarget target = NavigationTarget.DialogScreen, NavigationMode mode = NavigationMode.Normal)
	{
		var wasActive = IsActive && target != CurrentTarget;
		IsActive &= !wasActive;
		NavigateTo(dialog, target, mode);
		var result = await dialog.GetDialogResultAsync();
		IsActive |= wasActive && Navigate().CurrentPage == this;
		return result;
	}

	public virtual void OnNavigatedTo(bool isInHistory)
	{
		IsActive = true;
	}

	public virtual void OnNavigatedFrom(bool isInHistory)
	{
		IsActive = false;
	}
}
