/*
 * Whether the program uses Tor; ConfigFile saves it by name.
 */
namespace GalvaRen.Models;

public enum TorMode
{
	Enabled,
	Disabled
}
