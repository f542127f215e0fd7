/*
 * Builds two control trees for dock themes in code and supplies a table that maps XML prefixes to
 * CLR namespaces. RootDockBuilder.Build creates a DockPanel named DropRoot with four edge
 * ContentControls and a Carousel, each bound by path to a property of the data context.
 * DockPanelSplitterLoader.Build creates a Border whose brush and thickness follow the templated
 * parent. Both methods follow the same order: create a context with a namespace provider and a
 * resource path, adopt the root object from the service provider if one is offered, build the tree
 * between BeginInit and EndInit, and return the context's intermediate root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Data.Core.Plugins;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media.Immutable;
using Avalonia.Styling;


namespace CompiledAvaloniaXaml
{
    partial class CompiledDockStyles
    {
        private partial class DockControlBuilders
        {
            /// <summary>
            /// Holds only a static factory and keeps no state between calls, so every Build call
            /// returns a new, independent tree.
            /// </summary>
            internal class RootDockBuilder
            {
                /// <summary>
                /// Returns the DockPanel as object; its children get their content from bindings,
                /// so the panel shows nothing until a data context with the bound properties
                /// reaches it.
                /// </summary>
                static public object Build(IServiceProvider serviceProvider)
                {
                    // The context carries the namespace provider and the resource path for this
                    // tree, plus the parent stack and name scope that the later steps use.
                    var context = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, 
                        new object[]
                        {
                            DockXmlNamespaceProvider.Singleton
                        }, "avares://Dock.Avalonia.Themes.Default/DockControl.xaml");
                    {
                        // The null-conditional call allows a null serviceProvider; in that case,
                        // or when no root provider is offered, RootObject is left unset. A root
                        // object that is not a Styles makes the cast throw.
                        var rootObjectProvider = (Avalonia.Markup.Xaml.IRootObjectProvider)serviceProvider?.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                        if (rootObjectProvider != null)
                            context.RootObject = (Avalonia.Styling.Styles)rootObjectProvider.RootObject;
                    }
                    // The panel is stored as the intermediate root first, so the value returned at
                    // the end is the same object the rest of the method fills in.
                    context.IntermediateRoot = new Avalonia.Controls.DockPanel();
                    var dropRoot = (Avalonia.Controls.DockPanel)context.IntermediateRoot;
                    // BeginInit defers initialization work until the matching EndInit near the
                    // end. PushParent puts the panel on the context's parent stack so bindings
                    // created for its children can resolve against it.
                    dropRoot.BeginInit();
                    context.PushParent(dropRoot);
                    dropRoot.Name = "DropRoot";
                    // Registering the name in the context's name scope lets name lookups in this
                    // scope find the panel. Setting Name on its own does not register it.
                    context.AvaloniaNameScope.Register("DropRoot", dropRoot);
                    Dock.Avalonia.DockProperties.SetIsDropArea(dropRoot, false);
                    // The string is converted through BrushConverter. A transparent brush keeps
                    // the panel hit-testable in Avalonia, while a null Background would let
                    // pointer input pass through empty areas.
                    dropRoot.Background = (Avalonia.Media.IBrush)new Avalonia.Media.BrushConverter().ConvertFrom(context, CultureInfo.InvariantCulture, "Transparent");
                    var top = new Avalonia.Controls.ContentControl();
                    top.BeginInit();
                    // Each child is added before its bindings are created. The order of adding
                    // matters to DockPanel: Top and Bottom come first, so they span the full
                    // width, and Left and Right then share the height left between them.
                    dropRoot.Children.Add(top);
                        context.PushParent(top);
                            // The target property is set only while ProvideValue runs and is
                            // cleared right after, so the next extension never sees a stale
                            // target.
                            context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var topBinding = new BindingExtension("Top").ProvideValue(context);
                            context.ProvideTargetProperty = null;
                            top.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, topBinding);
                            // SetDock is an attached property read by the parent DockPanel. The
                            // same push, bind, dock, pop sequence repeats below for Bottom, Left
                            // and Right.
                            global::Avalonia.Controls.DockPanel.SetDock(top, global::Avalonia.Controls.Dock.Top);
                        // Each PopParent matches the PushParent for the same child, so the stack
                        // again has only the panel on top before the next sibling is built.
                        context.PopParent();
                    top.EndInit();
                    var bottom = new Avalonia.Controls.ContentControl();
                    bottom.BeginInit();
                    dropRoot.Children.Add(bottom);
                        context.PushParent(bottom);
                            context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var bottomBinding = new BindingExtension("Bottom").ProvideValue(context);
                            context.ProvideTargetProperty = null;
                            bottom.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, bottomBinding);
                            global::Avalonia.Controls.DockPanel.SetDock(bottom, global::Avalonia.Controls.Dock.Bottom);
                        context.PopParent();
                    bottom.EndInit();
                    var left = new Avalonia.Controls.ContentControl();
                    left.BeginInit();
                    dropRoot.Children.Add(left);
                        context.PushParent(left);
                            context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var leftBinding = new BindingExtension("Left").ProvideValue(context);
                            context.ProvideTargetProperty = null;
                            left.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, leftBinding);
                            global::Avalonia.Controls.DockPanel.SetDock(left, global::Avalonia.Controls.Dock.Left);
                        context.PopParent();
                    left.EndInit();
                    var right = new Avalonia.Controls.ContentControl();
                    right.BeginInit();
                    dropRoot.Children.Add(right);
                        context.PushParent(right);
                            context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var rightBinding = new BindingExtension("Right").ProvideValue(context);
                            context.ProvideTargetProperty = null;
                            right.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, rightBinding);
                            global::Avalonia.Controls.DockPanel.SetDock(right, global::Avalonia.Controls.Dock.Right);
                        context.PopParent();
                    right.EndInit();
                    // The carousel is added last and gets no Dock value, so with DockPanel's
                    // default last-child fill it takes the centre space left by the four edge
                    // controls.
                    var carousel = new Avalonia.Controls.Carousel();
                    carousel.BeginInit();
                    dropRoot.Children.Add(carousel);
                        context.PushParent(carousel);
                            context.ProvideTargetProperty = global::Avalonia.Controls.ItemsControl.ItemsProperty;
                            var itemsBinding = new BindingExtension("VisibleDockables").ProvideValue(context);
                            context.ProvideTargetProperty = null;
                            carousel.Bind(global::Avalonia.Controls.ItemsControl.ItemsProperty, itemsBinding);
                            context.ProvideTargetProperty = global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty;
                            // TwoWay lets a selection change in the carousel write back to
                            // ActiveDockable, and lets a change to ActiveDockable move the
                            // carousel.
                            var activeDockableBinding = new BindingExtension("ActiveDockable") { Mode = BindingMode.TwoWay }.ProvideValue(context);
                            context.ProvideTargetProperty = null;
                            carousel.Bind(global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty, activeDockableBinding);
                            // Virtualization is turned off, so item containers are not created
                            // only for the selected item.
                            carousel.IsVirtualized = false;
                        context.PopParent();
                    carousel.EndInit();
                    // This pop matches the PushParent of the panel, so the context's parent stack
                    // is back to how it was at the start.
                    context.PopParent();
                    dropRoot.EndInit();
                    return context.IntermediateRoot;
                }
            }
        }

        /// <summary>
        /// Maps XML prefixes to the CLR namespaces and assemblies they stand for.
        /// DockPanelSplitterLoader passes this provider to its context.
        /// </summary>
        public class DockNamespaceProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// One shared instance is created when the type initializes. The field is public,
            /// static and not readonly, so code can replace it.
            /// </summary>
            static public IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new DockNamespaceProvider();
            /// <summary>
            /// The default prefix lists several namespaces under more than one assembly, for
            /// example Avalonia.Controls and Avalonia. The x prefix maps to an empty list, and idc
            /// maps to a single namespace.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>{{"", new[]{new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals"}}}, {"x", new AvaloniaXamlIlXmlNamespaceInfo[0]}, {"idc", new[]{new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Dock.Avalonia.Controls", ClrAssemblyName = "Dock.Avalonia"}}}}
                        ;
            /// <summary>
            /// Returns the stored dictionary itself, with no copy. It is virtual, so a subclass can
            /// return a different table.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
        }

        /// <summary>
        /// Builds the visual for a splitter template: a single Border with no children, so no
        /// parent needs to be pushed.
        /// </summary>
        private class DockPanelSplitterLoader
        {
            static public object Build(IServiceProvider serviceProvider)
            {
                // The context here only carries the namespace provider and resource path and
                // receives the root object. The border is built without using it further.
                var context = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, 
                    new object[]
                    {
                        DockNamespaceProvider.Singleton
                    }, "avares://Dock.Avalonia.Themes.Default/DockPanelSplitter.xaml");
                {
                    var rootObjectProvider = (Avalonia.Markup.Xaml.IRootObjectProvider)serviceProvider?.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (rootObjectProvider != null)
                        context.RootObject = (Avalonia.Styling.Styles)rootObjectProvider.RootObject;
                }
                {
                    context.IntermediateRoot = new Avalonia.Controls.Border();
                    var border = (Avalonia.Controls.Border)context.IntermediateRoot;
                    border.BeginInit();
                        // Each TemplateBinding links a Border property to the matching property of
                        // the control that owns the template. Changing Background, BorderBrush or
                        // BorderThickness on that control updates the border.
                        border.Bind(global::Avalonia.Controls.Border.BackgroundProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                        border.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                        border.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                    border.EndInit();
                    return context.IntermediateRoot;
                }
            }
        }

        public partial class DefaultNamespaceInfoProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// The provider instance exposed to other code through this static field.
            /// </summary>
            static public IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Exposes whatever dictionary is currently held in _services.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
        }
    }
}
