/*
 * Runs one order through the wallet's Buy dialog. The test funds a fresh wallet on the local
 * chain, answers each workflow step in turn and checks the messages that keep a rejected step in
 * place. It then checks that the order was paid from the wallet, and that a new BuyViewModel over
 * the same wallet reloads it as finished.
 */
using System.Reactive.Linq;
using Avalonia.Threading;
using Avalonia.Headless.XUnit;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Buy;
using GalvaRen.Fluent.ViewModels.Wallets.Buy.Workflows;
using GalvaRen.Stubs.Chain;
using GalvaRen.Wallets;
using NBitcoin;
using static GalvaRen.Tests.TestWallets;

namespace GalvaRen.Tests;

public class BuyTests
{
	[AvaloniaFact]
	public async Task AnOrderGoesThroughItsStepsIsPaidFromTheWalletAndSurvivesAReload()
	{
		var (main, page) = await OpenNewWalletAsync("Buyer");
		var wallet = page.WalletModel!.Wallet;
		var chain = (LocalChain)Services.Blockchain;
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false)), Money.Coins(0.01m));
		chain.Mine();
		wallet.Synchronize();

		page.Actions.Single(a => a.Title == "Buy").Command.Execute(null);
		var buy = Assert.IsType<BuyViewModel>(main.DialogScreen.CurrentPage);
		var order = buy.SelectedOrder!;
		// Asserts that the current step is of type T, optionally fills it, runs its send command
		// and returns it. A rejected answer leaves the same step current, so the next call with
		// the same type retries it.
		async Task<T> Answer<T>(Action<T>? fill = null) where T : WorkflowStep
		{
			var step = Assert.IsType<T>(order.Workflow.CurrentStep);
			fill?.Invoke(step);
			await step.SendCommand.Execute();
			return step;
		}

		await Answer<StartConversationStep>();
		Assert.Equal(2, buy.Orders.Count);
		await Answer<WelcomeStep>(s => s.Product = "Gift Card");
		await Answer<CountryStep>(s => s.SelectedCountries.Add("United States"));
		await Answer<StateStep>(s => s.SelectedStates.Add("Texas"));
		var address = await Answer<TextInputStep>(s => s.Value = "Main Street");
		// An address without a number and a town is kept with this message, and the next answer
		// retries the same step.
		Assert.Equal("I need a full address with street, number and town.", address.ErrorMessage);
		await Answer<TextInputStep>(s => s.Value = "1 Main Street, Austin");
		var request = await Answer<RequestedItemStep>(s => s.Value = "A gift card");
		Assert.Equal("Describe what you want in at least 20 characters.", request.ErrorMessage);
		Assert.Same(request, order.Workflow.CurrentStep);
		await Answer<RequestedItemStep>(s => s.Value = "A gift card for the book shop in town");
		await Answer<PrivacyPolicyStep>(s => s.Value = true);
		await Answer<SaveConversationStep>();
		await Answer<ConfirmTosStep>(s => s.Value = true);
		var offer = await Answer<AcceptOfferStep>();

		Assert.Null(offer.ErrorMessage);
		Assert.True(order.IsCompleted);
		Assert.IsType<SupportChatStep>(order.Workflow.CurrentStep);
		// The new balance is the 0.01 BTC funding minus the offer price and the fee of the single
		// outgoing transaction.
		Assert.Equal(Money.Coins(0.01m) - offer.Price - wallet.Transactions.Single(t => t.Amount < 0).Fee, wallet.Balance);
		chain.Mine();
		// The payment is confirmed by mining before the check, and only then is the whole workflow
		// completed.
		await order.CheckPaymentAsync();
		Assert.True(order.Workflow.IsCompleted);
		buy.CancelCommand.Execute(null);

		// A fresh BuyViewModel over the same wallet proves that messages and state were stored,
		// not kept only in memory.
		var reloaded = new BuyViewModel(wallet).Orders.Single(o => o.Title == order.Title);
		Assert.Equal(order.Messages, reloaded.Messages);
		Assert.True(reloaded.IsCompleted);
		Assert.IsType<OrderFinishedMessage>(reloaded.Workflow.CurrentStep);
	}
}
