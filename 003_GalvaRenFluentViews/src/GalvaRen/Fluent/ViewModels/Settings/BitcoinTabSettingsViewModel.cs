/*
 * Bitcoin tab: adds the network names that the persistent configuration offers.
 */
using GalvaRen.Models;

namespace GalvaRen.Fluent.ViewModels.Settings;

public class BitcoinTabSettingsViewModel : SettingsTabViewModelBase
{
	public IEnumerable<string> Networks => PersistentConfig.Networks;
}
