/*
 * General tab; it adds nothing to the shared settings base.
 */
namespace GalvaRen.Fluent.ViewModels.Settings;

public class GeneralSettingsTabViewModel : SettingsTabViewModelBase
{
}
