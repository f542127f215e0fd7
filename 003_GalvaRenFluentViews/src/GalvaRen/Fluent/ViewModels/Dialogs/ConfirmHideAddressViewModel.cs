using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// Asks whether to hide an address for good; Yes returns true, No returns nothing.
/// </summary>
public class ConfirmHideAddressViewModel : DialogViewModelBase<bool>
{
	public ConfirmHideAddressViewModel(IEnumerable<string> labels)
	{
		Title = "Hide Address";
		Labels = labels.ToList();
		NextCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Normal, true));
	}

	public IReadOnlyList<string> Labels { get; }
}
