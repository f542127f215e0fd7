/*
 * Builds, at run time, the control trees and namespace tables behind the dock theme styles for
 * document tabs, host windows and dock controls. Each static Build method gets an optional service
 * provider and creates a XAML context tied to a namespace provider and a theme resource URI. If
 * the provider supplies a root object, that object becomes the context's Styles root. Each Build
 * then wraps every element it creates in BeginInit/EndInit, fills in properties and bindings, and
 * returns the root as object. The namespace providers map XML prefixes to lists of CLR namespace
 * and assembly pairs, exposed through shared Singleton instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using Dock.Avalonia;
using Dock.Avalonia.Controls;

namespace CompiledAvaloniaXaml
{
    internal partial class CompiledDockStyles
    {
        private partial class DocumentControlViews
        {
            /// <summary>
            /// Produces a bare WrapPanel with ClipToBounds turned off, so its children can draw
            /// past the panel's edges.
            /// </summary>
            internal class WrapPanelBuilder
            {
                /// <summary>
                /// Nothing is pushed on the context's parent stack here, because the panel gets no
                /// bindings or children that would need it.
                /// </summary>
                public static object Build(IServiceProvider serviceProvider)
                {
                    // The context carries the service provider, the namespace provider used to
                    // resolve type names and the base URI for resolving relative resources.
                    var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { DocumentControlNamespaceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DocumentControl.xaml");
                    // A null provider is allowed: the context then has no RootObject and the panel
                    // is still built.
                    if (serviceProvider != null)
                    {
                        // The root object is cast to Styles, so a root object of any other type
                        // throws InvalidCastException here.
                        var rootObjectProvider = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
                        if (rootObjectProvider != null)
                        {
                            context.RootObject = (Styles)rootObjectProvider.RootObject;
                        }
                    }
                    // IntermediateRoot is set before initialization starts, so services reached
                    // through the context can see the object under construction.
                    context.IntermediateRoot = new WrapPanel();
                    var panel = context.IntermediateRoot;
                    ((ISupportInitialize)panel).BeginInit();
                    ((Visual)panel).ClipToBounds = false;
                    ((ISupportInitialize)panel).EndInit();
                    // The panel is returned as object, so callers must cast it back.
                    return panel;
                }
            }

            /// <summary>
            /// Builds a horizontal tab strip item: a draggable, droppable panel holding the title,
            /// an unsaved-changes mark and a 14 by 14 close button.
            /// </summary>
            internal class DocumentControlBuilder
            {
                public static object Build(IServiceProvider serviceProvider)
                {
                    var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { DocumentControlNamespaceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DocumentControl.xaml");
                    if (serviceProvider != null)
                    {
                        var rootObjectProvider = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
                        if (rootObjectProvider != null)
                        {
                            context.RootObject = (Styles)rootObjectProvider.RootObject;
                        }
                    }
                    // The outer StackPanel becomes the root that is returned and the element
                    // registered as DragDocument.
                    context.IntermediateRoot = new StackPanel();
                    var root = context.IntermediateRoot;
                    ((ISupportInitialize)root).BeginInit();
                    var dragDocument = (StackPanel)root;
                    // Each PushParent here has a matching PopParent, five of each, so bindings
                    // made in between can find their parents; the last pop happens just before the
                    // root's EndInit.
                    context.PushParent(dragDocument);
                    dragDocument.Name = "DragDocument";
                    // Registering the name in the context's name scope lets other code look this
                    // panel up as DragDocument.
                    context.AvaloniaNameScope.Register("DragDocument", dragDocument);
                    // Both attached Dock flags are set on the same panel, so a tab can be dragged
                    // from it and dropped onto it.
                    DockProperties.SetIsDragArea(dragDocument, true);
                    DockProperties.SetIsDropArea(dragDocument, true);
                    // A Transparent brush, not a null one, makes the whole panel area hit-testable
                    // in Avalonia, so drags can start between the children.
                    dragDocument.Background = (IBrush)new BrushConverter().ConvertFrom(context, CultureInfo.InvariantCulture, "Transparent");
                    dragDocument.Orientation = Orientation.Horizontal;
                    // Spacing of 2 separates the header from the close button.
                    dragDocument.Spacing = 2d;

                    var header = new StackPanel();
                    ((ISupportInitialize)header).BeginInit();
                    // Each child is added to its parent before its own properties are set and
                    // before it is pushed, so that parent is in place when its bindings resolve.
                    dragDocument.Children.Add(header);
                    context.PushParent(header);
                    header.Orientation = Orientation.Horizontal;
                    header.Margin = Thickness.Parse("2");
                    // FontSize is set as an attached, inherited property on the header, so both
                    // TextBlocks inside it render at 12.
                    TextBlock.SetFontSize(header, 12d);

                    var title = new TextBlock();
                    ((ISupportInitialize)title).BeginInit();
                    header.Children.Add(title);
                    context.PushParent(title);
                    // The target property is set only around ProvideValue and then cleared, so
                    // later bindings never see a stale target.
                    context.ProvideTargetProperty = TextBlock.TextProperty;
                    var titleBinding = new BindingExtension("Title").ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    // Text follows the Title property of the inherited DataContext.
                    title.Bind(TextBlock.TextProperty, titleBinding, null);
                    context.PopParent();
                    ((ISupportInitialize)title).EndInit();

                    // A lone asterisk that shows only while the bound IsDirty value is true.
                    var dirtyMark = new TextBlock();
                    ((ISupportInitialize)dirtyMark).BeginInit();
                    header.Children.Add(dirtyMark);
                    context.PushParent(dirtyMark);
                    dirtyMark.Text = "*";
                    var dirtyBindingExtension = new BindingExtension("IsDirty");
                    // When the IsDirty path cannot be resolved, the string "False" is supplied to
                    // IsVisible instead.
                    dirtyBindingExtension.FallbackValue = "False";
                    context.ProvideTargetProperty = Visual.IsVisibleProperty;
                    var dirtyBinding = dirtyBindingExtension.ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    dirtyMark.Bind(Visual.IsVisibleProperty, dirtyBinding, null);
                    context.PopParent();
                    ((ISupportInitialize)dirtyMark).EndInit();

                    // Pops the header, which returns the parent stack to the drag panel before the
                    // close button is added beside the header.
                    context.PopParent();
                    ((ISupportInitialize)header).EndInit();

                    var closeButton = new Button();
                    ((ISupportInitialize)closeButton).BeginInit();
                    dragDocument.Children.Add(closeButton);
                    context.PushParent(closeButton);
                    // Height and width of 14 fix the button size; the zeroed padding, margin and
                    // border below leave that whole area for the icon.
                    closeButton.Height = 14d;
                    closeButton.Width = 14d;
                    context.ProvideTargetProperty = Button.CommandProperty;
                    // The command is found by walking Owner, then Factory, from the DataContext;
                    // if any step is null, the button gets no command.
                    var commandBinding = new BindingExtension("Owner.Factory.CloseDockable").ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    closeButton.Bind(Button.CommandProperty, commandBinding, null);
                    context.ProvideTargetProperty = Button.CommandParameterProperty;
                    // A binding with no path passes the DataContext itself, the dockable shown in
                    // this tab, as the command parameter.
                    var commandParameterBinding = new BindingExtension().ProvideValue(context);
                    context.ProvideTargetProperty = null;
                    closeButton.Bind(Button.CommandParameterProperty, commandParameterBinding, null);
                    // Classes.Parse replaces the button's class list with the single
                    // documentTabButton class.
                    closeButton.Classes = Classes.Parse("documentTabButton");

                    // Because this style is added to the button's own Styles, its Button selector
                    // matches the button itself as well as any Button inside it.
                    var buttonStyle = new Style { Selector = Selectors.OfType(null, typeof(Button)) };
                    buttonStyle.Setters.Add(new Setter { Property = TemplatedControl.BorderThicknessProperty, Value = Thickness.Parse("0") });
                    buttonStyle.Setters.Add(new Setter { Property = TemplatedControl.PaddingProperty, Value = Thickness.Parse("0") });
                    buttonStyle.Setters.Add(new Setter { Property = Layoutable.MarginProperty, Value = Thickness.Parse("0") });
                    closeButton.Styles.Add(buttonStyle);

                    var closeIcon = new Path();
                    ((ISupportInitialize)closeIcon).BeginInit();
                    // The Path becomes the button's content and is not pushed as a parent, because
                    // it has no bindings.
                    closeButton.Content = closeIcon;
                    closeIcon.Margin = Thickness.Parse("2");
                    // Uniform stretch scales the geometry to fit the space left after the 2-unit
                    // margin while keeping its aspect ratio.
                    closeIcon.Stretch = Stretch.Uniform;
                    closeIcon.UseLayoutRounding = false;
                    // Geometry.Parse turns the path-markup string into the icon's shape when this
                    // line runs.
                    closeIcon.Data = Geometry.Parse("M19,6.41L17.59,5L12,10.59L6.41,5L5,6.41L10.59,12L5,17.59L6.41,19L12,13.41L17.59,19L19,17.59L13.41,12L19,6.41Z");
                    ((ISupportInitialize)closeIcon).EndInit();

                    context.PopParent();
                    ((ISupportInitialize)closeButton).EndInit();
                    // Closes the stack opened for the drag panel, leaving the context's parent
                    // stack empty again.
                    context.PopParent();
                    ((ISupportInitialize)root).EndInit();
                    return root;
                }
            }
        }

        /// <summary>
        /// Answers prefix lookups: each XML prefix maps to the CLR namespaces and assemblies that
        /// are searched for a type name.
        /// </summary>
        public class XmlNamespaceProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// Holds the prefix table; the constructor fills it and it is then only read through
            /// XmlNamespaces.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Assigned once by the static constructor before any code can use the type.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
             => _services;

            public XmlNamespaceProvider()
            {
                // The dictionary is stored first and filled afterward; since the same instance is
                // kept, the entries added later are what callers see.
                var namespaces = new Dictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>>();
                _services = namespaces;

                var defaultNamespaces = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Animation" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation.Easings", ClrAssemblyName = "Avalonia.Animation" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation.Animators", ClrAssemblyName = "Avalonia.Animation" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Data.Converters", ClrAssemblyName = "Avalonia.Base" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Embedding", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Presenters", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Primitives", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Shapes", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Templates", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls.Notifications", ClrAssemblyName = "Avalonia.Controls" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Input", ClrAssemblyName = "Avalonia.Input" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Input.GestureRecognizers", ClrAssemblyName = "Avalonia.Input" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Layout", ClrAssemblyName = "Avalonia.Layout" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Data", ClrAssemblyName = "Avalonia.Markup" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Data", ClrAssemblyName = "Avalonia.Markup" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.MarkupExtensions", ClrAssemblyName = "Avalonia.Markup.Xaml" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.Styling", ClrAssemblyName = "Avalonia.Markup.Xaml" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Markup.Xaml.Templates", ClrAssemblyName = "Avalonia.Markup.Xaml" });
                // Some CLR namespaces appear more than once with different assemblies, such as
                // Avalonia.Controls and Avalonia; a lookup may search each listed pair in turn.
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Controls", ClrAssemblyName = "Avalonia.Styling" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.LogicalTree", ClrAssemblyName = "Avalonia.Styling" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Styling", ClrAssemblyName = "Avalonia.Styling" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Animation", ClrAssemblyName = "Avalonia.Visuals" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia.Media", ClrAssemblyName = "Avalonia.Visuals" });
                defaultNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Avalonia", ClrAssemblyName = "Avalonia.Visuals" });
                namespaces.Add("", defaultNamespaces);

                // The x prefix maps to an empty list, so no CLR namespace is searched for it.
                namespaces.Add("x", new List<AvaloniaXamlIlXmlNamespaceInfo>());

                var dockNamespaces = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                dockNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Dock.Avalonia", ClrAssemblyName = "Dock.Avalonia" });
                // Dictionary.Add throws on a duplicate key, so each prefix may be added only once;
                // id, idc and Dock are all distinct.
                namespaces.Add("id", dockNamespaces);

                var dockControlNamespaces = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                dockControlNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Dock.Avalonia.Controls", ClrAssemblyName = "Dock.Avalonia" });
                namespaces.Add("idc", dockControlNamespaces);

                var modelNamespaces = new List<AvaloniaXamlIlXmlNamespaceInfo>();
                modelNamespaces.Add(new AvaloniaXamlIlXmlNamespaceInfo { ClrNamespace = "Dock.Model", ClrAssemblyName = "Dock.Model" });
                namespaces.Add("Dock", modelNamespaces);
            }

            /// <summary>
            /// The static constructor runs once before the type is first used, so Singleton is
            /// never seen unset from outside.
            /// </summary>
            static XmlNamespaceProvider()
            {
                Singleton = new XmlNamespaceProvider();
            }
        }

        /// <summary>
        /// Builds a host window's template: a Border whose background follows the templated
        /// control, holding a VisualLayerManager that wraps the named content presenter.
        /// </summary>
        private class HostWindowBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // The context uses the shared XmlNamespaceProvider rather than the document
                // control's provider.
                var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { XmlNamespaceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/HostWindow.xaml");
                if (serviceProvider != null)
                {
                    var rootObjectProvider = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
                    if (rootObjectProvider != null)
                    {
                        context.RootObject = (Styles)rootObjectProvider.RootObject;
                    }
                }
                context.IntermediateRoot = new Border();
                var root = context.IntermediateRoot;
                ((ISupportInitialize)root).BeginInit();
                var border = (Border)root;
                // TemplateBinding.ProvideValue takes no context, so this builder never pushes
                // parents; bindings resolve against the templated parent at run time.
                border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty).ProvideValue(), null);

                // Placing a VisualLayerManager between the border and the presenter gives the
                // window's content the layers that overlays and adorners use.
                var layerManager = new VisualLayerManager();
                ((ISupportInitialize)layerManager).BeginInit();
                border.Child = layerManager;

                var contentPresenter = new ContentPresenter();
                ((ISupportInitialize)contentPresenter).BeginInit();
                layerManager.Child = contentPresenter;
                contentPresenter.Name = "PART_ContentPresenter";
                // The PART_ prefix follows Avalonia's template-part convention; the owning control
                // finds the presenter by this registered name.
                context.AvaloniaNameScope.Register("PART_ContentPresenter", contentPresenter);
                contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty).ProvideValue(), null);
                contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty).ProvideValue(), null);
                // The control's Padding becomes the presenter's Margin, so a padding of 4 insets
                // the content by 4 on each side.
                contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty).ProvideValue(), null);
                contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty).ProvideValue(), null);
                contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty).ProvideValue(), null);
                ((ISupportInitialize)contentPresenter).EndInit();

                ((ISupportInitialize)layerManager).EndInit();
                ((ISupportInitialize)root).EndInit();
                return root;
            }
        }

        /// <summary>
        /// Builds a DockControl whose Layout follows the DataContext itself.
        /// </summary>
        private class DockControlBuilder
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                // The context is created with the host window's resource URI.
                var context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { XmlNamespaceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/HostWindow.xaml");
                if (serviceProvider != null)
                {
                    var rootObjectProvider = (IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider));
                    if (rootObjectProvider != null)
                    {
                        context.RootObject = (Styles)rootObjectProvider.RootObject;
                    }
                }
                context.IntermediateRoot = new DockControl();
                var root = context.IntermediateRoot;
                ((ISupportInitialize)root).BeginInit();
                var dockControl = (DockControl)root;
                // The control is pushed only while its binding is created, then popped, so the
                // stack is empty again at EndInit.
                context.PushParent(dockControl);
                context.ProvideTargetProperty = DockControl.LayoutProperty;
                // An empty binding has no path, so Layout receives the whole DataContext object
                // rather than one of its properties.
                var layoutBinding = new BindingExtension().ProvideValue(context);
                context.ProvideTargetProperty = null;
                dockControl.Bind(DockControl.LayoutProperty, layoutBinding, null);
                context.PopParent();
                ((ISupportInitialize)root).EndInit();
                return root;
            }
        }

        public partial class MetroWindowNamespaceProvider : IAvaloniaXamlIlXmlNamespaceInfoProvider
        {
            /// <summary>
            /// XmlNamespaces returns whatever this field holds.
            /// </summary>
            internal IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> _services;
            /// <summary>
            /// Shared instance exposed through the provider interface.
            /// </summary>
            public static IAvaloniaXamlIlXmlNamespaceInfoProvider Singleton;

            public virtual IReadOnlyDictionary<string, IReadOnlyList<AvaloniaXamlIlXmlNamespaceInfo>> XmlNamespaces
             => _services;
        }
    }
}
