using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Dock.Avalonia.Controls;
using Dock.Model.Controls;

namespace CompiledAvaloniaXaml
{
    internal partial class CompiledDockStyles
    {
        private partial class DockControlBuilders
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var contentControl = new ContentControl();
                contentControl.BeginInit();

                AvaloniaObjectExtensions.Bind(
                    contentControl,
                    ContentControl.ContentProperty,
                    new TemplateBinding(DockControl.LayoutProperty));

                contentControl.DataTemplates.Add(CreateTemplate(typeof(ISplitterDock), ProportionalSplitterTemplate.Build, serviceProvider));
                contentControl.DataTemplates.Add(CreateTemplate(typeof(IDocumentDock), DocumentControlTemplate.Build, serviceProvider));
                contentControl.DataTemplates.Add(CreateTemplate(typeof(IToolDock), DockToolChromeBuilder.Build, serviceProvider));
                contentControl.DataTemplates.Add(CreateTemplate(typeof(IProportionalDock), ItemsControlBuilder.Build, serviceProvider));
                contentControl.DataTemplates.Add(CreateTemplate(typeof(IPinDock), DockPanelBuilder.Build, serviceProvider));
                contentControl.DataTemplates.Add(CreateTemplate(typeof(IRootDock), RootDockBuilder.Build, serviceProvider));

                contentControl.EndInit();
                return contentControl;
            }

            private static DataTemplate CreateTemplate(Type dataType, Func<IServiceProvider, object> build, IServiceProvider serviceProvider)
            {
                return new DataTemplate
                {
                    DataType = dataType,
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(build, serviceProvider)
                };
            }

            internal class ProportionalSplitterTemplate
            {
                public static object Build(IServiceProvider serviceProvider)
                {
                    var splitter = new ProportionalStackPanelSplitter();
                    splitter.BeginInit();
                    splitter.Background = Brushes.Transparent;
                    splitter.EndInit();
                    return splitter;
                }
            }

            internal class DocumentControlTemplate
            {
                public static object Build(IServiceProvider serviceProvider)
                {
                    var documentControl = new DocumentControl();
                    documentControl.BeginInit();
                    AvaloniaObjectExtensions.Bind(
                        documentControl,
                        ProportionalStackPanelSplitter.ProportionProperty,
                        new Binding("Proportion"));
                    documentControl.EndInit();
                    return documentControl;
                }
            }
        }
    }
}
