namespace GalvaRen.Models;

/// <summary>
/// How sending starts by default: the wallet picks the coins (Automatic), or the user picks them first (Manual).
/// </summary>
public enum SendWorkflow
{
	Automatic,
	Manual
}
