using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using GalvaRen.Fluent;

[assembly: AvaloniaTestApplication(typeof(GalvaRen.Tests.TestAppBuilder))]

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
