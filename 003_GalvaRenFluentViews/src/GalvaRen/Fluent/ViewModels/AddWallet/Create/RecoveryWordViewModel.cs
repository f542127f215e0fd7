using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

/// <summary>
/// One word of a backup, shown with its position; on the confirmation page also a word to pick.
/// </summary>
public class RecoveryWordViewModel(int index, string word) : ViewModelBase
{
	private bool _isSelected;
	private bool _isEnabled = true;
	private bool _hasError;

	public int Index { get; } = index;

	public string Word { get; } = word;

	public bool IsSelected
	{
		get => _isSelected;
		set => this.RaiseAndSetIfChanged(ref _isSelected, value);
	}

	public bool IsEnabled
	{
		get => _isEnabled;
		set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
	}

	public bool HasError
	{
		get => _hasError;
		set => this.RaiseAndSetIfChanged(ref _hasError, value);
	}
}
