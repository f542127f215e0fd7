/*
 * Builds Avalonia style collections for the Dock controls in code, one Populate/Build pair per
 * theme, each tied to an avares resource URI. Each Populate method creates a fresh context whose
 * root is the target Styles. It creates Style objects with selectors and setters, adds them in
 * order, and completes the name scope. Template content is not built up front; a deferred factory
 * wraps a Build delegate together with the context. The shared rule is that every PushParent is
 * matched by a PopParent in reverse order, so the parent stack seen by markup extensions and
 * template factories matches the nesting of the objects.
 */
namespace CompiledAvaloniaXaml {
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal partial class CompiledDockStyles {
        /// <summary>
        /// Appends one style for DockControl to the given collection. Calling it twice on the same
        /// collection appends a second, independent style rather than replacing the first.
        /// </summary>
        public static void PopulateDockControlTheme(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles) {
            // The context gets the caller's service provider, a single extra service object and
            // the resource URI. It answers service queries made while values are converted or
            // provided below.
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { DockXmlNamespaceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DockControl.xaml");
            // Root and intermediate root both point at the caller's collection, so root lookups
            // during construction resolve to it rather than to a new object.
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // The parent stack mirrors nesting: styles, then style, then setter, then template.
            // Each object is pushed before its own children are assigned.
            context.PushParent(styles);
            var style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockControl));
            // These converters live in the style's own resource dictionary under fixed keys.
            // Resource lookups from a DockControl that this style matches can find them. The style
            // is new, so adding the keys cannot hit an existing entry.
            style.Resources.Add("OrientationConverter", new global::Dock.Avalonia.Converters.OrientationConverter());
            style.Resources.Add("AlignmentConverter", new global::Dock.Avalonia.Converters.AlignmentConverter());
            var templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            // The factory holds the build delegate and the context instead of building the control
            // tree now. Content is created when the template is applied to a control, which allows
            // separate trees for separate controls.
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(DockControlBuilders.Build, context);
            // Pops run in the reverse order of the pushes. After this line and the two below, only
            // the styles collection remains on the stack.
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            // The style is added only after its selector, resources and template setter are in
            // place.
            styles.Add(style);
            context.PopParent();
            // Completes the name scope as the last step, after every object has been created and
            // added.
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Convenience wrapper: creates an empty collection, fills it through the matching Populate
        /// method and returns it. Each call produces new style and converter instances.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildDockControlTheme(global::System.IServiceProvider serviceProvider) {
            var styles = new global::Avalonia.Styling.Styles();
            PopulateDockControlTheme(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Builds a single DockPanelSplitter style with one template setter, using object
        /// initializers. The parent stack is never pushed here, so the template factory captures
        /// the context with an empty parent stack.
        /// </summary>
        public static void PopulateDockPanelSplitterTheme(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles) {
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { DockNamespaceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DockPanelSplitter.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // OfType with a null previous selector matches controls of exactly this type, not
            // subclasses.
            var style = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockPanelSplitter)) };
            style.Setters.Add(new global::Avalonia.Styling.Setter()
            {
                Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate() { Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(DockPanelSplitterLoader.Build, context) }
            });
            styles.Add(style);
            context.AvaloniaNameScope.Complete();
        }

