// Stand-in for MahApps.Metro (not served by the package registry here): only the two controls
// that MainWindow uses, as plain WPF controls without the Metro styling.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// The main window's base class; a plain Window here.
    /// </summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>
    /// Busy indicator, shown only while IsActive is true.
    /// </summary>
    public class ProgressRing : ContentControl
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(false, IsActiveChanged));

        public ProgressRing()
        {
            ProgressBar bar = new ProgressBar();
            bar.IsIndeterminate = true;
            bar.Width = 200;
            bar.Height = 20;
            Content = bar;
            Visibility = Visibility.Collapsed;
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
