/*
 * Reaches the desktop main window and its clipboard. Both are null outside a classic desktop
 * lifetime or before a main window is set.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input.Platform;

namespace GalvaRen.Fluent.Helpers;

public class ApplicationHelper
{
	public static ApplicationHelper Instance { get; } = new();

	public static Window? MainWindow => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

	public static IClipboard? Clipboard => MainWindow?.Clipboard;

	/// <summary>
	/// Whether the main window is the active one.
	/// </summary>
	public IObservable<bool> IsActive { get; } = Observable.Defer(() => MainWindow?.GetObservable(WindowBase.IsActiveProperty) ?? Observable.Return(true));
}
