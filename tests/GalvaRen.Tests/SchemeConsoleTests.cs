/*
 * Runs three inputs through one console and checks the entries it records. A definition made in
 * one run is used by the next. Display output and the result value end up in a single result
 * entry, and a runtime error becomes an error entry rather than an exception. Each input adds one
 * history item, and execution has finished by the end.
 */
using System.Reactive;
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Scheme;
using ReactiveUI;

namespace GalvaRen.Tests;

public class SchemeConsoleTests
{
	private static async Task RunAsync(SchemeConsoleViewModel console, string input)
	{
		console.InputText = input;
		// The cast exposes Execute, whose observable is awaited so each input finishes before the
		// next is set.
		await ((ReactiveCommand<Unit, Unit>)console.ExecuteCommand).Execute();
	}

	[Fact]
	public async Task DefinitionsPersistAndErrorsBecomeEntries()
	{
		var console = new SchemeConsoleViewModel();
		await RunAsync(console, "(define (f n) (if (= n 0) 1 (* n (f (- n 1)))))");
		await RunAsync(console, "(display \"hi\") (f 20)");
		await RunAsync(console, "(car '())");

		// define yields an empty result, and "hi" is joined to (f 20) = 20! = 2432902008176640000.
		Assert.Equal(
			[
				new SchemeOutputCommand("(define (f n) (if (= n 0) 1 (* n (f (- n 1)))))"),
				new SchemeOutputResult(""),
				new SchemeOutputCommand("(display \"hi\") (f 20)"),
				new SchemeOutputResult("hi2432902008176640000"),
				new SchemeOutputCommand("(car '())"),
				new SchemeOutputError("car: not a pair"),
			],
			console.Outputs);
		Assert.Equal(3, console.CommandHistory.Count);
		Assert.False(console.IsExecuting);
	}
}
