/*
 * A Button that takes its size values from an image file. SetButtonImage records the path, loads
 * the image from the application base directory and sets btnWidth and btnHeight from its pixel
 * size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Reiboot.Common
{
    public partial class XImageButton : Button
    {
        /// <summary>
        /// Plain auto-properties, so changing them raises no notification.
        /// </summary>
        public String btnImage { get; set; }
        public double btnWidth { get; set; }
        public double btnHeight { get; set; }
        public XImageButton()
        {
            InitializeComponent();

        }

        public void SetButtonImage(String img)
        {
          this.btnImage = img;
            // A null or empty path is stored and the method returns, leaving the earlier width and
            // height in place.
            if (String.IsNullOrEmpty(this.btnImage))
            {
                return;
            }


            String basePath = System.AppDomain.CurrentDomain.BaseDirectory;
            String filePath = basePath + this.btnImage;
            filePath.Replace("\\", "/");
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(filePath, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            // Integer division: a 402-pixel-wide image gives a btnWidth of 100, while the full
            // pixel height is used.
            btnWidth = bitmap.PixelWidth / 4;
            btnHeight = bitmap.PixelHeight;
        }

    }
}
