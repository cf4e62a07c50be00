/*
 * Shows a popup that slides in from the right edge of the work area, offers download links for
 * three programs and the home page, and slides back out after a minute. The constructor skins the
 * buttons and builds two timers and two storyboards. A half-second timer starts the slide-in and
 * the one-minute close timer, whose tick starts the slide-out, and the slide-out's completion
 * closes the window. A checkbox creates or deletes a folder under application data.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Reiboot.Common;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;

namespace Reiboot
{
    /// <summary>
    /// UpgradeDialog.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeDialog : Window
    {
        double m_screenWidth;
        DispatcherTimer m_timer;
        DispatcherTimer m_timerClose;
        Storyboard m_storyboardShow;
        Storyboard m_storyboardHide;

        public UpgradeDialog()
        {
            InitializeComponent();
            InitButton();
            ShowPopupDialog();
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            if(e.GetPosition(this).Y < 30)
            {
                this.DragMove();
            }
        }

        private void InitButton()
        {
            m_btnClose.SetButtonImage("Image/button_close.png");
            // The three download buttons share one image, whose path comes from the localized
            // resources.
            string downloadKey = FindResource("BtnDownload").ToString();
            m_btnCarePro.SetButtonImage(downloadKey);
            m_btnCareFree.SetButtonImage(downloadKey);
            m_btnRecovery.SetButtonImage(downloadKey);
            
        }
      

        private void OnBtnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnBtnDownloadIphoneCarePro(object sender, RoutedEventArgs e)
        {
            // Passing a web address to Process.Start opens it with the system's default handler.
            Process.Start("http://www.peldabex.example/downloads/iPhoneCareProtrial503.exe");
        }

        private void OnBtnDownloadFreeiphoneCarePro(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.peldabex.example/downloads/peldabex-free-iphone-care.exe");
        }

        private void OnBtnDownloadFreeAnyDataRecovery(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.peldabex.example/downloads/peldabex-free-any-data-recovery.exe");
        }

        private void OpenHomeWeb(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.peldabex.example");
        }

        private void OnCheckBoxChange(object sender, RoutedEventArgs e)
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string reibootProgFile = appDataFolder + "\\Peldabex\\Reiboot\\ShowUpgradeDlg";

            CheckBox checkbox = (CheckBox)sender;
            // IsChecked is nullable: checked creates the folder, unchecked deletes it, and an
            // indeterminate state changes nothing, so the folder's presence records the box's
            // state.
            if (checkbox.IsChecked == true)
            {
                if (!Directory.Exists(reibootProgFile))
                {
                    Directory.CreateDirectory(reibootProgFile);
                }

            }
            else
            {
                if ( checkbox.IsChecked == false)
                {
                    if (Directory.Exists(reibootProgFile))
                    {
                        Directory.Delete(reibootProgFile);
                    }
                   
                }
            }
        }

        private void ShowPopupDialog()
        {
            m_timer = new DispatcherTimer();
            m_timer.Interval = TimeSpan.FromSeconds(0.5);
            m_timer.Tick += new EventHandler(timer_Tick);
            m_timer.Start();

            m_timerClose = new DispatcherTimer();
            m_timerClose.Interval = TimeSpan.FromSeconds(60);
            m_timerClose.Tick += new EventHandler(timerClose_Tick);

            DoubleAnimationUsingKeyFrames left;
            SplineDoubleKeyFrame frame;
            // The window starts just past the right edge of the work area and sits on its bottom
            // edge; e.g. with a work area ending at 1920 by 1040 and a 400 by 300 window, Left is
            // 1920 and Top is 740.
            m_screenWidth = SystemParameters.WorkArea.Right;
            this.Left = m_screenWidth;
            this.Top = System.Windows.SystemParameters.WorkArea.Bottom - this.Height;
   
            m_storyboardShow = new Storyboard();
            left = new DoubleAnimationUsingKeyFrames();
            // Slide-in target: Left animates to the right edge minus the width, 1520 in that
            // example, over half a second.
            frame = new SplineDoubleKeyFrame(m_screenWidth - this.Width, KeyTime.FromTimeSpan(TimeSpan.FromSeconds( 0.5)));
            left.KeyFrames.Add(frame);
            m_storyboardShow.Children.Add(left);
            Storyboard.SetTarget(left, this);
            Storyboard.SetTargetProperty(left, new PropertyPath(Window.LeftProperty));


            m_storyboardHide = new Storyboard();
            left = new DoubleAnimationUsingKeyFrames();
            // Slide-out returns Left to the right edge, moving the window fully off the work area
            // before Completed closes it.
            frame = new SplineDoubleKeyFrame(m_screenWidth, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5)));
            left.KeyFrames.Add(frame);
            m_storyboardHide.Children.Add(left);

            m_storyboardHide.Completed += (sender, e) =>
                {
                    this.Close();
                };

            Storyboard.SetTarget(left, this);
            Storyboard.SetTargetProperty(left, new PropertyPath(Window.LeftProperty));
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            m_timer.Stop();
            // The close countdown starts together with the slide-in, so the popup stays about 60
            // seconds before sliding out.
            m_timerClose.Start();
            m_storyboardShow.Begin();
        }

        private void timerClose_Tick(object sender, EventArgs e)
        {
            m_timerClose.Stop();
            m_storyboardHide.Begin();
        }
    }
}
