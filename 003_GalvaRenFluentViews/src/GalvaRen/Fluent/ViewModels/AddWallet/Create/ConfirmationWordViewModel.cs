using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

/// <summary>
/// A position the user is asked to fill on the confirmation page, with the word picked for it.
/// </summary>
public class ConfirmationWordViewModel(int index, string expected) : ViewModelBase
{
	private string _text = "";
	private bool _hasError;

	public int Index { get; } = index;

	public string Expected { get; } = expected;

	public string Text
	{
		get => _text;
		set => this.RaiseAndSetIfChanged(ref _text, value);
	}

	public bool HasError
	{
		get => _hasError;
		set => this.RaiseAndSetIfChanged(ref _hasError, value);
	}

	public bool IsConfirmed => Text == Expected && !HasError;
}
