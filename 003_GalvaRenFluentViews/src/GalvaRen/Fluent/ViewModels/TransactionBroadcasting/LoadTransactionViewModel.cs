/*
 * Reads a transaction from pasted text or a picked file and broadcasts it on a background thread.
 * On success it replaces the dialog stack with a success page. Both sources go through the private
 * LoadAsync, which turns read errors and refusals into error dialogs and keeps the page open.
 */
using Avalonia.Input.Platform;
using Avalonia.Platform.Storage;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels.Navigation;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.TransactionBroadcasting;

/// <summary>
/// A signed transaction from a file or the clipboard (raw hex, or a finished PSBT), broadcast to the network.
/// </summary>
public class LoadTransactionViewModel : RoutableViewModel
{
	public LoadTransactionViewModel()
	{
		Title = "Broadcast Transaction";
		EnableCancel = true;
		ImportTransactionCommand = ReactiveCommand.CreateFromTask(ImportAsync);
		PasteCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			if (ApplicationHelper.Clipboard is { } clipboard)
			{
				await LoadAsync(await clipboard.TryGetTextAsync() ?? "");
			}
		});
	}

	public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ImportTransactionCommand { get; }

	public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> PasteCommand { get; }

	public static Transaction Parse(byte[] content, Network network)
	{
		var text = System.Text.Encoding.UTF8.GetString(content).Trim();
		// Decoded text made only of letters, digits, '+', '/' and '=' (the hex or base64
		// alphabets) is parsed as text; any other content counts as binary.
		if (text.Length > 0 && text.All(c => char.IsAsciiLetterOrDigit(c) || c is '+' or '/' or '='))
		{
			return Parse(text, network);
		}

		// Binary content starting with the literal's bytes loads as a PSBT; anything else loads as
		// raw transaction bytes.
		return content.AsSpan().StartsWith("psbt\xff"u8) ? Extract(PSBT.Load(content, network)) : Transaction.Load(content, network);
	}

	/// <summary>
	/// Throws FormatException when the text is no transaction or no finished PSBT.
	/// </summary>
	public static Transaction Parse(string text, Network network)
	{
		text = text.Trim();
		// A PSBT is tried first; if that fails, the text is read as a hex transaction.
		if (PSBT.TryParse(text, network, out var psbt))
		{
			return Extract(psbt);
		}

		try
		{
			return Transaction.Parse(text, network);
		}
		catch (Exception ex) when (ex is FormatException or ArgumentException or IndexOutOfRangeException or EndOfStreamException)
		{
			// The parsing errors become one FormatException, so the shown message is the same for
			// any malformed text.
			throw new FormatException("This is no transaction in hex, nor a PSBT.");
		}
	}

	public async Task LoadAsync(string text) => await LoadAsync(() => Parse(text, Services.Network));

	private async Task LoadAsync(Func<Transaction> read)
	{
		Transaction tx;
		try
		{
			tx = read();
		}
		catch (Exception ex) when (ex is FormatException or ArgumentException or EndOfStreamException or IndexOutOfRangeException)
		{
			// A read failure shows an error and leaves the page as it is; nothing is broadcast.
			await this.ShowErrorAsync(Title, ex.Message, "The transaction couldn't be read.");
			return;
		}

		// IsBusy is reset in finally, after a refusal as well as after success.
		IsBusy = true;
		try
		{
			await Task.Run(() => Services.Blockchain.Broadcast(tx));
		}
		catch (InvalidOperationException ex)
		{
			await this.ShowErrorAsync(Title, ex.Message, "The network refused the transaction.");
			return;
		}
		finally
		{
			IsBusy = false;
		}

		Navigate().To(new SuccessViewModel("Transaction broadcast"), NavigationMode.Clear);
	}

	private async Task ImportAsync()
	{
		if (ApplicationHelper.MainWindow?.StorageProvider is not { } storage)
		{
			return;
		}

		var files = await storage.OpenFilePickerAsync(new FilePickerOpenOptions { Title = "Import transaction", AllowMultiple = false });
		if (files.FirstOrDefault() is { } file)
		{
			await using var stream = await file.OpenReadAsync();
			using var memory = new MemoryStream();
			await stream.CopyToAsync(memory);
			await LoadAsync(() => Parse(memory.ToArray(), Services.Network));
		}
	}

	private static Transaction Extract(PSBT psbt)
	{
		// A PSBT that is neither finalized nor able to be finalized is refused with a
		// FormatException, so it is reported as unreadable.
		if (!psbt.IsAllFinalized() && !psbt.TryFinalize(out _))
		{
			throw new FormatException("The PSBT isn't fully signed.");
		}

		return psbt.ExtractTransaction();
	}
}
