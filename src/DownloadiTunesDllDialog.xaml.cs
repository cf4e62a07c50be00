/*
 * Downloads two driver DLLs into a folder under the user's application data, one after the other,
 * then restarts the application. DownloadDll picks the first missing file and
 * StartToDownloadiTunesDll fetches it asynchronously. On completion, DownloadCompleted chains to
 * the next missing file or starts an eight-second restart countdown. A one-second timer redraws
 * the progress bar from the byte counters that the download callback updates, and m_isDownloading
 * is the shared signal that ends the read loop.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Reiboot.Common;

namespace Reiboot
{
    /// <summary>
    /// DownloadiTunesDlldialog.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadiTunesDllDialog : Window
    {
        #region 下载相关信息
        string m_iTunesDllPath;
        string m_iTunesMobileDevicePath;
        /// <summary>
        /// Bytes written for the current file; reset to zero when each file finishes, so the
        /// progress bar restarts for each file.
        /// </summary>
        int m_downloadBytes;
        /// <summary>
        /// Content length of the current response, which is -1 when the server sends none.
        /// </summary>
        long m_totalBytes;
        bool m_isDownloading;
        readonly DispatcherTimer m_timer;
        readonly DispatcherTimer _restartTimer;
        /// <summary>
        /// Set only once both files exist, and checked by the completion callback to decide whether
        /// to show the reboot button.
        /// </summary>
        bool m_isCompleted;
        #endregion
        #region 构造函数
        public DownloadiTunesDllDialog()
        {
            InitializeComponent();
            m_btnClose.SetButtonImage("Image/button_close.png");
            string strBtnReboot = App.Current.FindResource("BtnReboot").ToString();
            m_btnReboot.SetButtonImage(strBtnReboot);
            m_timer = new DispatcherTimer();
            m_timer.Interval = TimeSpan.FromSeconds(1.0);
            m_timer.Tick += new EventHandler(updateDownloadData);

            _restartTimer = new DispatcherTimer();
            _restartTimer.Interval = TimeSpan.FromSeconds(1.0);
            _restartTimer.Tick += new EventHandler(RestartApp);

            m_isCompleted = false;
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            m_iTunesMobileDevicePath = appDataFolder + "\\Peldabex\\Driver\\iTunesMobileDevice.dll";
            m_iTunesDllPath = appDataFolder + "\\Peldabex\\Driver\\iTunes.dll";
        }
        #endregion
        #region 事件


        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            if (e.GetPosition(this).Y < 30)
            {
                this.DragMove();
            }
        }
        private void OnbtnClose(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void OnBtnReboot(object sender, RoutedEventArgs e)
        {
            try
            {
                var process = new System.Diagnostics.Process();
                // Starts a new copy of the executable from the application's base directory, then
                // shuts this one down; if starting fails, the message is shown and the app keeps
                // running.
                process.StartInfo.FileName = (AppDomain.CurrentDomain.BaseDirectory + "Reiboot.exe");
                process.StartInfo.UseShellExecute = false;
                process.Start();
                App.Current.Shutdown();
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }
        #endregion
        /// <summary>
        /// Returns true only when both DLLs exist; otherwise it also creates the driver folder so a
        /// download can write into it. The path fields are refreshed as a side effect.
        /// </summary>
        public bool IsiTunesDllExist()
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            m_iTunesMobileDevicePath = appDataFolder + "\\Peldabex\\Driver\\iTunesMobileDevice.dll";
            m_iTunesDllPath = appDataFolder + "\\Peldabex\\Driver\\iTunes.dll";

            if (File.Exists(m_iTunesDllPath) && File.Exists(m_iTunesMobileDevicePath))
            {
                return true;
            }
            else
            {
                string strDriverPath = appDataFolder + "\\Peldabex\\Driver";
                if (!Directory.Exists(strDriverPath))
                {
                    Directory.CreateDirectory(strDriverPath);
                }
                return false;
            }
        }

        #region 下载部分

        public void DownloadDll()
        {
            // Only the first missing file is started here; the second is picked up by
            // DownloadCompleted when the first finishes.
            if (!File.Exists(m_iTunesDllPath))
            {
                string uriString = "http://www.peldabex.example/downloads/iTunes.dll";
                StartToDownloadiTunesDll(uriString, m_iTunesDllPath);
                m_tbDownloadInfo.Text = "Current downloading: iTunes.dll";
            }
            else if (!File.Exists(m_iTunesMobileDevicePath))
            {
                string uriString = "http://www.peldabex.example/downloads/iTunesMobileDevice.dll";
                StartToDownloadiTunesDll(uriString, m_iTunesMobileDevicePath);
                m_tbDownloadInfo.Text = "Current downloading:iTunesMobileDevice.dll";
            }
        }

        public void StartToDownloadiTunesDll(string uri, string filePath)
        {
            // This is queued to the dispatcher, so when called from DownloadDll on the UI thread
            // it runs after the caller sets its own status text, and replaces that text with the
            // localized string.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (filePath == m_iTunesDllPath)
                    {
                        m_tbDownloadInfo.Text = this.FindResource("DownloadiTunesInfo").ToString();
                    }
                    else
                    {
                        m_tbDownloadInfo.Text = this.FindResource("DownloadMobileInfo").ToString();
                    }
                }));
            m_isDownloading = true;
            m_timer.Start();
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.BeginGetResponse(ar =>
            {
                try
                {
                    using (var response = webRequest.EndGetResponse(ar))
                    {
                        // The callback runs off the UI thread, so every control update below goes
                        // through the dispatcher.
                        m_totalBytes = response.ContentLength;
                        using (var fs = new FileStream(filePath, FileMode.OpenOrCreate))
                        using (var s = response.GetResponseStream())
                        {
                            while (m_isDownloading)
                            {
                                var buffer = new byte[1024 * 100];
                                var readBytes = s.Read(buffer, 0, buffer.Length);
                                if (readBytes > 0)
                                {
                                    fs.Write(buffer, 0, readBytes);
                                    m_downloadBytes += readBytes;
                                }
                                else if (m_totalBytes > 0)
                                {
                                    throw new EndOfStreamException();
                                }
                                // A known length ends the loop when the count matches, e.g.
                                // 250,000 of 250,000 bytes; an unknown length of -1 ends it at the
                                // first zero read.
                                if (m_downloadBytes == m_totalBytes || readBytes == 0)
                                {
                                    // Called before the queued UI update, so m_isCompleted is
                                    // already set when the last file finishes and the reboot
                                    // button can appear.
                                    DownloadCompleted();
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        m_progressBar.SetProgressValue(100);
                                        if (m_isCompleted)
                                        {
                                            m_btnReboot.Visibility = System.Windows.Visibility.Visible;
                                        }
                                    }));
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception downloadErr)
                {
                    m_isDownloading = false;
                    m_timer.Stop();
                    // The partial file is deleted so a later existence check does not treat it as
                    // a finished download.
                    File.Delete(filePath);
                    this.Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(downloadErr.Message)));
                }
            }, null);
        }

        private void DownloadCompleted()
        {
            // Clearing the flag, stopping the timer and zeroing the counter before the next
            // request keeps the progress bar from mixing two files' byte counts.
            m_isDownloading = false;
            m_timer.Stop();
            m_downloadBytes = 0;
            if (!File.Exists(m_iTunesDllPath))
            {
                string uriString = "http://www.peldabex.example/downloads/iTunes.dll";
                StartToDownloadiTunesDll(uriString, m_iTunesDllPath);
            }
            else if (!File.Exists(m_iTunesMobileDevicePath))
            {
                string uriString = "http://www.peldabex.example/downloads/iTunesMobileDevice.dll";
                StartToDownloadiTunesDll(uriString, m_iTunesMobileDevicePath);
            }
            else
            {
                m_isCompleted = true;
                _restartTimer.Start();
            }
        }

       int seconds = 8;
        
        void updateDownloadData(object sender, EventArgs e)
        {
            // Percent of the current file, e.g. 512,000 of 1,024,000 bytes gives 50.
            double progressBarValue = m_downloadBytes * 100.0 / m_totalBytes;
            m_progressBar.SetProgressValue(progressBarValue);
        }

        void RestartApp(object sender,EventArgs e)
        {
            // The counter drops before it is displayed, so the ticks show 7 down to 0 and the
            // restart happens on the eighth tick, about eight seconds after the countdown starts.
            seconds--;
            string sec = this.FindResource("Restart").ToString();
            string second = this.FindResource("Seconds").ToString();
            string restartInfo = sec + seconds.ToString() + second;
            m_tbDownloadInfo.Text = restartInfo;
            if (seconds <= 0)
            {
                _restartTimer.Stop();
                try
                {
                    System.Reflection.Assembly.GetEntryAssembly();
                    System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + "Reiboot.exe");
                    App.Current.Shutdown();
                }
                catch (Exception restartErr)
                {
                    MessageBox.Show(restartErr.Message);
                }
            }
        }

        #endregion
    }
}
