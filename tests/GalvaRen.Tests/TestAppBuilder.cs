using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using GalvaRen.Fluent;

[assembly: AvaloniaTestApplication(typeof(GalvaRen.Tests.TestAppBuilder))]

// The tests share the program's static navigation state and services: one test class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalvaRen.Tests;

public class TestAppBuilder
{
	public static AppBuilder BuildAvaloniaApp()
	{
		var dataDir = Path.Combine(Path.GetTempPath(), "galvaren-tests-" + Guid.NewGuid().ToString("N"));
		Services.Initialize([$"--datadir={dataDir}"]);
		return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();
	}
}
