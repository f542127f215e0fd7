/*
 * Holds the editable settings of a custom profile, with the fee-rate time frame picked from four
 * named choices. ManualCoinJoinProfileDialogViewModel reads the three values back on Next.
 */
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

public record TimeFrameItem(string Name, int Hours)
{
	/// <summary>
	/// The item shows as its name, for example "Day", rather than the record's default text.
	/// </summary>
	public override string ToString() => Name;
}

/// <summary>
/// The coinjoin settings a custom profile sets.
/// </summary>
public class AdvancedCoinjoinOptionsViewModel : ViewModelBase
{
	private bool _redCoinIsolation;
	private int _anonScoreTarget;
	private TimeFrameItem _selectedTimeFrame;

	public AdvancedCoinjoinOptionsViewModel(int anonScoreTarget, bool redCoinIsolation, int feeRateMedianTimeFrameHours)
	{
		_anonScoreTarget = anonScoreTarget;
		_redCoinIsolation = redCoinIsolation;
		// TimeFrames is a property initializer, so it is filled before this runs. Hours with no
		// entry fall back to "None"; for example, 48 selects None and 168 selects Week.
		_selectedTimeFrame = TimeFrames.FirstOrDefault(t => t.Hours == feeRateMedianTimeFrameHours) ?? TimeFrames[0];
	}

	public IReadOnlyList<TimeFrameItem> TimeFrames { get; } = [new("None", 0), new("Day", 24), new("Week", 168), new("Month", 720)];

	public bool RedCoinIsolation
	{
		get => _redCoinIsolation;
		set => this.RaiseAndSetIfChanged(ref _redCoinIsolation, value);
	}

	public int AnonScoreTarget
	{
		get => _anonScoreTarget;
		set => this.RaiseAndSetIfChanged(ref _anonScoreTarget, value);
	}

	public TimeFrameItem SelectedTimeFrame
	{
		get => _selectedTimeFrame;
		set => this.RaiseAndSetIfChanged(ref _selectedTimeFrame, value);
	}
}
