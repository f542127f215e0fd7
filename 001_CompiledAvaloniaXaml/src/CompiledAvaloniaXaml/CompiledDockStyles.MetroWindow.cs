/*
 * Builds XML prefix lookup tables and a control tree for the MetroWindow markup whose address is
 * passed to the context. Two provider types each hold a table that maps the prefixes "", "x" and
 * "idc" to lists of CLR namespace and assembly pairs. Each provider creates one shared instance in
 * its static constructor. MetroWindowStylesBuilder.Build puts
 * MetroWindowNamespaceProvider.Singleton into a context and takes the root Styles object from the
 * caller's service provider when one is offered. It then assembles a Border holding a
 * VisualLayerManager holding a ContentPresenter, ties their properties to the templated control
 * through template bindings, and returns the Border.
 */
using System;
using System.Collections.Generic;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    partial class CompiledDockStyles {
        public partial class MetroWindowNamespaceProvider : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider {
            /// <summary>
            /// Builds a new table each time it runs. The static constructor uses it to make the
            /// shared instance, and any other construction gets its own separate table with equal
            /// content.
            /// </summary>
            public MetroWindowNamespaceProvider()
            {
                // Keys are the XML prefixes as written: the empty-string key holds most entries,
                // "x" maps to an empty list, and "idc" maps to one entry. The initializer uses the
                // indexer, so a repeated key would silently replace the earlier list instead of
                // throwing.
                _services = new Dictionary<string, IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>
                {
                    // The values are Lists, so entries keep the order written here. An entry is a
                    // namespace and assembly pair, not a namespace alone: Avalonia.Controls,
                    // Avalonia and Avalonia.Animation each appear twice in this list, paired with
                    // different assemblies.
                    [""] = new List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // First pairing of Avalonia.Animation, with the Avalonia.Animation
                            // assembly. A second pairing, with Avalonia.Visuals, comes near the
                            // end of this list.
                            ClrNamespace = @"Avalonia.Animation",
                            ClrAssemblyName = @"Avalonia.Animation"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Animation.Easings",
                            ClrAssemblyName = @"Avalonia.Animation"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Animation.Animators",
                            ClrAssemblyName = @"Avalonia.Animation"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Data.Converters",
                            ClrAssemblyName = @"Avalonia.Base"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // Avalonia is paired with Avalonia.Controls here. The last entry of
                            // this list pairs it again, with Avalonia.Visuals.
                            ClrNamespace = @"Avalonia",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Embedding",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Presenters",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Primitives",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Shapes",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Templates",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Notifications",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Input",
                            ClrAssemblyName = @"Avalonia.Input"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Input.GestureRecognizers",
                            ClrAssemblyName = @"Avalonia.Input"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Layout",
                            ClrAssemblyName = @"Avalonia.Layout"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // Avalonia.Data is paired with Avalonia.Markup here, while
                            // Avalonia.Data.Converters above is paired with Avalonia.Base. Each
                            // pair is an independent entry.
                            ClrNamespace = @"Avalonia.Data",
                            ClrAssemblyName = @"Avalonia.Markup"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Data",
                            ClrAssemblyName = @"Avalonia.Markup"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Xaml.MarkupExtensions",
                            ClrAssemblyName = @"Avalonia.Markup.Xaml"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Xaml.Styling",
                            ClrAssemblyName = @"Avalonia.Markup.Xaml"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Xaml.Templates",
                            ClrAssemblyName = @"Avalonia.Markup.Xaml"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // Second entry for Avalonia.Controls, this time with the
                            // Avalonia.Styling assembly. Removing either Avalonia.Controls line
                            // removes only that one pair from the list.
                            ClrNamespace = @"Avalonia.Controls",
                            ClrAssemblyName = @"Avalonia.Styling"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.LogicalTree",
                            ClrAssemblyName = @"Avalonia.Styling"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Styling",
                            ClrAssemblyName = @"Avalonia.Styling"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // Avalonia.Animation appears again, now tied to Avalonia.Visuals
                            // rather than the Avalonia.Animation assembly listed first.
                            ClrNamespace = @"Avalonia.Animation",
                            ClrAssemblyName = @"Avalonia.Visuals"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Media",
                            ClrAssemblyName = @"Avalonia.Visuals"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // Last of the 26 entries under the empty-string key.
                            ClrNamespace = @"Avalonia",
                            ClrAssemblyName = @"Avalonia.Visuals"
                        }
                        
                    }
                    ,
                    ["x"] = new List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                        
                    }
                    ,
                    ["idc"] = new List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                        // The "x" list just above is empty, so that prefix contributes no CLR
                        // namespaces from this table. "idc" has this single entry, pointing at
                        // Dock.Avalonia.Controls in the Dock.Avalonia assembly.
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Dock.Avalonia.Controls",
                            ClrAssemblyName = @"Dock.Avalonia"
                        }
                        
                    }
                    
                };
            }
            /// <summary>
            /// The single shared instance is created once, when the type is first used. Singleton
            /// is not reassigned anywhere.
            /// </summary>
            static MetroWindowNamespaceProvider()
            {
                // Calls the instance constructor once, so the full table exists before Singleton
                // is first read. Build depends on this when it passes Singleton to its context.
                Singleton = new MetroWindowNamespaceProvider();
            }
        }
        /// <summary>
        /// Has no fields and keeps no state between calls, so each Build call creates a new,
        /// independent control tree.
        /// </summary>
        private class MetroWindowStylesBuilder {
                        /// <summary>
                        /// serviceProvider may be null; its only use is guarded below.
                        /// </summary>
                        public static object Build(IServiceProvider serviceProvider)
        {
        // The context carries the namespace provider used to resolve prefixes, plus the URI of the
        // MetroWindow markup as its base. MetroWindowNamespaceProvider.Singleton is set by that
        // type's static constructor before it is read here.
        var context = new XamlIlContext.Context<Avalonia.Styling.Styles>(serviceProvider, new object[]{MetroWindowNamespaceProvider.Singleton}, "avares://Dock.Avalonia.Themes.Default/MetroWindow.xaml");
                // Holds what GetService returned, between the null check and the cast on the next
                // lines.
                object rootObjectProvider;
        // RootObject is set only when the provider is non-null and supplies an
        // IRootObjectProvider. Otherwise it is left unset. If that service's RootObject is not a
        // Styles, the cast throws InvalidCastException.
        if (serviceProvider != null && (rootObjectProvider = serviceProvider.GetService(typeof(Avalonia.Markup.Xaml.IRootObjectProvider))) != null)
        context.RootObject = (Avalonia.Styling.Styles)((Avalonia.Markup.Xaml.IRootObjectProvider)rootObjectProvider).RootObject;
        // The outermost control of the tree, and the object Build finally returns.
        var border = new Avalonia.Controls.Border();
        // IntermediateRoot is set before any child is added. The shown steps never reassign it, so
        // the value returned at the end is this Border.
        context.IntermediateRoot = border;
        ((System.ComponentModel.ISupportInitialize)border).BeginInit();
        // A TemplateBinding ties the Border's Background to the templated control's Background, so
        // setting Background on that control repaints this Border. No anchor is passed as the last
        // argument.
        Avalonia.AvaloniaObjectExtensions.Bind(border,
        Avalonia.Controls.Border.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue(), null);
        // Sits between the Border and the presenter. BeginInit runs on it before it becomes the
        // Border's child, matching the pattern used for each control here.
        var layerManager = new Avalonia.Controls.Primitives.VisualLayerManager();
        ((System.ComponentModel.ISupportInitialize)layerManager).BeginInit();
        // The layer manager is attached before the presenter is created, so the tree is linked
        // from the top down before the innermost properties are set.
        border.Child = layerManager;
        var presenter = new Avalonia.Controls.Presenters.ContentPresenter();
        ((System.ComponentModel.ISupportInitialize)presenter).BeginInit();
        layerManager.Child = presenter;
        // Sets the control's own Name. The next line registers the same literal in the context's
        // name scope, and changing one string without the other would leave the Name and the scope
        // entry out of step.
        presenter.Name = "PART_ContentPresenter";
        // Registration makes the presenter findable as PART_ContentPresenter by code that searches
        // this context's name scope, not just by walking the tree.
        context.AvaloniaNameScope.Register("PART_ContentPresenter", presenter);
        // ContentTemplate and Content follow the templated control's own values, so whatever is
        // assigned to that control's Content is what this presenter shows, using its template.
        Avalonia.AvaloniaObjectExtensions.Bind(presenter,
        Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentTemplateProperty).ProvideValue(), null);
        Avalonia.AvaloniaObjectExtensions.Bind(presenter,
        Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, new global::Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.ContentProperty).ProvideValue(), null);
        // The templated control's Padding becomes the presenter's Margin. For example, a Padding
        // of 8 leaves 8 units between the Border's edge and the content on each side, and the
        // Border's bound Background shows in that gap.
        Avalonia.AvaloniaObjectExtensions.Bind(presenter,
        Avalonia.Layout.Layoutable.MarginProperty, new global::Avalonia.Data.TemplateBinding(Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue(), null);
        // Content alignment is passed through on both axes, so the templated control decides where
        // content sits inside the presenter.
        Avalonia.AvaloniaObjectExtensions.Bind(presenter,
        Avalonia.Controls.Presenters.ContentPresenter.HorizontalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
        Avalonia.AvaloniaObjectExtensions.Bind(presenter,
        Avalonia.Controls.Presenters.ContentPresenter.VerticalContentAlignmentProperty, new global::Avalonia.Data.TemplateBinding(Avalonia.Controls.ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
        ((System.ComponentModel.ISupportInitialize)presenter).EndInit();
        ((System.ComponentModel.ISupportInitialize)layerManager).EndInit();
        ((System.ComponentModel.ISupportInitialize)border).EndInit();
        // The EndInit calls just above run in reverse of the BeginInit calls, presenter first and
        // Border last, so each child finishes initializing before its parent does. The Border is
        // returned typed only as object.
        return context.IntermediateRoot;
        }
        }
        
        
        /// <summary>
        /// Holds the same prefix table as MetroWindowNamespaceProvider. A change to one table does not
        /// carry over to the other.
        /// </summary>
        public class XmlNamespaceProvider2 : global::Avalonia.Markup.Xaml.XamlIl.Runtime.IAvaloniaXamlIlXmlNamespaceInfoProvider {
            /// <summary>
            /// Filled once by the instance constructor. Being internal, other code in this assembly
            /// can read the dictionary directly, without going through XmlNamespaces.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Assigned by the static constructor below. It is typed as the interface, so it can
            /// hold any provider, not only an XmlNamespaceProvider2.
            /// </summary>
            public static global::Avalonia.Markup.Xaml.XamlIl.Runtime.
                IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            /// <summary>
            /// Returns the same dictionary instance on every read, not a copy. Being virtual, a
            /// derived type may return a different table.
            /// </summary>
            public virtual IReadOnlyDictionary<string, IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces =>
                _services;
            /// <summary>
            /// Each construction allocates a new dictionary and new lists. The singleton made by
            /// the static constructor is just one such instance.
            /// </summary>
            public XmlNamespaceProvider2()
            {
                // Same three prefixes and the same entries, in the same order, as the table in
                // MetroWindowNamespaceProvider.
                _services = new Dictionary<string, IReadOnlyList<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>>
                {
                    // 26 entries again, written as Lists so their order is preserved as listed.
                    [""] = new List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Animation",
                            ClrAssemblyName = @"Avalonia.Animation"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Animation.Easings",
                            ClrAssemblyName = @"Avalonia.Animation"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Animation.Animators",
                            ClrAssemblyName = @"Avalonia.Animation"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Data.Converters",
                            ClrAssemblyName = @"Avalonia.Base"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Embedding",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Presenters",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Primitives",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Shapes",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Templates",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Controls.Notifications",
                            ClrAssemblyName = @"Avalonia.Controls"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Input",
                            ClrAssemblyName = @"Avalonia.Input"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Input.GestureRecognizers",
                            ClrAssemblyName = @"Avalonia.Input"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Layout",
                            ClrAssemblyName = @"Avalonia.Layout"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Data",
                            ClrAssemblyName = @"Avalonia.Markup"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Data",
                            ClrAssemblyName = @"Avalonia.Markup"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Xaml.MarkupExtensions",
                            ClrAssemblyName = @"Avalonia.Markup.Xaml"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Xaml.Styling",
                            ClrAssemblyName = @"Avalonia.Markup.Xaml"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Markup.Xaml.Templates",
                            ClrAssemblyName = @"Avalonia.Markup.Xaml"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            // As in the first table, Avalonia.Controls is listed a second time
                            // here, under the Avalonia.Styling assembly.
                            ClrNamespace = @"Avalonia.Controls",
                            ClrAssemblyName = @"Avalonia.Styling"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.LogicalTree",
                            ClrAssemblyName = @"Avalonia.Styling"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Styling",
                            ClrAssemblyName = @"Avalonia.Styling"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Animation",
                            ClrAssemblyName = @"Avalonia.Visuals"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia.Media",
                            ClrAssemblyName = @"Avalonia.Visuals"
                        }
                        ,
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Avalonia",
                            ClrAssemblyName = @"Avalonia.Visuals"
                        }
                        
                    }
                    ,
                    ["x"] = new List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                        
                    }
                    ,
                    ["idc"] = new List<global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo>
                    {
                        // The only mapping here outside the Avalonia assemblies. The "x" list just
                        // above it holds nothing.
                        new global::Avalonia.Markup.Xaml.XamlIl.Runtime.AvaloniaXamlIlXmlNamespaceInfo
                        {
                            ClrNamespace = @"Dock.Avalonia.Controls",
                            ClrAssemblyName = @"Dock.Avalonia"
                        }
                        
                    }
                    
                };
            }
            /// <summary>
            /// Runs once, before the first access to Singleton or the first instance. It stores a
            /// new provider whose constructor has already built the full table.
            /// </summary>
            static XmlNamespaceProvider2()
            {
                Singleton = new XmlNamespaceProvider2();
            }
        }
    }
}
