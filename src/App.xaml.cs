/*
 * Sets up the application at startup. It reads a language choice from the registry and moves the
 * matching string dictionary to the end of the merged resources. It then opens either a dialog
 * that fetches two missing driver DLLs or the main window. Shutdown mode stays at explicit
 * shutdown while windows are created and is switched back to last-window-close afterwards. Any
 * unhandled exception in the app domain is shown as a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.IO;

namespace Reiboot
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
            RegistryKey key = registryKey.OpenSubKey("SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Peldabex Reiboot");
            string appLanguage = "";
            // A missing key leaves the language empty, which falls through to the English branch
            // below.
            if (key != null)
            {
                appLanguage = key.GetValue("AppLanguage", "").ToString();
                key.Close();
            }

            var resDictionaries = new List<ResourceDictionary>();

            foreach (ResourceDictionary resourceDictionary in App.Current.Resources.MergedDictionaries)
            {
                resDictionaries.Add(resourceDictionary);
            }

            string requestedCulture = "";
            if (appLanguage.Equals("english"))
            {
                requestedCulture = "EnglishStringResource.xaml";
            }
            else if (appLanguage.Equals("japanese"))
            {
                requestedCulture = "JapanStringResource.xaml";
            }
            else
            {
                requestedCulture = "EnglishStringResource.xaml";
            }

            // Matching uses the dictionary's exact original source string, so a language only
            // takes effect if a dictionary was merged under that exact name; otherwise English is
            // looked up again.
            var rd = resDictionaries.FirstOrDefault<ResourceDictionary>(d => d.Source.OriginalString.Equals(requestedCulture));
            if (rd == null)
            {
                requestedCulture = "EnglishStringResource.xaml";
                rd = resDictionaries.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            }
            
            if (rd != null)
            {
                // Removing and re-adding moves the dictionary to the end of the list; WPF searches
                // merged dictionaries from last to first, so its strings win over any earlier
                // dictionary with the same keys.
                App.Current.Resources.MergedDictionaries.Remove(rd);
                App.Current.Resources.MergedDictionaries.Add(rd);
            }

            // Explicit shutdown keeps the process running while the first window is created and
            // shown, even if no window is open at some point.
            App.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string iTunesMobileDevicePath = appDataFolder + "\\Peldabex\\Driver\\iTunesMobileDevice.dll";
            string iTunesDllPath = appDataFolder + "\\Peldabex\\Driver\\iTunes.dll";

            string driverPath = appDataFolder + "\\Peldabex\\Driver";


            // Both DLLs must exist to skip the download; if either is missing, the folder is
            // created and the download dialog takes over.
            if (!File.Exists(iTunesDllPath) || !File.Exists(iTunesMobileDevicePath))
            {
                if (!Directory.Exists(driverPath))
                {
                    Directory.CreateDirectory(driverPath);
                }

                DownloadiTunesDllDialog iTunesDialog = new DownloadiTunesDllDialog();
                iTunesDialog.Show();

                iTunesDialog.DownloadDll();
            }
            else
            {
              
                Window1 dialog = new Window1();
                dialog.Show();
            }

            App.Current.ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
            Console.WriteLine(App.Current.ShutdownMode.ToString() + "-----------");
            Window mainWindow = App.Current.MainWindow;
            Console.WriteLine(mainWindow.Title + "*************");
        }

        public App() : base()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            MessageBox.Show(ex.Message);
        }
    }
}
