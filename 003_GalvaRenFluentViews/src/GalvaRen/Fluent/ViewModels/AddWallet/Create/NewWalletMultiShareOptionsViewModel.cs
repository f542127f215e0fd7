/*
 * Lets the user choose how many shares to make and how many of them restore the wallet, starting
 * at 3 and 2. The check runs on each change and again on Next. When it passes, Next generates the
 * shares from 16 random bytes, stores them, and starts showing them from share one.
 */
using System.Security.Cryptography;
using GalvaRen.Crypto;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

public class NewWalletMultiShareOptionsViewModel : RoutableViewModel
{
	private int _shares = 3;
	private int _threshold = 2;

	public NewWalletMultiShareOptionsViewModel(WalletCreationOptions options)
	{
		Title = "Multi-share Backup";
		EnableBack = true;
		EnableCancel = true;
		this.WhenAnyValue(x => x.Shares, x => x.Threshold).Subscribe(_ => SetError(nameof(Threshold), Validate()));
		NextCommand = ReactiveCommand.Create(() =>
		{
			if (Validate() is null)
			{
				var shares = Slip39.Generate(RandomNumberGenerator.GetBytes(16), (byte)Threshold, (byte)Shares);
				options.Shares = shares.Select(share => share.Split(' ')).ToList();
				// The first Threshold shares are kept as the set that GetMasterKey later combines.
				options.SecretShares = shares[..Threshold];
				Navigate().To(new MultiShareViewModel(options, 1));
			}
		});
	}

	public int Shares
	{
		get => _shares;
		set => this.RaiseAndSetIfChanged(ref _shares, value);
	}

	public int Threshold
	{
		get => _threshold;
		set => this.RaiseAndSetIfChanged(ref _threshold, value);
	}

	private string? Validate() =>
		Threshold > Shares ? "The threshold can't be more than the number of shares."
		: Threshold == 1 && Shares > 1 ? "A threshold of one needs a single share."
		: null;
}
