using System.Reactive;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// The coordinator's version as it states it, and the versions of the coordinator, the Bitcoin node and the
/// hardware-wallet interface the program is written for.
/// </summary>
public class AboutAdvancedInfoViewModel : DialogViewModelBase<Unit>
{
	public const string BitcoinCoreVersionStated = "29.0";
	public const string HwiVersionStated = "3.1.0";

	public AboutAdvancedInfoViewModel()
	{
		Title = "Advanced Information";
		EnableCancel = true;
		var coordinator = Services.CoinJoinManager.Coordinator;
		CompatibleCoordinatorVersions = string.Join(", ", coordinator.CompatibleVersions);
		CurrentCoordinatorVersion = coordinator.Version;
		NextCommand = ReactiveCommand.Create(() => Close());
	}

	public string CompatibleCoordinatorVersions { get; }

	public string CurrentCoordinatorVersion { get; }

	public string BitcoinCoreVersion => BitcoinCoreVersionStated;

	public string HwiVersion => HwiVersionStated;
}
