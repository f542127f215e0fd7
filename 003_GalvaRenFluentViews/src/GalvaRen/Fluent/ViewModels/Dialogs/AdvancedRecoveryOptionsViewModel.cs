using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// What recovering reads besides the words: how far past the last used address coins are looked for.
/// </summary>
public class AdvancedRecoveryOptionsViewModel : DialogViewModelBase<int>
{
	private int _minGapLimit;

	public AdvancedRecoveryOptionsViewModel(int minGapLimit)
	{
		Title = "Advanced Recovery Options";
		EnableCancel = true;
		_minGapLimit = minGapLimit;
		this.WhenAnyValue(x => x.MinGapLimit).Subscribe(_ => SetError(nameof(MinGapLimit), Validate()));
		NextCommand = ReactiveCommand.Create(() =>
		{
			if (Validate() is null)
			{
				Close(DialogResultKind.Normal, MinGapLimit);
			}
		});
	}

	public int MinGapLimit
	{
		get => _minGapLimit;
		set => this.RaiseAndSetIfChanged(ref _minGapLimit, value);
	}

	private string? Validate() =>
		MinGapLimit < WalletFile.DefaultMinGapLimit ? $"It can't be less than {WalletFile.DefaultMinGapLimit}." : null;
}
