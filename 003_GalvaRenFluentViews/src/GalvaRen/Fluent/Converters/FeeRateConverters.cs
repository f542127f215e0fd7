using System.Globalization;
using Avalonia.Data.Converters;
using NBitcoin;

namespace GalvaRen.Fluent.Converters;

public static class FeeRateConverters
{
	/// <summary>
	/// A fee rate (NBitcoin FeeRate or decimal sat/vB) as "N sat/vByte".
	/// </summary>
	public static readonly IValueConverter FeeRateConverter = new FuncValueConverter<object?, string>(value => value switch
	{
		FeeRate rate => Format(rate.SatoshiPerByte),
		decimal satPerVByte => Format(satPerVByte),
		double satPerVByte => Format((decimal)satPerVByte),
		_ => "",
	});

	private static string Format(decimal satPerVByte) => $"{satPerVByte.ToString("0.##", CultureInfo.InvariantCulture)} sat/vByte";
}
