/*
 * Connections tab: adds the exchange rate, fee estimation and broadcast provider names that the
 * configuration offers, and every TorMode value.
 */
using GalvaRen.Models;

namespace GalvaRen.Fluent.ViewModels.Settings;

public class ConnectionsSettingsTabViewModel : SettingsTabViewModelBase
{
	public IEnumerable<string> ExchangeRateProviders => PersistentConfig.ExchangeRateProviders;

	public IEnumerable<string> FeeRateEstimationProviders => PersistentConfig.FeeRateEstimationProviders;

	public IEnumerable<string> ExternalBroadcastProviders => PersistentConfig.ExternalBroadcastProviders;

	public IEnumerable<TorMode> TorModes => Enum.GetValues<TorMode>();
}
