/*
 * Adds an attached property that lets a ComboBox close its open drop-down when a mouse button is
 * pressed anywhere else in its window. Setting the property to true hooks DropDownOpened. Each
 * opening adds a window-level PreviewMouseDown handler, which is removed again when the drop-down
 * closes. A press whose source is inside the ComboBox, found by walking up the tree, leaves the
 * drop-down open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.Classes
{
    public static class DropDownBehavior
    {
        /// <summary>
        /// Defaults to false. Only a change of value reaches OnCloseOnOutsideClickChanged.
        /// </summary>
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
            // Other element types and false values are ignored here.
            if (d is ComboBox comboBox && (bool)e.NewValue)
            {
                comboBox.DropDownOpened += (s, args) =>
                {
                    // The window is looked up on each opening, so a ComboBox hosted outside a
                    // Window gets no outside-click handling.
                    var window = Window.GetWindow(comboBox);
                    if (window != null)
                    {
                        // PreviewMouseDown tunnels from the window downward, so this handler sees
                        // the press before the clicked control handles it.
                        MouseButtonEventHandler onMouseDown = (sender, mouseArgs) =>
                        {
                            var clickedElement = mouseArgs.OriginalSource as DependencyObject;
                            if (!IsChildOf(comboBox, clickedElement))
                            {
                                if (comboBox.IsDropDownOpen)
                                {
                                    comboBox.IsDropDownOpen = false;
                                }

                            }

                        };
                        // The window handler is removed again when the drop-down closes.
                        EventHandler onClosed = null;
                        // onClosed is declared as null first so that the lambda can refer to
                        // itself when it unsubscribes.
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
        /// Walks up the visual tree. It returns true when child is parent itself or one of its
        /// descendants, and false for null. A non-Visual source, such as a text Run, is walked
        /// through its logical parent.
        /// </summary>
        private static bool IsChildOf(DependencyObject parent, DependencyObject child)
        {
            while (child != null)
            {
                if (child == parent) return true;
                child = (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
                    ? VisualTreeHelper.GetParent(child)
                    : LogicalTreeHelper.GetParent(child);
            }
            return false;
        }
    }
}
