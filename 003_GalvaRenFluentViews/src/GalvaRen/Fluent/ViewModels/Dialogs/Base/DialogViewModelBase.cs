using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs.Base;

public enum DialogResultKind
{
	Normal,
	Cancel,
	Back
}

public record DialogResult<TResult>(TResult? Result, DialogResultKind Kind);

/// <summary>
/// A page that hands a result back to the page that opened it.
/// </summary>
public abstract class DialogViewModelBase<TResult> : RoutableViewModel
{
	private readonly TaskCompletionSource<DialogResult<TResult>> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);

	protected DialogViewModelBase()
	{
		BackCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Back));
		CancelCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Cancel));
	}

	public Task<DialogResult<TResult>> GetDialogResultAsync() => _result.Task;

	protected void Close(DialogResultKind kind = DialogResultKind.Normal, TResult? result = default)
	{
		if (_result.TrySetResult(new DialogResult<TResult>(result, kind)) && Navigate().CurrentPage == this)
		{
			Navigate().Back();
		}
	}

	public override void OnNavigatedFrom(bool isInHistory)
	{
		base.OnNavigatedFrom(isInHistory);
		if (!isInHistory)
		{
			// Closed by the host (overlay press, Escape) or by a cleared stack: nothing was chosen.
			_result.TrySetResult(new DialogResult<TResult>(default, DialogResultKind.Cancel));
		}
	}
}
