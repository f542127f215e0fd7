/*
 * Lets the user edit a copy of a profile's settings. Next closes with a new custom profile built
 * from the edited values; the given profile is never changed.
 */
using GalvaRen.Fluent.ViewModels.CoinJoinProfiles;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

public class ManualCoinJoinProfileDialogViewModel : DialogViewModelBase<ManualCoinJoinProfileViewModel>
{
	public ManualCoinJoinProfileDialogViewModel(CoinJoinProfileViewModelBase current)
	{
		Title = "Coinjoin Settings";
		EnableBack = true;
		EnableCancel = true;
		// A preset or an earlier custom profile can serve as the starting values.
		AdvancedOptions = new AdvancedCoinjoinOptionsViewModel(current.AnonScoreTarget, current.RedCoinIsolation, current.FeeRateMedianTimeFrameHours);
		NextCommand = ReactiveCommand.Create(() => Close(
			DialogResultKind.Normal,
			new ManualCoinJoinProfileViewModel(AdvancedOptions.AnonScoreTarget, AdvancedOptions.RedCoinIsolation, AdvancedOptions.SelectedTimeFrame.Hours)));
	}

	public AdvancedCoinjoinOptionsViewModel AdvancedOptions { get; }
}
