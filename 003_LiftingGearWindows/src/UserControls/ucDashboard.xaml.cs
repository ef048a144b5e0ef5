/*
 * Animates the dashboard's item presenters as they load. Each one slides up 20 units and fades in
 * over 300 ms with an ease-out curve, and its start is delayed by its alternation index so the
 * items appear one after another.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using De.TorstenMandelkow.MetroChart;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucDashboard : UserControl
    {
        public ucDashboard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Named by the XAML Loaded attribute; there is nothing to do on load.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ContentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            var presenter = sender as ContentPresenter;
            if (presenter != null)
            {
                // A new transform starts at Y = 20, which is the animation's From value. An
                // existing TranslateTransform is kept as it is, and the cast further down relies
                // on the transform being one.
                if (!(presenter.RenderTransform is TranslateTransform))
                    presenter.RenderTransform = new TranslateTransform { Y = 20 };

                // The alternation index cycles from 0 up to the ItemsControl's AlternationCount
                // minus one, and is 0 when no count is set. For example, index 3 delays both
                // animations by 300 ms.
                var index = ItemsControl.GetAlternationIndex(presenter);

                var YAnimation = new DoubleAnimation
                {
                    From = 20,
                    To = 0,
                    Duration = TimeSpan.FromMilliseconds(300),
                    BeginTime = TimeSpan.FromMilliseconds(100 * index),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut },
                };

                var OpacityAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = 1,
                    Duration = TimeSpan.FromMilliseconds(300),
                    BeginTime = TimeSpan.FromMilliseconds(100 * index),
                };

                ((TranslateTransform)presenter.RenderTransform).BeginAnimation(TranslateTransform.YProperty, YAnimation);
                presenter.BeginAnimation(OpacityProperty, OpacityAnimation);
            }
        }
    }
}
