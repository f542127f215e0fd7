/*
 * Checks dialog flow on the main view model. The release highlights dialog shows on first start
 * and again only when the saved last-seen version is older. An error dialog shown from a page
 * displays its text on the compact dialog screen and, once closed, returns to that page.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using GalvaRen.Fluent;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.AddWallet;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.ReleaseHighlights;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Scheme;
using GalvaRen.Fluent.Views;

namespace GalvaRen.Tests;

public class DialogTests
{
	[AvaloniaFact]
	public void ReleaseHighlightsShowOncePerVersion()
	{
		// A fresh data directory, with the same arguments reused, so each Initialize reads the
		// config saved by the previous run.
		string[] start = [$"--datadir={Path.Combine(Path.GetTempPath(), "galvaren-tests-" + Guid.NewGuid().ToString("N"))}"];

		Services.Initialize(start);
		var main = new MainViewModel();
		var highlights = Assert.IsType<ReleaseHighlightsDialogViewModel>(main.DialogScreen.CurrentPage);
		Assert.Contains("## ", highlights.ReleaseHighlights.MarkdownDescription);
		highlights.NextCommand!.Execute(null);
		Assert.IsType<AddWalletPageViewModel>(main.DialogScreen.CurrentPage);

		// Highlights were acknowledged once, so the next start in the same directory goes straight
		// to adding a wallet.
		Services.Initialize(start);
		Assert.IsType<AddWalletPageViewModel>(new MainViewModel().DialogScreen.CurrentPage);

		// An older saved last-seen version makes the highlights show again.
		Services.UiConfig.LastSeenReleaseHighlights = "0.0.1";
		Services.UiConfig.Save();
		Services.Initialize(start);
		Assert.IsType<ReleaseHighlightsDialogViewModel>(new MainViewModel().DialogScreen.CurrentPage);
	}

	[AvaloniaFact]
	public async Task ErrorDialogShowsTheMessageAndReturnsToThePage()
	{
		var main = new MainViewModel();
		var window = new MainWindow { DataContext = main };
		window.Show();
		var page = new SchemeConsoleViewModel();
		RoutableViewModel.NavigateTo(page, NavigationTarget.DialogScreen, NavigationMode.Clear);

		// Not awaited yet: the error dialog opens at once, and the task completes only after it is
		// closed.
		var shown = page.ShowErrorAsync("Broadcast failed", "The transaction is malformed.", "Nothing was sent.");
		var error = Assert.IsType<ShowErrorDialogViewModel>(main.CompactDialogScreen.CurrentPage);
		Dispatcher.UIThread.RunJobs();
		Assert.Contains(window.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "The transaction is malformed.");

		error.NextCommand!.Execute(null);
		await shown;
		Assert.False(main.CompactDialogScreen.IsDialogOpen);
		Assert.Same(page, main.DialogScreen.CurrentPage);
		// Closing the error empties the compact screen and reactivates the page underneath.
		Assert.True(page.IsActive);
	}
}
