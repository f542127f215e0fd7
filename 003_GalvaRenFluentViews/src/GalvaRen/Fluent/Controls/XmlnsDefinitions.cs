using Avalonia.Metadata;

// Some views use the program's controls without a prefix.
[assembly: XmlnsDefinition("https://github.com/avaloniaui", "GalvaRen.Fluent.Controls")]
