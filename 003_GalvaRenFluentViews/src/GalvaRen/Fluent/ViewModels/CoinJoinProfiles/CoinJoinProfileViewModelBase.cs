/*
 * Defines the settings a coinjoin profile supplies: a title, a description, an anonymity score
 * target, red coin isolation and a fee-rate time frame. It also defines three fixed presets and a
 * custom profile whose values come from its constructor. CoinJoinProfilesViewModel lists the
 * presets, adds a custom profile made by the settings dialog, and copies the chosen profile's
 * title and three settings into the wallet file.
 */
namespace GalvaRen.Fluent.ViewModels.CoinJoinProfiles;

/// <summary>
/// A coinjoin strategy: which coins count as private and when coinjoins run.
/// </summary>
public abstract class CoinJoinProfileViewModelBase : ViewModelBase
{
	public abstract string Title { get; }

	public abstract string Description { get; }

	public abstract int AnonScoreTarget { get; }

	public abstract bool RedCoinIsolation { get; }

	/// <summary>
	/// Coinjoins run only while the fee rate is below its median over this many hours; 0 runs them at any fee rate.
	/// </summary>
	public abstract int FeeRateMedianTimeFrameHours { get; }
}

public class EconomicCoinJoinProfileViewModel : CoinJoinProfileViewModelBase
{
	public override string Title => "Minimize Costs";

	public override string Description => "Coinjoins only when fees are low; takes longer.";

	public override int AnonScoreTarget => 5;

	public override bool RedCoinIsolation => false;

	/// <summary>
	/// 168 hours equals the "Week" entry of AdvancedCoinjoinOptionsViewModel.TimeFrames, so
	/// customizing from this profile preselects Week.
	/// </summary>
	public override int FeeRateMedianTimeFrameHours => 168;
}

public class SpeedyCoinJoinProfileViewModel : CoinJoinProfileViewModelBase
{
	public override string Title => "Maximize Speed";

	public override string Description => "Coinjoins at any fee rate.";

	public override int AnonScoreTarget => 5;

	public override bool RedCoinIsolation => false;

	/// <summary>
	/// 0 equals the "None" time frame, which is the value that runs coinjoins at any fee rate.
	/// </summary>
	public override int FeeRateMedianTimeFrameHours => 0;
}

public class PrivateCoinJoinProfileViewModel : CoinJoinProfileViewModelBase
{
	public override string Title => "Maximize Privacy";

	public override string Description => "A high anonymity score target, and new coins join one at a time.";

	/// <summary>
	/// This is the only preset with target 50 and red coin isolation on; the other two use 5 and
	/// off.
	/// </summary>
	public override int AnonScoreTarget => 50;

	public override bool RedCoinIsolation => true;

	public override int FeeRateMedianTimeFrameHours => 0;
}

/// <summary>
/// Title is always "Custom", and CoinJoinProfilesViewModel stores it as the wallet's profile name.
/// </summary>
public class ManualCoinJoinProfileViewModel(int anonScoreTarget, bool redCoinIsolation, int feeRateMedianTimeFrameHours) : CoinJoinProfileViewModelBase
{
	public override string Title => "Custom";

	/// <summary>
	/// Built on each read from AnonScoreTarget; for example, target 20 gives "Anonymity score
	/// target 20.".
	/// </summary>
	public override string Description => $"Anonymity score target {AnonScoreTarget}.";

	public override int AnonScoreTarget { get; } = anonScoreTarget;

	public override bool RedCoinIsolation { get; } = redCoinIsolation;

	public override int FeeRateMedianTimeFrameHours { get; } = feeRateMedianTimeFrameHours;
}
