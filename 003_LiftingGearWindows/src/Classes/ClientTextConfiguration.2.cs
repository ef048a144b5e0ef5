/*
 * Serves UI label text by key from one shared instance: a client-specific override wins, then a
 * default, and a key found in neither comes back humanized. Both maps come from an
 * IClientTextProvider, and the built-in provider is used until Initialize swaps in another.
 * Initialize and LoadForClient replace the maps whole and then raise a change for "Item[]", which
 * makes WPF re-read every indexer binding, such as those TextExtension creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public sealed class ClientTextConfiguration : INotifyPropertyChanged
    {
        private static readonly Lazy<ClientTextConfiguration> LazyInstance =
            new Lazy<ClientTextConfiguration>(() => new ClientTextConfiguration());

        public static ClientTextConfiguration Instance => LazyInstance.Value;

        private IClientTextProvider _provider;

        private static readonly Dictionary<string, string> Empty =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Each map is replaced wholesale and never mutated, so a reader on another thread sees
        /// either the old map or the new one, never a half-built one.
        /// </summary>
        private volatile Dictionary<string, string> _defaults = Empty;
        private volatile Dictionary<string, string> _overrides = Empty;

        /// <summary>
        /// Defaults are loaded here so lookups work before Initialize is called. Overrides stay
        /// empty and CurrentClient stays null until a client is loaded.
        /// </summary>
        private ClientTextConfiguration()
        {
            _provider = new CodeClientTextProvider();
            _defaults = ToDictionary(_provider.GetDefaults());
        }

        public string CurrentClient { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Initialize(IClientTextProvider provider)
        {
            _provider = provider ?? throw new ArgumentNullException("provider");
            _defaults = ToDictionary(_provider.GetDefaults());
            // Overrides are reloaded for the client already chosen, so calling Initialize after
            // LoadForClient keeps that client's labels.
            _overrides = ToDictionary(_provider.GetOverrides(CurrentClient));
            RaiseRefresh();
        }

        public void LoadForClient(string clientCode)
        {
            CurrentClient = clientCode;
            _overrides = ToDictionary(_provider.GetOverrides(clientCode));
            RaiseRefresh();
        }

        // XAML binds to [SomeKey]; the indexer is the binding target.
        public string this[string key] => Get(key);

        public string Get(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return string.Empty;

            if (_overrides.TryGetValue(key, out string value)) return value;
            if (_defaults.TryGetValue(key, out value)) return value;

            Debug.WriteLine("[ClientText] Missing key: " + key);
            return Humanize(key); // visible but obviously unlocalized
        }

        /// <summary>
        /// Copies the source into a case-insensitive dictionary, and null maps to the shared Empty.
        /// Keys in the source that differ only by case make the constructor throw.
        /// </summary>
        private static Dictionary<string, string> ToDictionary(IDictionary<string, string> source)
            => source == null ? Empty : new Dictionary<string, string>(source, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Example: "TestProcedureNo" becomes "Test Procedure No", and "Dm_Work.Desc" becomes "Dm
        /// Work Desc".
        /// </summary>
        private static string Humanize(string key) =>
            Regex.Replace(key, "(?<=[a-z0-9])(?=[A-Z])", " ").Replace('_', ' ').Replace('.', ' ');

        private void RaiseRefresh()
        {
            var handler = PropertyChanged;
            if (handler == null) return;

            var dispatcher = Application.Current?.Dispatcher;
            // Off the UI thread the event is posted asynchronously to the dispatcher. On the UI
            // thread, or with no WPF Application as in tests, it is raised at once.
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.BeginInvoke(new Action(() => handler(this, new PropertyChangedEventArgs("Item[]"))));
            else
                handler(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
