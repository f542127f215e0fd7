#pragma warning disable 1591

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Styling;
using Dock.Avalonia;
using Dock.Avalonia.Controls;

namespace CompiledAvaloniaXaml {
    internal partial class CompiledDockStyles {
        private partial class DockControlBuilders {
            internal class DockToolChromeBuilder {
                public static object Build(IServiceProvider serviceProvider) {
                    var chrome = new DockToolChrome();
                    chrome.Bind(DockToolChrome.IsActiveProperty, new Binding("IsActive"));
                    // The splitter reads this attached Proportion to size the chrome inside its
                    // ProportionalStackPanel.
                    chrome.Bind(ProportionalStackPanelSplitter.ProportionProperty, new Binding("Proportion"));
                    chrome.Content = new ToolControl();
                    return chrome;
                }
            }

            internal class ItemsControlBuilder {
                public static object Build(IServiceProvider serviceProvider) {
                    var itemsControl = new ItemsControl();
                    itemsControl.Bind(ItemsControl.ItemsProperty, new Binding("VisibleDockables"));
                    itemsControl.Bind(ProportionalStackPanelSplitter.ProportionProperty, new Binding("Proportion"));
                    itemsControl.ItemsPanel = new ItemsPanelTemplate
                    {
                        Content = (Func<IServiceProvider, object>)(provider => ProportionalStackPanelBuilder.Build(serviceProvider))
                    };
                    return itemsControl;
                }

                internal class ProportionalStackPanelBuilder {
                    public static object Build(IServiceProvider serviceProvider) {
                        var panel = new ProportionalStackPanel();
                        panel.Name = "DropProportional";
                        DockProperties.SetIsDropArea(panel, true);
                        // A transparent background, unlike a null one, makes the whole panel
                        // hit-testable, so drops register even over empty space.
                        panel.Background = Brushes.Transparent;
                        var orientationBinding = new Binding("Orientation");
                        // OrientationConverter is looked up each time the panel is built and must
                        // exist as a static resource.
                        orientationBinding.Converter = (IValueConverter)new StaticResourceExtension("OrientationConverter").ProvideValue(serviceProvider);
                        panel.Bind(ProportionalStackPanel.OrientationProperty, orientationBinding);
                        return panel;
                    }
                }
            }

            internal class DockPanelBuilder {
                public static object Build(IServiceProvider serviceProvider) {
                    var dockPanel = new Avalonia.Controls.DockPanel();
                    dockPanel.Name = "DropPin";
                    DockProperties.SetIsDropArea(dockPanel, true);
                    dockPanel.Background = Brushes.Transparent;

                    var tabStrip = new TabStrip();
                    dockPanel.Children.Add(tabStrip);
                    tabStrip.Bind(ItemsControl.ItemsProperty, new Binding("VisibleDockables"));
                    // Two-way, so clicking a tab writes the chosen dockable back to
                    // ActiveDockable, and a change made in the model moves the tab selection.
                    tabStrip.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("ActiveDockable") { Mode = BindingMode.TwoWay });
                    // The strip never takes keyboard focus.
                    tabStrip.Focusable = false;
                    // Tabs may draw outside the strip's bounds.
                    tabStrip.ClipToBounds = false;
                    var alignmentBinding = new Binding("Alignment");
                    alignmentBinding.Converter = (IValueConverter)new StaticResourceExtension("AlignmentConverter").ProvideValue(serviceProvider);
                    // The strip docks to the edge given by the converted Alignment. If the
                    // AlignmentConverter resource cannot be found, resolving it fails while the
                    // template is being built.
                    tabStrip.Bind(Avalonia.Controls.DockPanel.DockProperty, alignmentBinding);

                    var emptyStyle = new Style();
                    // When the strip has no items it is hidden, so an empty pin area takes no
                    // space.
                    emptyStyle.Selector = Selectors.Class(Selectors.OfType(null, typeof(TabStrip)), ":empty");
                    emptyStyle.Setters.Add(new Setter(Visual.IsVisibleProperty, false));
                    tabStrip.Styles.Add(emptyStyle);

                    var wrapPanelStyle = new Style();
                    // Matches the WrapPanel that is a direct child of the item presenter named
                    // PART_ItemsPresenter inside the TabStrip's template, so the tabs stack top to
                    // bottom instead of running sideways.
                    wrapPanelStyle.Selector = Selectors.OfType(Selectors.Child(Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.OfType(null, typeof(TabStrip))), typeof(ItemsPresenter)), "PART_ItemsPresenter")), typeof(WrapPanel));
                    wrapPanelStyle.Setters.Add(new Setter(WrapPanel.OrientationProperty, Orientation.Vertical));
                    tabStrip.Styles.Add(wrapPanelStyle);

                    var dockableTemplate = new DataTemplate();
                    dockableTemplate.DataType = typeof(Dock.Model.IDockable);
                    dockableTemplate.Content = (Func<IServiceProvider, object>)(provider => DragPinBuilder.Build(serviceProvider));
                    tabStrip.DataTemplates.Add(dockableTemplate);

                    var contentControl = new ContentControl();
                    // Added after the tab strip on purpose. A DockPanel lets its last child fill
                    // whatever space remains, so the expanded content takes the area beside the
                    // strip.
                    dockPanel.Children.Add(contentControl);
                    contentControl.Bind(ContentControl.ContentProperty, new Binding("ActiveDockable"));
                    // The selected dockable's content is shown only while IsExpanded is true. The
                    // tabs stay visible either way.
                    contentControl.Bind(Visual.IsVisibleProperty, new Binding("IsExpanded"));

                    return dockPanel;
                }

                internal class DragPinBuilder {
                    public static object Build(IServiceProvider serviceProvider) {
                        var stackPanel = new StackPanel();
                        stackPanel.Name = "DragPin";
                        // The title row is both a drag source and a drop target, so a pinned tab
                        // can be dragged out and other dockables can be dropped onto it.
                        DockProperties.SetIsDragArea(stackPanel, true);
                        DockProperties.SetIsDropArea(stackPanel, true);
                        stackPanel.Background = Brushes.Transparent;
                        stackPanel.Orientation = Orientation.Horizontal;
                        stackPanel.Spacing = 2;

                        var title = new TextBlock();
                        stackPanel.Children.Add(title);
                        title.Bind(TextBlock.TextProperty, new Binding("Title"));
                        title.Classes = Classes.Parse("drag");
                        title.Margin = new Thickness(2);

                        return stackPanel;
                    }
                }
            }
        }
    }
}
