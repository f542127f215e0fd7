#pragma warning disable 1591

namespace CompiledAvaloniaXaml {
    
    internal partial class CompiledDockStyles {

        private partial class ToolControlBuilders {

            internal class WrapPanelBuilder {

                public static object Build(global::System.IServiceProvider serviceProvider) {
                    var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { ProportionalSplitterNamespaceProvider.Singleton }, @"avares://Dock.Avalonia.Themes.Default/ToolControl.xaml");
                    if (serviceProvider != null) {
                        var rootObject = serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                        if (rootObject != null) {
                            rootObject = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)rootObject).RootObject;
                            context.RootObject = (global::Avalonia.Styling.Styles)rootObject;
                        }
                    }
                    context.IntermediateRoot = new global::Avalonia.Controls.WrapPanel();
                    object root = context.IntermediateRoot;
                    ((global::System.ComponentModel.ISupportInitialize)(root)).BeginInit();
                    ((global::Avalonia.Visual)root).ClipToBounds = false;
                    ((global::System.ComponentModel.ISupportInitialize)(root)).EndInit();
                    return root;
                }
            }

            internal class DragToolBuilder {

                public static object Build(global::System.IServiceProvider serviceProvider) {
                    var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { ProportionalSplitterNamespaceProvider.Singleton }, @"avares://Dock.Avalonia.Themes.Default/ToolControl.xaml");
                    if (serviceProvider != null) {
                        var rootObject = serviceProvider.GetService(typeof(global::Avalonia.Markup.Xaml.IRootObjectProvider));
                        if (rootObject != null) {
                            rootObject = ((global::Avalonia.Markup.Xaml.IRootObjectProvider)rootObject).RootObject;
                            context.RootObject = (global::Avalonia.Styling.Styles)rootObject;
                        }
                    }
                    context.IntermediateRoot = new global::Avalonia.Controls.StackPanel();
                    object root = context.IntermediateRoot;
                    ((global::System.ComponentModel.ISupportInitialize)(root)).BeginInit();
                    global::Avalonia.Controls.StackPanel panel = (global::Avalonia.Controls.StackPanel)root;
                    context.PushParent(panel);
                    panel.Name = "DragTool";
                    context.AvaloniaNameScope.Register("DragTool", panel);
                    global::Dock.Avalonia.DockProperties.SetIsDragArea(panel, true);
                    global::Dock.Avalonia.DockProperties.SetIsDropArea(panel, true);
                    panel.Background = (global::Avalonia.Media.IBrush)new global::Avalonia.Media.BrushConverter().ConvertFrom(context, global::System.Globalization.CultureInfo.InvariantCulture, "Transparent");
                    panel.Orientation = global::Avalonia.Layout.Orientation.Horizontal;
                    panel.Spacing = 2;

                    global::Avalonia.Controls.TextBlock title = new global::Avalonia.Controls.TextBlock();
                    title.BeginInit();
                    panel.Children.Add(title);
                    context.PushParent(title);
                    global::Avalonia.Markup.Xaml.MarkupExtensions.BindingExtension titleBinding = new global::Avalonia.Markup.Xaml.MarkupExtensions.BindingExtension("Title");
                    context.ProvideTargetProperty = global::Avalonia.Controls.TextBlock.TextProperty;
                    var binding = titleBinding.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    global::Avalonia.AvaloniaObjectExtensions.Bind(title, global::Avalonia.Controls.TextBlock.TextProperty, binding, null);
                    title.Classes = global::Avalonia.Controls.Classes.Parse("drag");
                    title.Margin = global::Avalonia.Thickness.Parse("2");
                    context.PopParent();
                    title.EndInit();

                    context.PopParent();
                    ((global::System.ComponentModel.ISupportInitialize)(root)).EndInit();
                    return root;
                }
            }
        }
    }
}
