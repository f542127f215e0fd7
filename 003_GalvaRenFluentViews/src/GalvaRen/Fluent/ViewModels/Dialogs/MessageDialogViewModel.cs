using System.Reactive;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// Tells the user how something turned out; OK closes it.
/// </summary>
public class MessageDialogViewModel : DialogViewModelBase<Unit>
{
	public MessageDialogViewModel(string title, string message)
	{
		Title = title;
		Message = message;
		NextCommand = ReactiveCommand.Create(() => Close());
	}

	public string Message { get; }
}
