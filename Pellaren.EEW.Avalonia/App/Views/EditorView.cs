/*
 * Builds an Avalonia editor view in code. A root grid holds a start button and a scroll viewer,
 * bound to IsEnabled and its negation so that only one of them shows. Inside the scroll viewer, a
 * grid holds a button bound to LaunchDebuggerCommand and a multi-line text box bound to
 * HotReloadPaths. Captions go through ApplyLocalized, and sizes and strings come from Number and
 * Text, which read a shared chunk by offset, length and key.
 */
using System;
using App.Serialization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Material.Styles.Assists;

namespace App.Views {
    /// <summary>
    /// Built in code rather than loaded from markup; the DataContext is expected to expose ToggleEnabledCommand,
    /// IsEnabled, LaunchDebuggerCommand and HotReloadPaths, which the bindings below resolve by path.
    /// </summary>
    internal sealed class EditorView : UserControl {
        public EditorView() {
            // Passes true so that Populate runs; calling InitializeComponent(false) would leave
            // the view with no content.
            InitializeComponent(true);
        }

        public void InitializeComponent(bool loadXaml = true) {
            if (loadXaml) {
                Populate(XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null), this);
            }
        }

        /// <summary>
        /// The services provider is handed to each LocalizeExtension. The name scope is attached
        /// and completed only after all children have been added.
        /// </summary>
        private static void Populate(IServiceProvider services, EditorView view) {
            var root = new Grid();
            view.Content = root;
            // Neither child sets a row, so both sit in this single Auto row, overlapping, and
            // their visibility bindings decide which one is seen.
            root.RowDefinitions = new RowDefinitions {
                new RowDefinition(GridLength.Auto),
            };

            var startButton = new Button {
                Margin = new Thickness(Number(552, 140, -1288212568), Number(560, 140, -1288212568), Number(568, 140, -1288212568), Number(576, 140, -1288212568)),
            };
            root.Children.Add(startButton);
            ApplyLocalized(services, startButton, ContentControl.ContentProperty, Text(528, 22, 134, -584038742));
            startButton.Bind(Button.CommandProperty, new Binding("ToggleEnabledCommand"));
            // The "!" negates IsEnabled, so exactly one of this button and the scroll viewer is shown
            // at a time; both sit in the root grid's single row.
            startButton.Bind(Visual.IsVisibleProperty, new Binding("!IsEnabled"));

            var scrollViewer = new ScrollViewer();
            root.Children.Add(scrollViewer);
            scrollViewer.Bind(Visual.IsVisibleProperty, new Binding("IsEnabled"));

            var panel = new Grid();
            scrollViewer.Content = panel;
            // The second column is star-sized with a weight read by Number, while the first is
            // sized to its content.
            panel.ColumnDefinitions = new ColumnDefinitions {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(Number(592, 201, -386437208), GridUnitType.Star)),
            };
            panel.ColumnSpacing = Number(600, 197, -1736478808);
            panel.RowDefinitions = new RowDefinitions {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            };
            panel.RowSpacing = Number(632, 140, -1288212568);
            panel.Margin = new Thickness(Number(640, 140, -1288212568), Number(648, 140, -1288212568), Number(656, 140, -1288212568), Number(664, 140, -1288212568));

            // Takes no row setting, so it sits in row 0 and spans both columns like the text box
            // below it.
            var actionButton = new Button();
            panel.Children.Add(actionButton);
            Grid.SetColumnSpan(actionButton, 2);
            ApplyLocalized(services, actionButton, ContentControl.ContentProperty, Text(672, 29, 14, 1096424553));
            actionButton.Bind(Button.CommandProperty, new Binding("LaunchDebuggerCommand"));

            var nameBox = new TextBox();
            panel.Children.Add(nameBox);
            Grid.SetRow(nameBox, 1);
            Grid.SetColumnSpan(nameBox, 2);
            nameBox.Bind(TextBox.TextProperty, new Binding("HotReloadPaths"));
            // Lets the user enter several paths on separate lines; the text, newlines included,
            // goes through the HotReloadPaths binding.
            nameBox.AcceptsReturn = true;
            ApplyLocalized(services, nameBox, TextFieldAssist.LabelProperty, Text(701, 38, 42, -2140377936));
            nameBox.Watermark = Text(739, 44, 209, -1259273730);
            nameBox.UseFloatingWatermark = true;
            // Adds a style class read from the chunk, so styles that select on that class apply to
            // this box.
            nameBox.Classes.Add(Text(783, 7, 236, -1685713107));

            var nameScope = new NameScope();
            NameScope.SetNameScope(view, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Binds when the extension returns an IBinding, so the property can follow later changes,
        /// and otherwise sets whatever value it returned once.
        /// </summary>
        private static void ApplyLocalized(IServiceProvider services, AvaloniaObject target, AvaloniaProperty property, string key) {
            object value = new LocalizeExtension(key).ProvideValue(services);
            if (value is IBinding binding) {
                target.Bind(property, binding);
            }
            else {
                target.SetValue(property, value);
            }
        }

        /// <summary>
        /// Reads a single-precision value from the chunk at the given offset and length with the
        /// key, widened to double for layout properties.
        /// </summary>
        private static double Number(int offset, int length, int key) {
            return StringLookup.Decoder<StringLookup.DefaultKey>.GetSingle(ChunkGroupA.GroupAChunk2, offset, length, key);
        }

        /// <summary>
        /// Reads from the same chunk as Number but also takes a seed, and returns a string used for
        /// localization keys, the watermark and the style class.
        /// </summary>
        private static string Text(int offset, int length, int seed, int key) {
            return StringLookup.Decoder<StringLookup.DefaultKey>.GetString(ChunkGroupA.GroupAChunk2, offset, length, seed, key);
        }
    }
}
