/*
 * Shows a small window that fades out and closes by itself ten seconds after it opens, or closes
 * at once through its close button; it can be dragged by its top 30 pixels.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Reiboot.Common;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Threading;

namespace Reiboot
{
    /// <summary>
    /// TrustComputerWidget.xaml 的交互逻辑
    /// </summary>
    public partial class TrustComputerWidget : Window
    {
        DispatcherTimer m_timer;
        public TrustComputerWidget()
        {
            InitializeComponent();
            m_btnClose.SetButtonImage("Image/button_close.png");
            m_timer = new DispatcherTimer();
            m_timer.Tick += new EventHandler(CloseThisWidget);
            m_timer.Interval = TimeSpan.FromSeconds(10);
            m_timer.Start();
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            if (e.GetPosition(this).Y < 30)
            {
                this.DragMove();
            }
        }

        private void OnBtnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseThisWidget(object sender, EventArgs e)
        {
            // Stopping the timer makes this run only once; the brush and storyboard come from the
            // window's resources, and the window closes only when the storyboard finishes.
            m_timer.Stop();
            m_canvas.OpacityMask = this.Resources["ClosedBrush"] as LinearGradientBrush;
            Storyboard sb = this.Resources["ClosedStoryboard"] as Storyboard;
            sb.Completed += (object send, EventArgs ea) =>
            {
                this.Close();
            
            };
            sb.Begin();
        }
    }
}
