/*
 * Shows an about window with skinned OK and close buttons, both of which just close it, a link
 * that opens the home page, and a title strip for dragging.
 */
using System.Windows;
using Reiboot.Common;
using System.Diagnostics;

namespace Reiboot
{
    /// <summary>
    /// AboutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            m_btnOK.SetButtonImage("Image/btn_OK.png");
            m_btnClose.SetButtonImage("Image/button_close.png");
        }
        private void OnBtnOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OpenHomeWeb(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.peldabex.example");
        }

        private void OnBtnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only presses within the top 25 pixels start a drag, so clicks lower down still reach
            // the window's controls.
            if (e.GetPosition(this).Y < 25)
            {
                this.DragMove();
            }
        }
    }
}
