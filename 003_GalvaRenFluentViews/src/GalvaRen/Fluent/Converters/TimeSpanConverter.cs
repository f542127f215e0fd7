/*
 * Writes an estimated confirmation time rounded to whole minutes, hours or days, never below one
 * minute.
 */
using Avalonia.Data.Converters;

namespace GalvaRen.Fluent.Converters;

public static class TimeSpanConverter
{
	/// <summary>
	/// Example: 90 minutes is not under 60, so 1.5 hours rounds to "~2 hours".
	/// </summary>
	public static readonly IValueConverter ToEstimatedConfirmationTime = new FuncValueConverter<TimeSpan?, string>(value => value switch
	{
		null => "",
		{ TotalMinutes: < 60 } t => $"~{Math.Max(1, (int)Math.Round(t.TotalMinutes))} minutes",
		{ TotalHours: < 24 } t => $"~{(int)Math.Round(t.TotalHours)} hours",
		var t => $"~{(int)Math.Round(t.Value.TotalDays)} days"
	});
}
