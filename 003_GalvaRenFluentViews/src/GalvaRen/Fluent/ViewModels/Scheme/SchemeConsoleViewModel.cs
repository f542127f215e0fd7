/*
 * Runs console input through the Scheme interpreter on a background thread and appends the echoed
 * command, its result and any error to Outputs. Every evaluation shares one environment built in
 * the constructor, whose console is a StringWriter. ExecuteAsync drains that writer after each
 * run, so a script's printed text joins its result.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Navigation;
using NScheme;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Scheme;

/// <summary>
/// Evaluates scripts with NScheme in one global environment that lives as long as the console, so
/// definitions persist between commands; what a script writes to the console becomes part of its result.
/// </summary>
public class SchemeConsoleViewModel : RoutableViewModel
{
	/// <summary>
	/// This writer is reused for every command, so it must be cleared after each read, or earlier
	/// output would show again.
	/// </summary>
	private readonly StringWriter _console = new();
	private readonly Env _environment;
	private string _inputText = "";
	private bool _isExecuting;

	public SchemeConsoleViewModel()
	{
		Title = "Scheme Console";
		_environment = Builtins.Global(IoCapabilities.FullTrust with { Console = _console });
		ExecuteCommand = ReactiveCommand.CreateFromTask(ExecuteAsync);
	}

	public string InputText
	{
		get => _inputText;
		set => this.RaiseAndSetIfChanged(ref _inputText, value);
	}

	public bool IsExecuting
	{
		get => _isExecuting;
		private set => this.RaiseAndSetIfChanged(ref _isExecuting, value);
	}

	public ObservableCollection<SchemeOutput> Outputs { get; } = [];

	public ObservableCollection<string> CommandHistory { get; } = [];

	public ICommand ExecuteCommand { get; }

	private async Task ExecuteAsync()
	{
		var input = InputText.Trim();
		if (input.Length == 0)
		{
			return;
		}

		CommandHistory.Add(input);
		Outputs.Add(new SchemeOutputCommand(input));
		InputText = "";
		IsExecuting = true;
		try
		{
			// Evaluate never throws: a failure comes back as the message in error.
			var (value, error) = await Task.Run(() => Evaluate(input));
			var written = _console.ToString();
			_console.GetStringBuilder().Clear();
			// Example: a script that writes text and then fails yields a result entry holding just
			// that text, then an error entry. A script that fails silently yields only the error.
			if (error is null || written.Length > 0)
			{
				Outputs.Add(new SchemeOutputResult(written + value));
			}

			if (error is not null)
			{
				Outputs.Add(new SchemeOutputError(error));
			}
		}
		finally
		{
			IsExecuting = false;
		}
	}

	private (string Value, string? Error) Evaluate(string input)
	{
		try
		{
			return (Printer.Print(Interpreter.RunOnEvalStack(() => Interpreter.Run(input, _environment))), null);
		}
		catch (Exception ex)
		{
			return ("", ex.Message);
		}
	}
}
