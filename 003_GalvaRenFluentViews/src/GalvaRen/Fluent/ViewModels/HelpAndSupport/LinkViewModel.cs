/*
 * Wraps a link for display, with commands to open it through the operating system's shell or to
 * copy it. Both commands act on their parameter, not on Link.
 */
using System.Diagnostics;
using System.Windows.Input;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Logging;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.HelpAndSupport;

/// <summary>
/// A link the user can open in the browser or copy.
/// </summary>
public class LinkViewModel : ViewModelBase
{
	public LinkViewModel(string link, string description, bool isClickable = true)
	{
		Link = link;
		Description = description;
		IsClickable = isClickable;
		OpenBrowserCommand = ReactiveCommand.Create<string>(OpenBrowser);
		CopyLinkCommand = ReactiveCommand.CreateFromTask<string>(async text =>
		{
			// Without a clipboard, the copy does nothing.
			if (ApplicationHelper.Clipboard is { } clipboard)
			{
				await clipboard.SetTextAsync(text);
			}
		});
	}

	public string Link { get; }

	public string Description { get; }

	public bool IsClickable { get; }

	public ICommand OpenBrowserCommand { get; }

	public ICommand CopyLinkCommand { get; }

	public static void OpenBrowser(string link)
	{
		try
		{
			// UseShellExecute lets the system choose the handler, such as the default browser for
			// a web address. A failure is logged as a warning instead of being thrown.
			Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
		}
		catch (Exception ex)
		{
			Logger.LogWarning($"Couldn't open {link} in the browser: {ex.Message}");
		}
	}
}
