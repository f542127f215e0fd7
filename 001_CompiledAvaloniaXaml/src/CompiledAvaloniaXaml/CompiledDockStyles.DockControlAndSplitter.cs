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
            internal class DockControlBuilder
            {
                /// <summary>
                /// Builds a fresh DockPanel tree on every call. Callers never share instances.
                /// </summary>
                static public object Build(IServiceProvider _)
                {
                    var __context = new XamlIlContext.Context<Avalonia.Styling.Styles>(_, 
                        new object[]
                        {
                            DockXmlNamespaceProvider.Singleton
                        }, "avares://Dock.Avalonia.Themes.Default/DockControl.xaml");
                    {
                        // Without a service provider, or one lacking a root object, RootObject
                        // stays unset and the tree is still built and returned.
                        var rootObjectProvider = (Avalonia.Markup.Xaml.IRootObjectProvider)_?.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                        if (rootObjectProvider != null)
                            __context.RootObject = (Avalonia.Styling.Styles)rootObjectProvider.RootObject;
                    }
                    __context.IntermediateRoot = new Avalonia.Controls.DockPanel();
                    var __inner0 = (Avalonia.Controls.DockPanel)__context.IntermediateRoot;
                    // BeginInit and EndInit bracket all child setup and must stay paired. Each
                    // child is added and bound inside its own init block before the root's
                    // EndInit.
                    __inner0.BeginInit();
                    // The parent stack must be popped once for every push, so that nested
                    // providers see the correct parent.
                    __context.PushParent(__inner0);
                    // The name is registered in the name scope so other code can look the root up
                    // as "DropRoot". Renaming it here without the lookups breaks them.
                    __inner0.Name = "DropRoot";
                    __context.AvaloniaNameScope.Register("DropRoot", __inner0);
                    // The root is explicitly marked as not a drop area.
                    Dock.Avalonia.DockProperties.SetIsDropArea(__inner0, false);
                    ((Avalonia.Controls.Panel)__inner0).Background = (Avalonia.Media.IBrush)new Avalonia.Media.BrushConverter().ConvertFrom(__context, CultureInfo.InvariantCulture, "Transparent");
                    // Children are docked in the order they are added. Top and Bottom come first,
                    // so they span the full width, and Left and Right fit between them. Reordering
                    // these blocks changes which edge slots take the corners.
                    var __1 = new Avalonia.Controls.ContentControl();
                    __1.BeginInit();
                    __inner0.Children.Add(__1);
                        var __inner1 = __1;
                        __context.PushParent(__inner1);
                            // The target property is set only while the binding is provided, so
                            // the extension knows which property it feeds. It is cleared
                            // afterwards so the next value is not resolved against a stale target.
                            __context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            // These bindings resolve against the DataContext, which must expose
                            // Top, Bottom, Left, Right, VisibleDockables and ActiveDockable. A
                            // missing property leaves that slot or list empty rather than throwing
                            // here.
                            var __binding1 = new BindingExtension("Top").ProvideValue(__context);
                            __context.ProvideTargetProperty = null;
                            __inner1.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, __binding1);
                            global::Avalonia.Controls.DockPanel.SetDock(__inner1, global::Avalonia.Controls.Dock.Top);
                        __context.PopParent();
                    __1.EndInit();
                    var __2 = new Avalonia.Controls.ContentControl();
                    __2.BeginInit();
                    __inner0.Children.Add(__2);
                        var __inner2 = __2;
                        __context.PushParent(__inner2);
                            __context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var __binding2 = new BindingExtension("Bottom").ProvideValue(__context);
                            __context.ProvideTargetProperty = null;
                            __inner2.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, __binding2);
                            global::Avalonia.Controls.DockPanel.SetDock(__inner2, global::Avalonia.Controls.Dock.Bottom);
                        __context.PopParent();
                    __2.EndInit();
                    var __3 = new Avalonia.Controls.ContentControl();
                    __3.BeginInit();
                    __inner0.Children.Add(__3);
                        var __inner3 = __3;
                        __context.PushParent(__inner3);
                            __context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var __binding3 = new BindingExtension("Left").ProvideValue(__context);
                            __context.ProvideTargetProperty = null;
                            __inner3.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, __binding3);
                            global::Avalonia.Controls.DockPanel.SetDock(__inner3, global::Avalonia.Controls.Dock.Left);
                        __context.PopParent();
                    __3.EndInit();
                    var __4 = new Avalonia.Controls.ContentControl();
                    __4.BeginInit();
                    __inner0.Children.Add(__4);
                        var __inner4 = __4;
                        __context.PushParent(__inner4);
                            __context.ProvideTargetProperty = global::Avalonia.Controls.ContentControl.ContentProperty;
                            var __binding4 = new BindingExtension("Right").ProvideValue(__context);
                            __context.ProvideTargetProperty = null;
                            __inner4.Bind(global::Avalonia.Controls.ContentControl.ContentProperty, __binding4);
                            global::Avalonia.Controls.DockPanel.SetDock(__inner4, global::Avalonia.Controls.Dock.Right);
                        __context.PopParent();
                    __4.EndInit();
                    // The carousel is added last because DockPanel gives its last child the space
                    // left after the four edge slots. Moving it earlier would dock it to an edge
                    // and leave a slot filling the centre.
                    var __5 = new Avalonia.Controls.Carousel();
                    __5.BeginInit();
                    __inner0.Children.Add(__5);
                        var __inner5 = __5;
                        __context.PushParent(__inner5);
                            __context.ProvideTargetProperty = global::Avalonia.Controls.ItemsControl.ItemsProperty;
                            var __binding5 = new BindingExtension("VisibleDockables").ProvideValue(__context);
                            __context.ProvideTargetProperty = null;
                            __inner5.Bind(global::Avalonia.Controls.ItemsControl.ItemsProperty, __binding5);
                            __context.ProvideTargetProperty = global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty;
                            // TwoWay lets a selection change inside the carousel write back to
                            // ActiveDockable, in addition to following it. If this were one-way,
                            // the control and the model could show different active items.
                            var __binding6 = new BindingExtension("ActiveDockable") { Mode = BindingMode.TwoWay }.ProvideValue(__context);
                            __context.ProvideTargetProperty = null;
                            __inner5.Bind(global::Avalonia.Controls.Primitives.SelectingItemsControl.SelectedItemProperty, __binding6);
                            // The carousel keeps every visible dockable realized rather than
                            // recreating item views on each switch, so content state survives when
                            // the active item changes.
                            __inner5.IsVirtualized = false;
                        __context.PopParent();
                    __5.EndInit();
                    __context.PopParent();
                    __inner0.EndInit();
                    return __context.IntermediateRoot;
                }
            }
        }

        /// <summary>
        /// Maps XAML prefixes to CLR namespaces. The empty prefix covers the core Avalonia
        /// namespaces across their assemblies, "x" maps to nothing, and "idc" maps to the dock
        /// controls.
        /// </summary>
        public class DockNamespaceProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// One shared instance serves every context created here.
            /// </summary>
            static public IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton = new DockNamespaceProvider();
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>{{"", new[]{new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals"}, new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals"}}}, {"x", new AvaloniaXamlIlXmlNamespaceInfo[0]}, {"idc", new[]{new AvaloniaXamlIlXmlNamespaceInfo{ClrNamespace = "Dock.Avalonia.Controls", ClrAssemblyName = "Dock.Avalonia"}}}}
                        ;
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
        }

        /// <summary>
        /// Builds the splitter's look as a single Border with no content.
        /// </summary>
        private class DockPanelSplitterLoader
        {
            /// <summary>
            /// Each call returns a new Border. Its look comes entirely from the control it
            /// templates.
            /// </summary>
            static public object Build(IServiceProvider _)
            {
                var __context = new XamlIlContext.Context<Avalonia.Styling.Styles>(_, 
                    new object[]
                    {
                        DockNamespaceProvider.Singleton
                    }, "avares://Dock.Avalonia.Themes.Default/DockPanelSplitter.xaml");
                {
                    var rootObjectProvider = (Avalonia.Markup.Xaml.IRootObjectProvider)_?.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider));
                    if (rootObjectProvider != null)
                        __context.RootObject = (Avalonia.Styling.Styles)rootObjectProvider.RootObject;
                }
                {
                    // The Border is the whole visual. Sizing and dragging are left to the
                    // templated splitter itself.
                    __context.IntermediateRoot = new Avalonia.Controls.Border();
                    var __border = (Avalonia.Controls.Border)__context.IntermediateRoot;
                    __border.BeginInit();
                        // TemplateBinding only resolves inside a control template. Background,
                        // border brush and thickness follow whatever is set on the splitter, so
                        // restyling the splitter needs no change here.
                        __border.Bind(global::Avalonia.Controls.Border.BackgroundProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                        __border.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                        __border.Bind(global::Avalonia.Controls.Border.BorderThicknessProperty, new Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                    __border.EndInit();
                    return __context.IntermediateRoot;
                }
            }
        }

        public partial class DefaultNamespaceInfoProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// This instance is read by contexts in the same way as
            /// DockNamespaceProvider.Singleton.
            /// </summary>
            static public IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces => _services;
        }
    }
}
