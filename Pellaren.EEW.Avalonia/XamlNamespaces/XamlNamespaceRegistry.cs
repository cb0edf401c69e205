/*
 * Builds an Avalonia control theme for LoadingOverlay and returns it as an object. The theme sets
 * the control's template, whose content is built from CreateLoadingPanel with the same service
 * provider. It also holds a nested style that moves the template's PART_Indicator progress bar to
 * the top while that bar has the Closing class.
 */
namespace XamlNamespaces {
    public partial class XamlNamespaceRegistry {

        private partial class LoadingPanelBuilder {
            public static unsafe object BuildControlTheme(global::System.IServiceProvider isp) {
                global::Avalonia.Styling.ControlTheme theme = new global::Avalonia.Styling.ControlTheme();
                theme.TargetType = typeof(global::App.Views.LoadingOverlay);
                theme.Add(new global::Avalonia.Styling.Setter() {
                    Property = global::Avalonia.Controls.Primitives.TemplatedControl.TemplateProperty,
                    Value = new global::Avalonia.Markup.Xaml.Templates.ControlTemplate() {
                        // Passes CreateLoadingPanel as a raw function pointer together with isp,
                        // so the template's controls are built when the template is instantiated
                        // rather than while the theme is built.
                        Content = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<global::Avalonia.Controls.Control>((nint)(delegate*<global::System.IServiceProvider, object>)&CreateLoadingPanel, isp),
                    },
                });
                global::Avalonia.Styling.Style closingStyle = new global::Avalonia.Styling.Style();
                // Matches a ProgressBar named PART_Indicator inside the themed control's
                // template, and only while it carries the Closing class; the Nesting(null) root
                // ties the selector to whatever control this theme is applied to.
                closingStyle.Selector = global::Avalonia.Styling.Selectors.Class(global::Avalonia.Styling.Selectors.Name(global::Avalonia.Styling.Selectors.OfType(global::Avalonia.Styling.Selectors.Template(global::Avalonia.Styling.Selectors.Nesting(null)), typeof(global::Avalonia.Controls.ProgressBar)), "PART_Indicator"), "Closing");
                // This setter applies only while the selector matches, so removing the Closing
                // class restores the bar's earlier vertical alignment.
                closingStyle.Add(new global::Avalonia.Styling.Setter() {
                    Property = global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty,
                    Value = global::Avalonia.Layout.VerticalAlignment.Top,
                });
                // Adding the style to the theme limits it to controls that use this theme.
                theme.Add(closingStyle);
                return theme;
            }
        }
    }
}
