/*
 * Wraps an inner combo box with a floating label that slides up while the box has focus, text or a
 * selection, and back down when it is empty. Assigned items are copied into a private list, which
 * typed text filters on key up and backspace restores. Selection changes, whether from the inner
 * box or from code setting MySelectedItem, raise SelectionChanged. When DependentControl and
 * FilterCallback are both set, they also pass MySelectedValue to the callback to repopulate the
 * dependent control and clear its selection. A flag keeps an assignment from code from raising
 * that notification twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LiftingGear_Windows.UserControls.customcontrols
{
    public partial class ZentanorCombo : UserControl
    {
        // Dependency properties
        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MyTextProperty =
            DependencyProperty.Register("MyText", typeof(string), typeof(ZentanorCombo));

        /// <summary>
        /// The change callback copies each new collection. Assigning the same instance again counts
        /// as no change, so the copy is not refreshed then.
        /// </summary>
        public static readonly DependencyProperty MyItemsSourceProperty =
            DependencyProperty.Register("MyItemsSource", typeof(IEnumerable), typeof(ZentanorCombo),
                new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty MyDisplayMemberProperty =
            DependencyProperty.Register("MyDisplayMember", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MyValuePathProperty =
            DependencyProperty.Register("MyValuePath", typeof(string), typeof(ZentanorCombo));

        /// <summary>
        /// Registered without metadata, so a value pushed in by a binding runs no callback; only
        /// the CLR setter below adds label and event handling.
        /// </summary>
        public static readonly DependencyProperty MySelectedItemProperty =
            DependencyProperty.Register("MySelectedItem", typeof(object), typeof(ZentanorCombo));

        /// <summary>
        /// This value is what FilterCallback receives; while it is null, the dependent control is
        /// never refreshed.
        /// </summary>
        public static readonly DependencyProperty MySelectedValueProperty =
            DependencyProperty.Register("MySelectedValue", typeof(object), typeof(ZentanorCombo));

        public static readonly DependencyProperty IsComboEditableProperty =
            DependencyProperty.Register("IsComboEditable", typeof(bool), typeof(ZentanorCombo));

        /// <summary>
        /// Another instance of this control whose item list is replaced whenever this one's
        /// selection changes.
        /// </summary>
        public static readonly DependencyProperty DependentControlProperty =
            DependencyProperty.Register("DependentControl", typeof(ZentanorCombo), typeof(ZentanorCombo), new PropertyMetadata(null));

        /// <summary>
        /// Maps this control's selected value to the items the dependent control should show; a
        /// null result leaves the dependent list empty.
        /// </summary>
        public static readonly DependencyProperty FilterCallbackProperty =
            DependencyProperty.Register("FilterCallback", typeof(Func<object, IEnumerable>), typeof(ZentanorCombo), new PropertyMetadata(null));

        // Events
        public event EventHandler SelectionChanged;

        // Internal tracking
        private List<object> _originalItemsSource;
        /// <summary>
        /// True only while the MySelectedItem setter runs SetValue, so ComboBox_SelectionChanged
        /// does not raise the notification that the setter raises itself right afterwards.
        /// </summary>
        private bool _settingSelectedItem;

        // Constructor
        public ZentanorCombo()
        {
            // Must run first: it creates comboBox and defaultLabel, which every following line
            // uses.
            InitializeComponent();
            // Built-in text search would jump to and select the first match while typing, which
            // fights the key-up filter that narrows the list instead.
            comboBox.IsTextSearchEnabled = false;

            // Attach event handlers
            comboBox.GotFocus += ComboBox_GotFocus;
            comboBox.LostFocus += ComboBox_LostFocus;
            comboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
            // Bound text or selection may already be set before load, so the label position is
            // settled once the template exists.
            this.Loaded += (s, e) =>
            {
                // Set initial label visibility
                SetDefaultLabelVisibility();
            };
        }

        // Properties
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        public string MyText
        {
            get { return (string)GetValue(MyTextProperty); }
            set { SetValue(MyTextProperty, value); }
        }
        public IEnumerable MyItemsSource
        {
            get { return (IEnumerable)GetValue(MyItemsSourceProperty); }
            set { SetValue(MyItemsSourceProperty, value); }

        }
        public string MyDisplayMember
        {
            get { return (string)GetValue(MyDisplayMemberProperty); }
            set { SetValue(MyDisplayMemberProperty, value); }

        }
        public string MyValuePath
        {
            get { return (string)GetValue(MyValuePathProperty); }
            set { SetValue(MyValuePathProperty, value); }
        }

        public object MySelectedItem
        {
            get { return GetValue(MySelectedItemProperty); }
            set
            {
                // This setter runs only when code assigns the property; values pushed through the
                // two-way XAML binding go straight to SetValue and are handled in
                // ComboBox_SelectionChanged instead.
                if (!Equals(value, GetValue(MySelectedItemProperty)))
                {
                    // try/finally resets the flag even if SetValue throws, so later inner
                    // selection changes still raise notifications.
                    _settingSelectedItem = true;
                    try { SetValue(MySelectedItemProperty, value); }
                    finally { _settingSelectedItem = false; }
                    // Runs after the flag is cleared, so the label and notification happen exactly
                    // once per real change.
                    SetDefaultLabelVisibility();
                    OnSelectionChanged();
                }
            }
        }

        public object MySelectedValue
        {
            get { return GetValue(MySelectedValueProperty); }
            set { SetValue(MySelectedValueProperty, value); }
        }

        public bool IsComboEditable
        {
            get { return (bool)GetValue(IsComboEditableProperty); }
            set { SetValue(IsComboEditableProperty, value); }
        }

        public ZentanorCombo DependentControl
        {
            get { return (ZentanorCombo)GetValue(DependentControlProperty); }
            set { SetValue(DependentControlProperty, value); }
        }

        public Func<object, IEnumerable> FilterCallback
        {
            get { return (Func<object, IEnumerable>)GetValue(FilterCallbackProperty); }
            set { SetValue(FilterCallbackProperty, value); }
        }

        // Event Handlers
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The label updates on every inner change, including ones caused while the flag is
            // set.
            SetDefaultLabelVisibility();
            if (!_settingSelectedItem)
                OnSelectionChanged();
        }
        private void ComboBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Back)
            {
                // On an already empty box, backspace is left to the default handling.
                if (comboBox.SelectedItem != null || !string.IsNullOrEmpty(comboBox.Text))
                {
                    // Resetting to 0 rather than null keeps a non-null value here, so anything
                    // bound to MySelectedValue sees zero after a backspace clear. It is reset
                    // before the item, so the dependent refresh sees the cleared value.
                    this.MySelectedValue = 0;

                    // Clear everything
                    comboBox.SelectedItem = null;
                    comboBox.Text = string.Empty;

                    // Clear the custom bindings
                    this.MySelectedItem = null;

                    // Reset the list
                    comboBox.ItemsSource = _originalItemsSource;

                    e.Handled = true; // prevent default backspace behavior
                    // The editable text box exists only in the editable template; FindName returns
                    // null otherwise, hence the check before moving the caret.
                    var textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
                    if (textBox != null)
                        textBox.CaretIndex = textBox.Text.Length;
                    // The box stays focused but empty, so the label is kept raised rather than
                    // dropped.
                    comboBox.IsDropDownOpen = true; // reopen dropdown
                    AnimateLabelUp();
                }
            }
        }
        private void ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // When focused, animate the label up
            AnimateLabelUp();
        }

        /// <summary>
        /// Uses the same empty test as SetDefaultLabelVisibility: text of only spaces with no
        /// selection counts as empty and drops the label.
        /// </summary>
        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(comboBox.Text) && comboBox.SelectedItem == null)
                AnimateLabelDown();
            else
                AnimateLabelUp();
        }

        // Helper methods
        private void SetDefaultLabelVisibility()
        {
            // For example, text "FEM 2M" or any selected item raises the label; text "" or "  "
            // with no selection lowers it.
            if (string.IsNullOrWhiteSpace(comboBox.Text) && comboBox.SelectedItem == null)
                AnimateLabelDown();
            else
                AnimateLabelUp();
        }

        // Property Changed Callback for ItemsSource
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static callback shared by all instances; d is the control whose property changed.
            var control = d as ZentanorCombo;
            if (control == null) return;

            // Clear previous binding before setting new items
            control.comboBox.ItemsSource = null;

            // A null source leaves the inner list empty and the stored copy null, which makes the
            // key-up filter return at once.
            var newItems = e.NewValue as IEnumerable;
            if (newItems != null)
            {
                // A snapshot: later changes to the caller's collection do not appear here, and
                // filtering builds new lists from this copy without touching the source.
                control._originalItemsSource = newItems.Cast<object>().ToList(); // Copy items
                control.comboBox.ItemsSource = control._originalItemsSource; // Assign the copy
            }
            else
            {
                control._originalItemsSource = null;
            }

            control.SetDefaultLabelVisibility();
        }
        private void comboBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Nothing to filter until an items source has been assigned.
            if (_originalItemsSource == null) return;

            // Both sides are lowercased, so typing "fem" matches "FEM 2M"; matching is by
            // substring anywhere, so "2m" matches too.
            var filterText = comboBox.Text?.ToLower() ?? string.Empty;
            var displayMember = MyDisplayMember;

            // Escape or blank text restores the full list and keeps the dropdown open.
            if (e.Key == Key.Escape || string.IsNullOrWhiteSpace(filterText))
            {
                comboBox.ItemsSource = _originalItemsSource;
                comboBox.IsDropDownOpen = true;
            }
            else
            {
                try
                {
                    // ToList runs the filter inside the try. Deferred LINQ would otherwise throw
                    // later, outside the catch, when the combo box enumerates it.
                    comboBox.ItemsSource = _originalItemsSource
                        .Where(item =>
                        {
                            if (item == null) return false;
                            if (!string.IsNullOrEmpty(displayMember))
                            {
                                // Looked up on each item's runtime type, so mixed item types work.
                                // Items without the property, or whose value is null, are
                                // excluded.
                                var propInfo = item.GetType().GetProperty(displayMember);
                                if (propInfo == null) return false;
                                var value = propInfo.GetValue(item)?.ToString();
                                return value?.ToLower().Contains(filterText) ?? false;
                            }
                            // With no display member set, each item's ToString text is matched.
                            return item.ToString().ToLower().Contains(filterText);
                        })
                        .ToList();
                }
                catch
                {
                    // If reflection throws, for example on an ambiguous property name or a failing
                    // getter, matching falls back to ToString for every item.
                    comboBox.ItemsSource = _originalItemsSource
                        .Where(item => item?.ToString().ToLower().Contains(filterText) ?? false)
                        .ToList();
                }
                comboBox.IsDropDownOpen = true;
            }
        }
        /// <summary>
        /// The event is raised before the dependent control is refreshed, so handlers see the
        /// dependent's old items.
        /// </summary>
        private void OnSelectionChanged()
        {
            // Propagate selection change event
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);

            // Update dependent control (if any)
            if (this.DependentControl != null && this.FilterCallback != null && MySelectedValue != null)
            {
                // Assigning through MyItemsSource runs the dependent's change callback, which
                // copies the new items and resets its label.
                var dependentItems = this.FilterCallback(MySelectedValue);
                this.DependentControl.MyItemsSource = dependentItems;
                // Reset the dependent control's value:
                this.DependentControl.MySelectedItem = null;
            }
        }

        /// <summary>
        /// Moves the label 22 units up over 200 ms. The cast requires defaultLabel's
        /// RenderTransform to be a TranslateTransform. BeginAnimation replaces any running Y
        /// animation, so a quick focus change starts from the current position.
        /// </summary>
        private void AnimateLabelUp()
        {
            var anim = new DoubleAnimation
            {
                To = -22, // Move label upward
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            ((TranslateTransform)defaultLabel.RenderTransform).BeginAnimation(TranslateTransform.YProperty, anim);
        }

        /// <summary>
        /// Returns the label to its resting offset of 0 with the same timing and easing.
        /// </summary>
        private void AnimateLabelDown()
        {
            var anim = new DoubleAnimation
            {
                To = 0, // Return label to original position
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            ((TranslateTransform)defaultLabel.RenderTransform).BeginAnimation(TranslateTransform.YProperty, anim);
        }
    }
}
