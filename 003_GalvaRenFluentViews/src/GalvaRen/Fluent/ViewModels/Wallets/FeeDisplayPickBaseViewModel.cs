/*
 * Builds chart points of (confirmation target, rate rounded up to whole sat/vB) from the
 * estimates, sorted by target; with no estimates a single point (1, 1) is used. The slider holds a
 * fee rate: a slider change sets the target and a target change sets the slider through
 * piecewise-linear interpolation, with the _updating flag stopping the echo, and both set FeeRate
 * and ExpectedConfirmationTime. The first pick is the first target of at least 2, else the last.
 * SetCustomFeeRate overrides the slider's rate until cleared.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets;

/// <summary>
/// The fee chart: estimated fee rate by confirmation target, with the picked rate under a slider
/// (fast and dear on the left, slow and cheap on the right), or a typed rate that hides the slider.
/// </summary>
public class FeeDisplayPickBaseViewModel : ViewModelBase
{
	private readonly (double Target, double Rate)[] _points;
	private double _sliderValue;
	private double _currentConfirmationTarget;
	private decimal _feeRate;
	private string _expectedConfirmationTime = "";
	private bool _isCustomFeeVisible = true;
	private bool _updating;

	public FeeDisplayPickBaseViewModel(IReadOnlyDictionary<int, FeeRate> estimates)
	{
		// Rounded up, e.g. 3.2 becomes 4.
		_points = estimates.OrderBy(e => e.Key).Select(e => ((double)e.Key, (double)Math.Ceiling(e.Value.SatoshiPerByte))).ToArray();
		if (_points.Length == 0)
		{
			_points = [(1, 1)];
		}

		XAxisValues = _points.Select(p => p.Target).ToArray();
		YAxisValues = _points.Select(p => p.Rate).ToArray();
		XAxisLabels = _points.Select(p => FormatTime(p.Target)).ToArray();
		YAxisLabels = _points.Select(p => p.Rate.ToString("0")).ToArray();
		// The slider's lower bound is never below 1.
		MinFeeRate = Math.Max(1, YAxisValues.Min());
		MaxFeeRate = Math.Max(MinFeeRate, YAxisValues.Max());

		// Skip(1) drops the value sent on subscribing; the constructor makes the first update
		// itself.
		this.WhenAnyValue(x => x.SliderValue).Skip(1).Subscribe(rate => Update(() => CurrentConfirmationTarget = TargetOf(rate), rate));
		// The rate is rounded so the slider lands on a whole sat/vB.
		this.WhenAnyValue(x => x.CurrentConfirmationTarget).Skip(1).Subscribe(target => Update(() => SliderValue = Math.Round(RateOf(target)), Math.Round(RateOf(target))));
		// Right means cheaper, so it lowers the rate by one, clamped to the bounds; Left raises
		// it.
		MoveSliderRightCommand = ReactiveCommand.Create(() => SliderValue = Math.Max(MinFeeRate, SliderValue - 1));
		MoveSliderLeftCommand = ReactiveCommand.Create(() => SliderValue = Math.Min(MaxFeeRate, SliderValue + 1));

		// E.g. targets 1, 2 and 6 give 2; with only target 1 the last point is used.
		var preferred = _points.FirstOrDefault(p => p.Target >= 2, _points[^1]);
		SliderValue = preferred.Rate;
		// Pins the target to the exact estimate: with equal rates at targets 1 and 2, TargetOf
		// gives 1.
		Update(() => CurrentConfirmationTarget = preferred.Target, preferred.Rate);
	}

	public double MinFeeRate { get; }

	public double MaxFeeRate { get; }

	public double[] XAxisValues { get; }

	public double[] YAxisValues { get; }

	public string[] XAxisLabels { get; }

	public string[] YAxisLabels { get; }

	public ICommand MoveSliderRightCommand { get; }

	public ICommand MoveSliderLeftCommand { get; }

	public double SliderValue
	{
		get => _sliderValue;
		set => this.RaiseAndSetIfChanged(ref _sliderValue, value);
	}

	public double CurrentConfirmationTarget
	{
		get => _currentConfirmationTarget;
		set => this.RaiseAndSetIfChanged(ref _currentConfirmationTarget, value);
	}

	/// <summary>
	/// The picked fee rate in sat/vB.
	/// </summary>
	public decimal FeeRate
	{
		get => _feeRate;
		private set => this.RaiseAndSetIfChanged(ref _feeRate, value);
	}

	public string ExpectedConfirmationTime
	{
		get => _expectedConfirmationTime;
		private set => this.RaiseAndSetIfChanged(ref _expectedConfirmationTime, value);
	}

	public bool IsCustomFeeVisible
	{
		get => _isCustomFeeVisible;
		private set => this.RaiseAndSetIfChanged(ref _isCustomFeeVisible, value);
	}

	/// <summary>
	/// A typed rate replaces the slider's until cleared with null.
	/// </summary>
	public void SetCustomFeeRate(decimal? satPerVByte)
	{
		IsCustomFeeVisible = satPerVByte is null;
		// Null falls back to the slider's rate.
		var rate = satPerVByte ?? (decimal)SliderValue;
		FeeRate = rate;
		ExpectedConfirmationTime = FormatTime(TargetOf((double)rate));
	}

	private void Update(Action action, double rate)
	{
		// Set while action runs, so the change it causes in the other property doesn't call back
		// in.
		if (_updating)
		{
			return;
		}

		_updating = true;
		action();
		_updating = false;
		// Both paths feed FeeRate the rate they were given, so it matches the slider's value.
		FeeRate = (decimal)rate;
		ExpectedConfirmationTime = FormatTime(TargetOf(rate));
	}

	/// <summary>
	/// The confirmation target of a fee rate, interpolated between the estimates.
	/// </summary>
	private double TargetOf(double rate)
	{
		// Rates are expected to fall as targets grow; at or above the first rate gives the first
		// target. E.g. points (1, 20) and (3, 10): rate 15 gives 3 + 5/10 × (1 − 3) = 2.
		if (rate >= _points[0].Rate)
		{
			return _points[0].Target;
		}

		for (var i = 1; i < _points.Length; i++)
		{
			var (a, b) = (_points[i - 1], _points[i]);
			if (rate >= b.Rate)
			{
				// Equal neighbouring rates give the later target, avoiding a division by zero.
				return a.Rate == b.Rate ? b.Target : b.Target + (rate - b.Rate) / (a.Rate - b.Rate) * (a.Target - b.Target);
			}
		}

		// A rate below every estimate gives the last target.
		return _points[^1].Target;
	}

	private double RateOf(double target)
	{
		// E.g. points (1, 20) and (3, 10): target 2 gives 20 + 1/2 × (10 − 20) = 15; past the last
		// target the last rate is used.
		if (target <= _points[0].Target)
		{
			return _points[0].Rate;
		}

		for (var i = 1; i < _points.Length; i++)
		{
			var (a, b) = (_points[i - 1], _points[i]);
			if (target <= b.Target)
			{
				return a.Rate + (target - a.Target) / (b.Target - a.Target) * (b.Rate - a.Rate);
			}
		}

		return _points[^1].Rate;
	}

	private static string FormatTime(double blocks)
	{
		// Ten minutes per block, rounded, at least one block, e.g. 3 gives "~30 minutes", 18 gives
		// "~3 hours" and 144 gives "~1 day".
		var time = TimeSpan.FromMinutes(Math.Max(1, Math.Round(blocks)) * 10);
		return time.TotalHours < 1 ? $"~{time.TotalMinutes:0} minutes"
			: time.TotalDays < 1 ? $"~{time.TotalHours:0.#} hour{(time.TotalHours == 1 ? "" : "s")}"
			: $"~{time.TotalDays:0.#} day{(time.TotalDays == 1 ? "" : "s")}";
	}
}
