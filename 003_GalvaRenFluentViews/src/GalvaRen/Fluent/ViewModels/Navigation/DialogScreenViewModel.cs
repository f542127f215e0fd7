using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Navigation;

/// <summary>
/// A navigation stack shown as a dialog over the main screen; open while it holds a page.
/// </summary>
public class DialogScreenViewModel : NavigationStack
{
	private bool _isDialogOpen;
	private bool _showAlert;

	public DialogScreenViewModel(NavigationTarget target) : base(target)
	{
		// The dialog host closes the dialog (cancel on overlay press or Escape) by clearing IsDialogOpen.
		this.WhenAnyValue(x => x.IsDialogOpen).Subscribe(open =>
		{
			if (!open && CurrentPage is not null)
			{
				Clear();
			}
		});
	}

	public bool IsDialogOpen
	{
		get => _isDialogOpen;
		set => this.RaiseAndSetIfChanged(ref _isDialogOpen, value);
	}

	public bool ShowAlert
	{
		get => _showAlert;
		set => this.RaiseAndSetIfChanged(ref _showAlert, value);
	}

	protected override void Show(RoutableViewModel? page, bool isInHistory)
	{
		base.Show(page, isInHistory);
		IsDialogOpen = page is not null;
	}
}
