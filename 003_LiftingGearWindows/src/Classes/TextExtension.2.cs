/*
 * Lets XAML name a text key and get back a one-way binding to that indexer entry on the shared
 * ClientTextConfiguration, so the label updates whenever client text reloads.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LiftingGear_Windows.Classes
{
    [System.Windows.Markup.MarkupExtensionReturnType(typeof(object))]
     public sealed class TextExtension : MarkupExtension
    {
        public string Key { get; set; }

        public TextExtension() { }
        public TextExtension(string key) { Key = key; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A blank key yields a plain empty string rather than a binding.
            if (string.IsNullOrWhiteSpace(Key)) return string.Empty;

            var binding = new Binding("[" + Key + "]")
            {
                Source = ClientTextConfiguration.Instance,
                Mode = BindingMode.OneWay
            };
            return binding.ProvideValue(serviceProvider);
        }
    }
}
