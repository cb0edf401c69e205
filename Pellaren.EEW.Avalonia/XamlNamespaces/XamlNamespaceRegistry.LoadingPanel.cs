/*
 * Builds a template's visual tree in code: a Panel root holding a ProgressBar, a TextBlock and a
 * ContentControl, stacked in the same panel. Each child is given a "PART_" name and registered
 * under that name in the context's name scope, so the templated control can look the parts up by
 * name. Margins and the content template come from template bindings to LoadingOverlay properties.
 * Each control's setup is wrapped in BeginInit/EndInit, and the panel's EndInit runs only after
 * all three children are finished.
 */
using System;
using System.ComponentModel;
using App.Views;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace XamlNamespaces
{
    public partial class XamlNamespaceRegistry
    {
        private partial class LoadingPanelBuilder
        {
            /// <summary>
            /// The service provider is used only to create the XAML context; the caller gets the
            /// finished panel back as a plain object.
            /// </summary>
            public static object CreateLoadingPanel(IServiceProvider serviceProvider)
            {
                CompiledXaml.XamlContext<ResourceDictionary> context = CreateContext(serviceProvider);
                Panel panel = new Panel();
                context.RootObject = panel;
                ((ISupportInitialize)panel).BeginInit();

                ProgressBar indicator = new ProgressBar();
                ((ISupportInitialize)indicator).BeginInit();
                panel.Children.Add(indicator);
                indicator.Name = "PART_Indicator";
                // The registered key must stay identical to the Name set above, or lookups by name
                // would not find this instance.
                context.NameScope.Register("PART_Indicator", indicator);
                // Both the boolean and the binding priority are computed from resource table
                // lookups rather than written as literals.
                indicator.SetValue(
                    ProgressBar.IsIndeterminateProperty,
                    180339521 + ResourceValues.TableValue620 != 0,
                    (BindingPriority)Lookups.Numbers.Resolve(ResourceValues.TableValue736, 569877532));
                ((ISupportInitialize)indicator).EndInit();

                TextBlock textBlock = new TextBlock();
                ((ISupportInitialize)textBlock).BeginInit();
                panel.Children.Add(textBlock);
                textBlock.Name = "PART_TextBlock";
                context.NameScope.Register("PART_TextBlock", textBlock);
                // The text's margin follows the overlay's Padding, so changing Padding on the
                // overlay moves the text with it.
                AvaloniaObjectExtensions.Bind(textBlock, Layoutable.MarginProperty, new TemplateBinding(LoadingOverlay.PaddingProperty).ProvideValue(), null);
                textBlock.SetValue(
                    TextBlock.TextWrappingProperty,
                    (TextWrapping)Lookups.Numbers.Mix(180339521, ResourceValues.TableValue620),
                    (BindingPriority)Lookups.Numbers.Resolve(ResourceValues.TableValue736, 569877532));
                ((ISupportInitialize)textBlock).EndInit();

                ContentControl contentControl = new ContentControl();
                ((ISupportInitialize)contentControl).BeginInit();
                panel.Children.Add(contentControl);
                contentControl.Name = "PART_ContentControl";
                context.NameScope.Register("PART_ContentControl", contentControl);
                // The content's template comes from the overlay's DataTemplate, and its margin
                // uses the same Padding as the text.
                AvaloniaObjectExtensions.Bind(contentControl, ContentControl.ContentTemplateProperty, new TemplateBinding(LoadingOverlay.DataTemplateProperty).ProvideValue(), null);
                AvaloniaObjectExtensions.Bind(contentControl, Layoutable.MarginProperty, new TemplateBinding(LoadingOverlay.PaddingProperty).ProvideValue(), null);
                ((ISupportInitialize)contentControl).EndInit();

                ((ISupportInitialize)panel).EndInit();
                return panel;
            }
        }
    }
}
