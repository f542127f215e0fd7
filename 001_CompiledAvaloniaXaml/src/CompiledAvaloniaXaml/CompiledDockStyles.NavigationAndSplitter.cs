/*
 * Builds two control trees in code and returns each as an object for a caller to use as content.
 * The navigation builder lays out a seven-column grid of buttons and one text box, with most
 * values bound by path against whatever DataContext the grid inherits. Its Navigate button reads
 * its parameter from the text box. The splitter builder returns a border that mirrors visual
 * properties from its templated parent.
 */
namespace CompiledAvaloniaXaml
{
    using System;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Data;
    using Avalonia.Input;

    internal partial class CompiledDockStyles
    {
        private class NavigationControlBuilder
        {
            internal static object Build(IServiceProvider serviceProvider)
            {
                var grid = new Grid();
                // Columns 0–2 and 4–6 size to their buttons. The star column 3 takes all remaining
                // width, so the text box stretches while the buttons keep their natural size.
                grid.ColumnDefinitions = ColumnDefinitions.Parse("Auto,Auto,Auto,*,Auto,Auto,Auto");

                var backButton = new Button { Content = "Back" };
                // These bindings set no Source, so "GoBack" and "CanGoBack" resolve against the
                // inherited DataContext.
                backButton.Bind(Button.CommandProperty, new Binding("GoBack"));
                backButton.Bind(InputElement.IsEnabledProperty, new Binding("CanGoBack"));
                Grid.SetColumn(backButton, 0);
                grid.Children.Add(backButton);

                var forwardButton = new Button { Content = "Forward" };
                forwardButton.Bind(Button.CommandProperty, new Binding("GoForward"));
                forwardButton.Bind(InputElement.IsEnabledProperty, new Binding("CanGoForward"));
                Grid.SetColumn(forwardButton, 1);
                grid.Children.Add(forwardButton);

                var homeButton = new Button { Content = "Home" };
                homeButton.Bind(Button.CommandProperty, new Binding("Navigate"));
                // Home calls the same Navigate command as column 4, but passes the DataContext's
                // DefaultDockable instead of typed text.
                homeButton.Bind(Button.CommandParameterProperty, new Binding("DefaultDockable"));
                Grid.SetColumn(homeButton, 2);
                grid.Children.Add(homeButton);

                var idTextBox = new TextBox { Name = "Id", Text = "" };
                // If serviceProvider is null or yields no INameScope, the text box is not
                // registered under "Id", but it is still added to the grid.
                var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;
                nameScope?.Register("Id", idTextBox);
                Grid.SetColumn(idTextBox, 3);
                grid.Children.Add(idTextBox);

                var navigateButton = new Button { Content = "Navigate" };
                navigateButton.Bind(Button.CommandProperty, new Binding("Navigate"));
                // The parameter is the text box's current Text, not a DataContext value.
                navigateButton.Bind(Button.CommandParameterProperty, new Binding("Text") { Source = idTextBox });
                Grid.SetColumn(navigateButton, 4);
                grid.Children.Add(navigateButton);

                var showWindowsButton = new Button { Content = "ShowWindows" };
                // The command is looked up through ActiveDockable, so it resolves only while that
                // property holds an object.
                showWindowsButton.Bind(Button.CommandProperty, new Binding("ActiveDockable.ShowWindows"));
                Grid.SetColumn(showWindowsButton, 5);
                grid.Children.Add(showWindowsButton);

                var exitWindowsButton = new Button { Content = "ExitWindows" };
                exitWindowsButton.Bind(Button.CommandProperty, new Binding("ActiveDockable.ExitWindows"));
                Grid.SetColumn(exitWindowsButton, 6);
                grid.Children.Add(exitWindowsButton);

                return grid;
            }
        }

        private class ProportionalSplitterBuilder
        {
            internal static object Build(IServiceProvider serviceProvider)
            {
                var border = new Border();
                // TemplateBinding reads from the templated parent, so the border takes its
                // Background, BorderBrush and BorderThickness from the control being templated.
                IBinding backgroundBinding = new TemplateBinding(TemplatedControl.BackgroundProperty);
                border.Bind(Border.BackgroundProperty, backgroundBinding);
                IBinding borderBrushBinding = new TemplateBinding(TemplatedControl.BorderBrushProperty);
                border.Bind(Border.BorderBrushProperty, borderBrushBinding);
                IBinding borderThicknessBinding = new TemplateBinding(TemplatedControl.BorderThicknessProperty);
                border.Bind(Border.BorderThicknessProperty, borderThicknessBinding);
                return border;
            }
        }
    }
}
