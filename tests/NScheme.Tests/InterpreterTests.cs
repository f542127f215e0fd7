/*
 * Runs Scheme source through Interpreter.Run with a global environment from Builtins.Global, and
 * checks console output, the printed result or the raised SchemeException. The Run helper uses
 * FullTrust capabilities, with the console redirected to a StringWriter, so programs can touch
 * files. The other tests use Sandboxed capabilities and run on Interpreter.RunOnEvalStack inside
 * Task.Run. A run taking longer than 10 seconds fails with a timeout.
 */
namespace NScheme.Tests;

public class InterpreterTests
{
    /// <summary>
    /// Runs on the test thread's ordinary stack (not Interpreter.RunOnEvalStack), so a loop of
    /// 100000 iterations only finishes when its calls are tail calls.
    /// </summary>
    static (string Output, Value Result) Run(string source)
    {
        var console = new StringWriter();
        // The with expression copies FullTrust, replacing only Console, so display and write
        // output is captured.
        var env = Builtins.Global(IoCapabilities.FullTrust with { Console = console });
        var result = Interpreter.Run(source, env);
        return (console.ToString(), result);
    }

    [Fact]
    public void Program_uses_tail_calls_callcc_macros_strings_rationals_and_files()
    {
        var path = Path.GetTempFileName();
        try
        {
            // Each line tests one feature. count makes 100000 tail calls; call/cc escapes for-each
            // at the first element above 2, giving 3; my-or's internal t must not capture the
            // user's t, so (my-or #f t) gives 5. The string "aaa" becomes "aba" after string-set!,
            // and (/ 1 3) stays exact as 1/3. Backslashes are doubled so Windows temp paths
            // survive Scheme string escapes.
            var (output, result) = Run($$"""
                (define (count n acc) (if (= n 0) acc (count (- n 1) (+ acc 1))))
                (display (count 100000 0)) (newline)
                (display (call/cc (lambda (k) (for-each (lambda (x) (if (> x 2) (k x))) '(1 2 3 4)) 'none)))
                (newline)
                (define-syntax my-or
                  (syntax-rules () ((_) #f) ((_ e) e) ((_ e r ...) (let ((t e)) (if t t (my-or r ...))))))
                (define t 5)
                (display (list (my-or #f #f 7) (my-or #f t))) (newline)
                (define s (make-string 3 #\a))
                (string-set! s 1 #\b)
                (write s) (newline)
                (display (/ 1 3)) (newline)
                (with-output-to-file "{{path.Replace("\\", "\\\\")}}" (lambda () (write '(1 "two" #\3 4/5)) (display " 6 #;7")))
                (define p (open-input-file "{{path.Replace("\\", "\\\\")}}"))
                (list (read p) (read p) (eof-object? (read p)))
                """);

            // One line per displayed or written value, each ended by newline.
            Assert.Equal("100000\n3\n(7 5)\n\"aba\"\n1/3\n", output);
            // The final expression reads back the list written to the file, then 6, since #;7 is a
            // datum comment and is skipped. Then end of file gives #t.
            Assert.Equal("""((1 "two" #\3 4/5) 6 #t)""", Printer.Print(result));
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// The square roots of integers far past the double range's precision, and past the range
    /// itself, are exact and come back at once.
    /// </summary>
    [Fact]
    public async Task Exact_square_root_of_a_large_integer_is_exact_and_prompt()
    {
        var env = Builtins.Global(IoCapabilities.Sandboxed);
        // 10^60 has the exact root 10^30, and 10^400 is beyond the double range yet its root must
        // stay exact. 10^60 + 1 is not a perfect square, so its root comes back inexact and prints
        // as 1E+30.
        var result = await Task.Run(() => Interpreter.RunOnEvalStack(() => Interpreter.Run(
            "(list (sqrt (expt 10 60)) (exact? (sqrt (expt 10 400))) (sqrt (+ (expt 10 60) 1)))", env)))
            .WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal("(1000000000000000000000000000000 #t 1E+30)", Printer.Print(result));
    }

    [Theory]
    [InlineData("(display (+ 1 no-such-name))", "unbound variable: no-such-name")]
    [InlineData("(display 'a|b)", "'|'")]
    public async Task Bad_program_raises_SchemeException_promptly(string source, string message)
    {
        var env = Builtins.Global(IoCapabilities.Sandboxed);
        // Assert.Throws runs inside the task, so the exception is checked on the worker thread and
        // returned for the message check.
        var error = await Task.Run(() => Assert.Throws<SchemeException>(
            () => Interpreter.RunOnEvalStack(() => Interpreter.Run(source, env))))
            .WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Contains(message, error.Message);
    }
}
