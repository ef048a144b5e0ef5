/*
 * Resolves display labels by key, checking the current client's overrides first, then the
 * defaults, and finally falling back to a spaced-out form of the key itself. Both tables are
 * rebuilt as fresh case-insensitive copies whenever the provider or the client changes, and each
 * rebuild swaps the whole dictionary reference rather than editing it in place. After every
 * reload, one "Item[]" notification makes the indexer bindings read their labels again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Runtime singleton - source of truth for label translations.
    /// Lookup: current client overrides → client defaults → humanized key.
    /// UI binds via indexer; raises PropertyChanged("Item[]") on any change.
    /// </summary>
    public sealed class ClientTextConfiguration : INotifyPropertyChanged
    {
        /// <summary>
        /// Lazy's default mode builds the instance once, even when several threads ask for it at
        /// the same moment.
        /// </summary>
        private static readonly Lazy<ClientTextConfiguration> LazyInstance =
            new Lazy<ClientTextConfiguration>(() => new ClientTextConfiguration());

        private static readonly Dictionary<string, string> Empty =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Process-wide instance.</summary>
        public static ClientTextConfiguration Instance => LazyInstance.Value;

        private IClientTextProvider _provider;
        /// <summary>
        /// Marked volatile because each reload replaces the reference, so lookups on other threads
        /// pick up the new table.
        /// </summary>
        private volatile Dictionary<string, string> _defaults = Empty;
        private volatile Dictionary<string, string> _overrides = Empty;

        private ClientTextConfiguration()
        {
            // Starts with the compiled provider, so labels resolve before Initialize is called;
            // the overrides stay empty until a client is loaded.
            _provider = new CodeClientTextProvider();
            _defaults = ToDictionary(_provider.GetDefaults());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The currently loaded client profile. Null = defaults only.</summary>
        public string CurrentClient { get; private set; }

        /// <summary>Replaces the text source and reloads defaults and overrides.</summary>
        public void Initialize(IClientTextProvider provider)
        {
            _provider = provider ?? throw new ArgumentNullException("provider");
            _defaults = ToDictionary(_provider.GetDefaults());
            // Reuses CurrentClient so swapping the provider keeps the selected client's overrides.
            _overrides = ToDictionary(_provider.GetOverrides(CurrentClient));
            RaiseRefresh();
        }

        public void LoadForClient(string clientCode)
        {
            // Set before loading, and the refresh fires even when the same client is loaded again.
            CurrentClient = clientCode;
            _overrides = ToDictionary(_provider.GetOverrides(clientCode));
            RaiseRefresh();
        }

        public string this[string key] => Get(key);

        public string Get(string key)
        {
            // Blank keys return empty text and never reach Humanize.
            if (string.IsNullOrWhiteSpace(key)) return string.Empty;

            string value;
            if (_overrides.TryGetValue(key, out value)) return value;
            if (_defaults.TryGetValue(key, out value)) return value;

            Debug.WriteLine("[ClientText] Missing key: " + key);
            // Example: "TestProcedureNo" with no entry in either table comes back as "Test
            // Procedure No".
            return Humanize(key);
        }

        private static Dictionary<string, string> ToDictionary(IDictionary<string, string> source)
        {
            // Copying makes lookups ignore case and keeps them apart from the provider's own
            // dictionary; source keys that differ only in case make this constructor throw.
            return source == null
                ? Empty
                : new Dictionary<string, string>(source, StringComparer.OrdinalIgnoreCase);
        }

        private static string Humanize(string key)
        {
            // Inserts a space only where a lowercase letter or digit meets an uppercase one, so
            // "ABCDef" keeps its capital run intact, while "a_b.c" becomes "a b c".
            return Regex.Replace(key, "(?<=[a-z0-9])(?=[A-Z])", " ")
                        .Replace('_', ' ')
                        .Replace('.', ' ');
        }

        private void RaiseRefresh()
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // it null.
            var handler = PropertyChanged;
            if (handler == null) return;

            // "Item[]" is the calling convention that refreshes every binding
            // routed through the indexer. Marshal to the UI thread.
            var dispatcher = Application.Current?.Dispatcher;
            // BeginInvoke only queues the notification and returns at once; on the UI thread, or
            // with no Application, handlers run immediately.
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.BeginInvoke(new Action(() => handler.Invoke(this,
                    new PropertyChangedEventArgs("Item[]"))));
            else
                handler.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
