using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Attached property that closes a ComboBox drop-down when the user clicks outside it in the
    /// same window.
    /// </summary>
    public static class DropDownBehavior
    {
        public static readonly DependencyProperty CloseOnOutsideClickProperty =
            DependencyProperty.RegisterAttached("CloseOnOutsideClick", typeof(bool), typeof(DropDownBehavior),
                new PropertyMetadata(false, OnCloseOnOutsideClickChanged));

        public static void SetCloseOnOutsideClick(UIElement element, bool value)
        {
            element.SetValue(CloseOnOutsideClickProperty, value);
        }

        public static bool GetCloseOnOutsideClick(UIElement element)
        {
            return (bool)element.GetValue(CloseOnOutsideClickProperty);
        }

        private static void OnCloseOnOutsideClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only ComboBoxes are handled, and only when the value is set to true. Setting it back
            // to false removes no handlers.
            if (d is ComboBox comboBox && (bool)e.NewValue)
            {
                // Each time the drop-down opens, a PreviewMouseDown handler is added to the
                // window. It is removed again when the drop-down closes.
                comboBox.DropDownOpened += (s, args) =>
                {
                    var window = Window.GetWindow(comboBox);
                    if (window != null)
                    {
                        // PreviewMouseDown tunnels from the window down, so it sees the click
                        // before any child can mark it handled.
                        MouseButtonEventHandler onMouseDown = (sender, mouseArgs) =>
                        {
                            // OriginalSource can be a non-visual element. The parent walk then
                            // follows the logical tree instead.
                            var clickedElement = mouseArgs.OriginalSource as DependencyObject;
                            if (!IsChildOf(comboBox, clickedElement))
                            {
                                if (comboBox.IsDropDownOpen)
                                {
                                    comboBox.IsDropDownOpen = false;
                                }
                            }
                        };
                        EventHandler onClosed = null;
                        onClosed = (cs, cargs) =>
                        {
                            window.PreviewMouseDown -= onMouseDown;
                            comboBox.DropDownClosed -= onClosed;
                        };
                        window.PreviewMouseDown += onMouseDown;
                        comboBox.DropDownClosed += onClosed;
                    }
                };
            }
        }

        /// <summary>
        /// Walks up the visual tree from the child, using the logical tree for non-visual
        /// elements. A null child returns false.
        /// </summary>
        private static bool IsChildOf(DependencyObject parent, DependencyObject child)
        {
            while (child != null)
            {
                if (child == parent)
                    return true;
                child = child is Visual ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            }
            return false;
        }
    }
}