        public static global::Avalonia.Styling.Styles BuildDockPanelSplitterTheme(global::System.IServiceProvider serviceProvider) {
            var styles = new global::Avalonia.Styling.Styles();
            PopulateDockPanelSplitterTheme(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Same shape as the DockControl theme, with a DockTarget selector and no style resources.
        /// </summary>
        public static void PopulateDockTargetTheme(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles) {
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { DefaultNamespaceInfoProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DockTarget.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            var style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockTarget));
            var templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(DockTargetStylesBuilder.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        public static global::Avalonia.Styling.Styles BuildDockTargetTheme(global::System.IServiceProvider serviceProvider) {
            var styles = new global::Avalonia.Styling.Styles();
            PopulateDockTargetTheme(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Adds eight styles in a fixed order. Where two styles match the same element with equal
        /// selector weight, the one added later wins, so the floating and active variants must stay
        /// after the plain ones.
        /// </summary>
        public static void PopulateDockToolChromeTheme(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles) {
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { ServicesNamespaceInfoProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DockToolChrome.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);

            var chromeButtonStyle = new global::Avalonia.Styling.Style();
            context.PushParent(chromeButtonStyle);
            // Matches Button elements that carry the chromeButton style class.
            chromeButtonStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Avalonia.Controls.Button)), "chromeButton");
            // A four-value thickness reads left, top, right, bottom, so this gives a 2-unit left
            // margin and zero on the other sides.
            chromeButtonStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Layout.Layoutable.MarginProperty, Value = global::Avalonia.Thickness.Parse("2 0 0 0") });
            chromeButtonStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = global::Avalonia.Thickness.Parse("0") });
            chromeButtonStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, Value = global::Avalonia.Thickness.Parse("0") });
            var backgroundSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(backgroundSetter);
            backgroundSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty;
            // Named colour strings are parsed into a brush with the invariant culture, so the
            // result does not depend on the current culture. The context is passed in as the
            // converter's type descriptor context.
            backgroundSetter.Value = (global::Avalonia.Media.IBrush)new global::Avalonia.Media.BrushConverter().ConvertFrom(context, global::System.Globalization.CultureInfo.InvariantCulture, "Transparent");
            context.PopParent();
            chromeButtonStyle.Setters.Add(backgroundSetter);
            context.PopParent();
            styles.Add(chromeButtonStyle);

            var chromeStyle = new global::Avalonia.Styling.Style();
            context.PushParent(chromeStyle);
            // Main DockToolChrome style: zero border and padding, plus a template whose content is
            // built later by its delegate.
            chromeStyle.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome));
            chromeStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty, Value = global::Avalonia.Thickness.Parse("0") });
            chromeStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, Value = global::Avalonia.Thickness.Parse("0") });
            var templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(DockToolChromeTemplate.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            chromeStyle.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(chromeStyle);

            // Template() moves the match inside the DockToolChrome template, so the style reaches
            // only a Border named PART_Border in that template. A Border of the same name
            // elsewhere is not matched.
            var borderStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome))), typeof(global::Avalonia.Controls.Border)), "PART_Border") };
            // With left, top, right, bottom order this is a 1-unit border on three sides and none
            // on the bottom.
            borderStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Border.BorderThicknessProperty, Value = global::Avalonia.Thickness.Parse("1 1 1 0") });
            styles.Add(borderStyle);

            // The ":floating" pseudo-class narrows the match to chrome in that state. Since this
            // style comes after the plain border style, a floating chrome's border becomes 0
            // instead of 1 1 1 0.
            var floatingBorderStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome)), ":floating")), typeof(global::Avalonia.Controls.Border)), "PART_Border") };
            floatingBorderStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Avalonia.Controls.Border.BorderThicknessProperty, Value = global::Avalonia.Thickness.Parse("0") });
            styles.Add(floatingBorderStyle);

            var gripStyle = new global::Avalonia.Styling.Style();
            context.PushParent(gripStyle);
            // The grip is the Grid named PART_Grip inside the chrome's template, so
            // Panel.Background applies to it.
            gripStyle.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome))), typeof(global::Avalonia.Controls.Grid)), "PART_Grip");
            var gripBackgroundSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(gripBackgroundSetter);
            gripBackgroundSetter.Property = global::Avalonia.Controls.Panel.BackgroundProperty;
            // A dynamic resource looks up ThemeBackgroundBrush at run time from the element's
            // resource scope. It follows changes to that resource rather than capturing one brush
            // now.
            var gripBackground = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeBackgroundBrush");
            // The extension is told that it fills the setter's Value before ProvideValue runs. The
            // target is cleared right after, so later value conversions on the same context do not
            // see a stale target.
            context.ProvideTargetProperty = "Value";
            gripBackgroundSetter.Value = gripBackground.ProvideValue(context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            gripStyle.Setters.Add(gripBackgroundSetter);
            context.PopParent();
            styles.Add(gripStyle);

            var gripDragStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome))), typeof(global::Avalonia.Controls.Grid)), "PART_Grip") };
            // Marks the grip as a drag area for every DockToolChrome.
            gripDragStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Dock.Avalonia.DockProperties.IsDragAreaProperty, Value = true });
            styles.Add(gripDragStyle);

            var floatingGripStyle = new global::Avalonia.Styling.Style() { Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome)), ":floating")), typeof(global::Avalonia.Controls.Grid)), "PART_Grip") };
            // Added after the rule above with a matching selector plus ":floating", so a floating
            // chrome's grip ends up with IsDragArea false.
            floatingGripStyle.Setters.Add(new global::Avalonia.Styling.Setter() { Property = global::Dock.Avalonia.DockProperties.IsDragAreaProperty, Value = false });
            styles.Add(floatingGripStyle);

            var activeGripStyle = new global::Avalonia.Styling.Style();
            context.PushParent(activeGripStyle);
            // In the ":active" state the grip background switches to the accent brush and text
            // inside it turns WhiteSmoke. This style is added last, so its background wins over
            // the plain grip style.
            activeGripStyle.Selector = global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DockToolChrome)), ":active")), typeof(global::Avalonia.Controls.Grid)), "PART_Grip");
            var activeBackgroundSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(activeBackgroundSetter);
            activeBackgroundSetter.Property = global::Avalonia.Controls.Panel.BackgroundProperty;
            var activeBackground = new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("ThemeAccentBrush");
            context.ProvideTargetProperty = "Value";
            activeBackgroundSetter.Value = activeBackground.ProvideValue(context);
            context.ProvideTargetProperty = null;
            context.PopParent();
            activeGripStyle.Setters.Add(activeBackgroundSetter);
            var activeForegroundSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(activeForegroundSetter);
            // TextBlock's foreground property is set on the Grid. Text inside the grip picks up
            // the colour through property inheritance, as long as nothing closer sets its own
            // foreground.
            activeForegroundSetter.Property = global::Avalonia.Controls.TextBlock.ForegroundProperty;
            activeForegroundSetter.Value = (global::Avalonia.Media.IBrush)new global::Avalonia.Media.BrushConverter().ConvertFrom(context, global::System.Globalization.CultureInfo.InvariantCulture, "WhiteSmoke");
            context.PopParent();
            activeGripStyle.Setters.Add(activeForegroundSetter);
            context.PopParent();
            styles.Add(activeGripStyle);

            // Pops the styles collection that was pushed at the start, leaving the parent stack
            // empty before the name scope is completed.
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        public static global::Avalonia.Styling.Styles BuildDockToolChromeTheme(global::System.IServiceProvider serviceProvider) {
            var styles = new global::Avalonia.Styling.Styles();
            PopulateDockToolChromeTheme(serviceProvider, styles);
            return styles;
        }

        /// <summary>
        /// Same single-style pattern for DocumentControl, with its own URI and template build
        /// delegate.
        /// </summary>
        public static void PopulateDocumentControlTheme(global::System.IServiceProvider serviceProvider, global::Avalonia.Styling.Styles styles) {
            var context = new XamlIlContext.Context<global::Avalonia.Styling.Styles>(serviceProvider, new object[] { DocumentControlServiceProvider.Singleton }, "avares://Dock.Avalonia.Themes.Default/DocumentControl.xaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            context.PushParent(styles);
            var style = new global::Avalonia.Styling.Style();
            context.PushParent(style);
            style.Selector = global::Avalonia.Styling.Selectors.OfType(null, typeof(global::Dock.Avalonia.Controls.DocumentControl));
            var templateSetter = new global::Avalonia.Styling.Setter();
            context.PushParent(templateSetter);
            templateSetter.Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty;
            var template = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate();
            context.PushParent(template);
            template.Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV1(DocumentControlViews.Build, context);
            context.PopParent();
            templateSetter.Value = template;
            context.PopParent();
            style.Setters.Add(templateSetter);
            context.PopParent();
            styles.Add(style);
            context.PopParent();
            context.AvaloniaNameScope.Complete();
        }

        /// <summary>
        /// Returns a new collection holding only the DocumentControl style. Nothing is shared with
        /// collections from earlier calls.
        /// </summary>
        public static global::Avalonia.Styling.Styles BuildDocumentControlTheme(global::System.IServiceProvider serviceProvider) {
            var styles = new global::Avalonia.Styling.Styles();
            PopulateDocumentControlTheme(serviceProvider, styles);
            return styles;
        }
    }
}
