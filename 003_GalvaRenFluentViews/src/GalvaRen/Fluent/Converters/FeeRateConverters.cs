using Avalonia.Data.Converters;
using NBitcoin;

namespace GalvaRen.Fluent.Converters;

public static class FeeRateConverters
{
	/// <summary>
	/// A fee rate (sat/vB as a number, or an NBitcoin FeeRate) as text.
	/// </summary>
	public static readonly IValueConverter FeeRateConverter = new FuncValueConverter<object?, string>(value => value switch
	{
		FeeRate rate => $"{rate.SatoshiPerByte:0.##} sat/vByte",
		decimal satPerByte => $"{satPerByte:0.##} sat/vByte",
		double satPerByte => $"{satPerByte:0.##} sat/vByte",
		_ => ""
	});
}
