/*
 * Formats USD amounts, the exchange rate and bitcoin fees as text. The USD output uses the
 * invariant culture, so separators don't depend on the user's locale.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using NBitcoin;

namespace GalvaRen.Fluent.Converters;

public static class MoneyConverters
{
	/// <summary>
	/// Two decimals and no group separators: 1234.5 becomes "1234.50".
	/// </summary>
	public static readonly IValueConverter ToUsdAmountFormattedWithoutSpaces =
		new FuncValueConverter<decimal, string>(usd => usd.ToString("0.00", CultureInfo.InvariantCulture));

	/// <summary>
	/// Example: 1234.5 becomes "≈1,234.50 USD".
	/// </summary>
	public static readonly IValueConverter ToUsdApprox =
		new FuncValueConverter<decimal, string>(usd => $"≈{usd.ToString("N2", CultureInfo.InvariantCulture)} USD");

	/// <summary>
	/// A null fee gives an empty string.
	/// </summary>
	public static readonly IValueConverter ToFeeWithoutUnit =
		new FuncValueConverter<Money?, string>(btc => btc?.ToString(fplus: false, trimExcessZero: true) ?? "");
}

public static class UsdConverters
{
	public static readonly IValueConverter ToUsdBtcExchangeRate =
		new FuncValueConverter<decimal, string>(rate => $"{rate.ToString("N0", CultureInfo.InvariantCulture)} USD");
}
