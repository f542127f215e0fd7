/*
 * A backup option's title, subtitle and optional recommendation note for display.
 */
namespace GalvaRen.Fluent.Models;

public record WalletBackupType(string Title, string Subtitle, string? RecommendedInfo = null);
