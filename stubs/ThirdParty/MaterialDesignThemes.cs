// Stand-in for MaterialDesignThemes.Wpf (MaterialDesignInXAML), which no package registry here serves.
// Written from the program's own calls and XAML, not from the library's source: only the members it uses.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>The icon kinds the XAML names.</summary>
    public enum PackIconKind
    {
        Close,
        HelpCircle,
        Settings
    }

    public class PackIcon : Control
    {
        public PackIconKind Kind { get; set; }
    }

    /// <summary>The time is typed in, held as Text.</summary>
    public class TimePicker : ComboBox
    {
        public TimePicker()
        {
            IsEditable = true;
        }
    }

    public class Chip : Button
    {
        public static readonly RoutedEvent DeleteClickEvent =
            EventManager.RegisterRoutedEvent(nameof(DeleteClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Chip));

        public bool IsDeletable { get; set; }

        public event RoutedEventHandler DeleteClick
        {
            add => AddHandler(DeleteClickEvent, value);
            remove => RemoveHandler(DeleteClickEvent, value);
        }

        /// <summary>The stand-in draws no delete icon: a click on a deletable chip is its delete click.</summary>
        protected override void OnClick()
        {
            base.OnClick();
            if (IsDeletable)
                RaiseEvent(new RoutedEventArgs(DeleteClickEvent, this));
        }
    }

    public class Snackbar : ContentControl
    {
        private SnackbarMessageQueue _messageQueue;

        /// <summary>Null until set, as in the library; the queue shows its messages in this snackbar.</summary>
        public SnackbarMessageQueue MessageQueue
        {
            get => _messageQueue;
            set
            {
                _messageQueue = value;
                if (value != null) value.Owner = this;
            }
        }
    }

    public class SnackbarMessageQueue
    {
        internal Snackbar Owner;

        /// <summary>Shows content in the owning snackbar; may be called from any thread.</summary>
        public void Enqueue(object content)
        {
            Snackbar owner = Owner;
            owner?.Dispatcher.BeginInvoke(new Action(() => owner.Content = content));
        }
    }
}
