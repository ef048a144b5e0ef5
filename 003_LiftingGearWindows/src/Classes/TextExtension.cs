using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Markup extension that looks up a client-configurable string by
    /// key from ClientTextConfiguration.Instance.
    ///
    ///   XAML:        Text="{local:Text Key=LblSend}"
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public sealed class TextExtension : MarkupExtension
    {
        /// <summary>Default constructor for <c>TextExtension</c>.</summary>
        public TextExtension() { }

        /// <summary>Initializes a new instance of <c>TextExtension</c> with the specified key string.</summary>
        /// <param name="key">The lookup key for the localized text string (e.g., `"LblOk"`, `"LblCancel"`).</param>
        public TextExtension(string key) => Key = key;

        /// <summary>
        /// The lookup key for the localized text string (e.g., `"LblOk"`, `"LblCancel"`).
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Provides the actual value of the markup extension at runtime.
        /// </summary>
        /// <param name="serviceProvider">Provides services for the markup extension.</param>
        /// <returns>The object value to set on the property where the extension is applied, typically a localized string.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A missing or blank key yields a plain empty string rather than a binding, so that
            // text never updates.
            if (string.IsNullOrWhiteSpace(Key)) return string.Empty;
            // One-way binding to the configuration's indexer for this key.
            var binding = new Binding($"[{Key}]")
            {
                Source = ClientTextConfiguration.Instance,
                Mode = BindingMode.OneWay
            };
            // For a dependency property this returns a binding expression, so the text can change
            // whenever the configuration reports a change to its indexer; elsewhere the Binding
            // object itself is returned.
            return binding.ProvideValue(serviceProvider);
        }
    }
}
