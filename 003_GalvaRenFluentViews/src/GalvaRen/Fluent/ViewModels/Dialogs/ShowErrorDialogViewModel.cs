using System.Reactive;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// Tells the user that an operation failed; OK closes it.
/// </summary>
public class ShowErrorDialogViewModel : DialogViewModelBase<Unit>
{
	public ShowErrorDialogViewModel(string message, string title, string caption)
	{
		Message = message;
		Title = title;
		Caption = caption;
		NextCommand = ReactiveCommand.Create(() => Close());
	}

	public string Message { get; }
}
