/*
 * Wraps an inner ComboBox with a floating label, typed filtering and an optional parent-to-child
 * cascade. Items given through MyItemsSource are copied into a private list, which both filtering
 * and Backspace restore from. Typing narrows the list by the display member or by ToString, and
 * Backspace clears the text and selection at once. A selection change moves the label and raises
 * SelectionChanged. When a dependent combo and a filter callback are set, it also loads the
 * dependent's items from the selected value and clears the dependent's selection. The label rests
 * down only while the text is blank and nothing is selected.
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

namespace LiftingGear_Windows.UserControls.CustomControls
{
    public partial class ZentanorCombo : UserControl
    {
        /// <summary>
        /// Snapshot of the items last given to MyItemsSource, as a list. It is null while no source
        /// is set, and then typing doesn't filter.
        /// </summary>
        private List<object> _originalItemsSource = null;
        /// <summary>
        /// True only while the MySelectedItem setter runs SetValue. If that write changes the inner
        /// combo's selection, ComboBox_SelectionChanged sees the flag and doesn't raise
        /// OnSelectionChanged, because the setter raises it itself.
        /// </summary>
        private bool _settingSelectedItem;

        /// <summary>
        /// Raised by the MySelectedItem CLR setter, and by ComboBox_SelectionChanged for a
        /// selection that a binding or the user writes to the dependency property directly.
        /// </summary>
        public event EventHandler SelectionChanged;

        // Dependency Properties
        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MyTextProperty =
            DependencyProperty.Register("MyText", typeof(string), typeof(ZentanorCombo));

        /// <summary>
        /// Changes go through OnItemsSourceChanged, which copies the items and feeds the inner
        /// combo.
        /// </summary>
        public static readonly DependencyProperty MyItemsSourceProperty =
            DependencyProperty.Register("MyItemsSource", typeof(IEnumerable), typeof(ZentanorCombo),
                new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty MyDisplayMemberProperty =
            DependencyProperty.Register("MyDisplayMember", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MyValuePathProperty =
            DependencyProperty.Register("MyValuePath", typeof(string), typeof(ZentanorCombo));

        public static readonly DependencyProperty MySelectedItemProperty =
            DependencyProperty.Register("MySelectedItem", typeof(object), typeof(ZentanorCombo));

        public static readonly DependencyProperty MySelectedValueProperty =
            DependencyProperty.Register("MySelectedValue", typeof(object), typeof(ZentanorCombo));

        public static readonly DependencyProperty IsComboEditableProperty =
            DependencyProperty.Register("IsComboEditable", typeof(bool), typeof(ZentanorCombo));

        /// <summary>
        /// A second combo whose items depend on this one's selected value; OnSelectionChanged uses
        /// it together with FilterCallback.
        /// </summary>
        public static readonly DependencyProperty DependentControlProperty =
            DependencyProperty.Register("DependentControl", typeof(ZentanorCombo), typeof(ZentanorCombo),
                new PropertyMetadata(null));

        /// <summary>
        /// Given this combo's MySelectedValue, returns the items for DependentControl.
        /// </summary>
        public static readonly DependencyProperty FilterCallbackProperty =
            DependencyProperty.Register("FilterCallback", typeof(Func<object, IEnumerable>), typeof(ZentanorCombo),
                new PropertyMetadata(null));

        public ZentanorCombo()
        {
            InitializeComponent();
            // Turned off so the combo's own text search doesn't pick items while typing;
            // comboBox_KeyUp does the matching instead.
            comboBox.IsTextSearchEnabled = false;
            comboBox.GotFocus += ComboBox_GotFocus;
            comboBox.LostFocus += ComboBox_LostFocus;
            comboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
            comboBox.SelectionChanged += ComboBox_SelectionChanged;

            // ENSURE DEFAULT LABEL VISIBILITY ON INITIALIZATION
            Loaded += (s, e) => SetDefaultLabelVisibility();
        }

        #region Property Wrappers

        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        public string MyText
        {
            get => (string)GetValue(MyTextProperty);
            set => SetValue(MyTextProperty, value);
        }

        public IEnumerable MyItemsSource
        {
            get => (IEnumerable)GetValue(MyItemsSourceProperty);
            set => SetValue(MyItemsSourceProperty, value);
        }

        public string MyDisplayMember
        {
            get => (string)GetValue(MyDisplayMemberProperty);
            set => SetValue(MyDisplayMemberProperty, value);
        }

        public string MyValuePath
        {
            get => (string)GetValue(MyValuePathProperty);
            set => SetValue(MyValuePathProperty, value);
        }

        public object MySelectedItem
        {
            get => GetValue(MySelectedItemProperty);
            set
            {
                // Writing an equal value does nothing. Re-selecting the same item raises no event,
                // and clearing an already empty selection doesn't cascade.
                if (!Equals(value, GetValue(MySelectedItemProperty)))
                {
                    _settingSelectedItem = true;
                    try { SetValue(MySelectedItemProperty, value); }
                    finally { _settingSelectedItem = false; }
                    SetDefaultLabelVisibility();
                    OnSelectionChanged();
                }
            }
        }

        public object MySelectedValue
        {
            get => GetValue(MySelectedValueProperty);
            set => SetValue(MySelectedValueProperty, value);
        }

        public bool IsComboEditable
        {
            get => (bool)GetValue(IsComboEditableProperty);
            set => SetValue(IsComboEditableProperty, value);
        }

        public ZentanorCombo DependentControl
        {
            get => (ZentanorCombo)GetValue(DependentControlProperty);
            set => SetValue(DependentControlProperty, value);
        }

        public Func<object, IEnumerable> FilterCallback
        {
            get => (Func<object, IEnumerable>)GetValue(FilterCallbackProperty);
            set => SetValue(FilterCallbackProperty, value);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs for selections made in the inner combo, whether by the user or by code in this
        /// class. The label follows the new state, and the event is raised unless the
        /// MySelectedItem setter is in progress.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetDefaultLabelVisibility();
            if (!_settingSelectedItem)
                OnSelectionChanged();
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Backspace clears the whole text and selection at once, not one character. It
                // passes through untouched when there is nothing to clear. The value is reset
                // before the item, so the dependent refresh sees the cleared value.
                if (comboBox.SelectedItem != null || !string.IsNullOrEmpty(comboBox.Text))
                {
                    MySelectedValue = 0;
                    comboBox.SelectedItem = null;
                    comboBox.Text = string.Empty;
                    MySelectedItem = null;
                    // Puts back the full item list, undoing any filter applied by typing.
                    comboBox.ItemsSource = _originalItemsSource;
                    e.Handled = true;

                    // The editable text box exists only in an editable template, so it may be
                    // missing. When it is found, the caret goes to the end of the now empty text.
                    var textBox = comboBox.Template.FindName(
                        "PART_EditableTextBox", comboBox) as TextBox;
                    if (textBox != null)
                        textBox.CaretIndex = textBox.Text.Length;

                    // The drop-down opens on the full list so a new choice can be made at once.
                    comboBox.IsDropDownOpen = true;
                    AnimateLabelUp();
                }
            }
        }

        private void ComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            AnimateLabelUp();
        }

        /// <summary>
        /// Uses the same test as SetDefaultLabelVisibility: the label drops back only when the text
        /// is blank or whitespace and nothing is selected.
        /// </summary>
        private void ComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(comboBox.Text) && comboBox.SelectedItem == null)
                AnimateLabelDown();
            else
                AnimateLabelUp();
        }

        /// <summary>
        /// Puts the label where the current state needs it; text made only of spaces counts as
        /// blank.
        /// </summary>
        private void SetDefaultLabelVisibility()
        {
            if (string.IsNullOrWhiteSpace(comboBox.Text) && comboBox.SelectedItem == null)
                AnimateLabelDown();
            else
                AnimateLabelUp();
        }

        /// <summary>
        /// Static callback for MyItemsSource changes. The inner combo is cleared first, so a null
        /// or non-IEnumerable new value leaves it empty. ToList copies the items, so later
        /// additions to the bound collection don't show until a new source is assigned.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ZentanorCombo control)) return;
            control.comboBox.ItemsSource = null;

            if (e.NewValue is IEnumerable newSource)
            {
                // Cache the original items for filtering
                control._originalItemsSource = newSource.Cast<object>().ToList();
                control.comboBox.ItemsSource = control._originalItemsSource;
            }
            else
            {
                control._originalItemsSource = null;
            }
            // ENSURE LABEL IS VISIBLE AFTER ITEMSSOURCE CHANGE
            control.SetDefaultLabelVisibility();
        }

        /// <summary>
        /// Filters the list after each key release, ignoring case by lowering both sides. With
        /// MyDisplayMember "Name" and the text "AB", an item whose Name is "Crab" stays. An item
        /// without a Name property, or with a null one, is dropped. Escape or blank text restores
        /// the full list.
        /// </summary>
        private void comboBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (_originalItemsSource == null) return;

            // A null text is treated as empty, which takes the restore branch.
            string filterText = comboBox.Text?.ToLower() ?? string.Empty;
            var displayMember = MyDisplayMember;

            if (e.Key == Key.Escape || string.IsNullOrWhiteSpace(filterText))
            {
                comboBox.ItemsSource = _originalItemsSource;
                comboBox.IsDropDownOpen = true;
            }
            else
            {
                try
                {
                    // A new list is built from the snapshot on every key release, so narrowing
                    // always starts from all items rather than from the previous result.
                    comboBox.ItemsSource = _originalItemsSource
                        .Where(item =>
                        {
                            if (item == null) return false;
                            if (!string.IsNullOrEmpty(displayMember))
                            {
                                // The property is looked up per item, so a mixed list works as
                                // long as each type has the named property.
                                var prop = item.GetType().GetProperty(displayMember);
                                if (prop == null) return false;
                                var val = prop.GetValue(item)?.ToString();
                                return val?.ToLower().Contains(filterText) ?? false;
                            }
                            return item.ToString().ToLower().Contains(filterText);
                        })
                        .ToList();
                }
                catch
                {
                    // If reading a property through reflection throws, matching falls back to each
                    // item's ToString and ignores the display member.
                    comboBox.ItemsSource = _originalItemsSource
                        .Where(item => item?.ToString().ToLower().Contains(filterText) ?? false)
                        .ToList();
                }

                comboBox.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Raises SelectionChanged, then drives the cascade. The cascade needs DependentControl,
        /// FilterCallback and a non-null MySelectedValue; a value of 0, as Backspace sets, still
        /// passes. The callback's result replaces the dependent's items and clears its selection.
        /// If the dependent had a selection, that clearing raises the dependent's own
        /// SelectionChanged and its cascade further down.
        /// </summary>
        private void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);

            if (DependentControl != null && FilterCallback != null && MySelectedValue != null)
            {
                var items = FilterCallback(MySelectedValue);
                DependentControl.MyItemsSource = items;
                DependentControl.MySelectedItem = null;
            }
        }

        #endregion

        #region Animations

        /// <summary>
        /// Slides the label 22 units up over 200 ms with ease-out. defaultLabel's RenderTransform
        /// must be a TranslateTransform, or the cast throws. BeginAnimation replaces any label
        /// animation still running, so quick focus changes don't stack.
        /// </summary>
        private void AnimateLabelUp()
        {
            var anim = new DoubleAnimation
            {
                To = -22,
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            ((TranslateTransform)defaultLabel.RenderTransform)
                .BeginAnimation(TranslateTransform.YProperty, anim);
        }

        /// <summary>
        /// Returns the label to its resting offset of 0 with the same timing and easing.
        /// </summary>
        private void AnimateLabelDown()
        {
            var anim = new DoubleAnimation
            {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(200),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            ((TranslateTransform)defaultLabel.RenderTransform)
                .BeginAnimation(TranslateTransform.YProperty, anim);
        }
        #endregion
    }
}
