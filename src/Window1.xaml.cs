using System;
using System.IO;
using System.Windows;

namespace Reiboot
{
    /// <summary>
    /// Main window: the device animation, the About button, and the upgrade popup and trust hint
    /// once it is loaded.
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
            m_btnAbout.SetButtonImage("Image/btn_about.png");
        }

        private void OnBtnAbout(object sender, RoutedEventArgs e)
        {
            AboutDialog dialog = new AboutDialog();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!Directory.Exists(appDataFolder + "\\Peldabex\\Reiboot\\ShowUpgradeDlg"))
            {
                new UpgradeDialog().Show();
            }
            new TrustComputerWidget().Show();
        }
    }
}
