/*
 * A ProgressBar that takes its images and percentage label from dependency properties and from its
 * control template. Image values are appended to the application base directory to form a path,
 * and setting BottomImage resizes the control to that image's pixel size. The constructor fixes
 * the range at 0 to 100, starting at 0. SetProgressValue then sets the bar value and writes a
 * percentage text with two decimals into a TextBlock found in the applied template, so it can only
 * work once the template has been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Reiboot.Common
{
    public partial class ImageProgressBar : ProgressBar
    {
        private int cornerRadius;
        /// <summary>
        /// Registered with a change callback that turns the string into a path by appending it to
        /// the application base directory.
        /// </summary>
        public static readonly DependencyProperty TopImageProperty =
       DependencyProperty.Register(
            "TopImage",
            typeof(string),
            typeof(ImageProgressBar), new PropertyMetadata(new PropertyChangedCallback(TopImageChanged)));
        public string TopImage
        {
            get { return (string)GetValue(TopImageProperty); }
            set { SetValue(TopImageProperty, value); }
        }
        /// <summary>
        /// Setting this runs BottomImageChanged, which resizes the control to the referenced image.
        /// </summary>
        public static readonly DependencyProperty BottomImageProperty =
         DependencyProperty.Register(
             "BottomImage",
             typeof(string),
             typeof(ImageProgressBar), new FrameworkPropertyMetadata(new PropertyChangedCallback(BottomImageChanged)));
        public string BottomImage
        {
            get { return (string)GetValue(BottomImageProperty); }
            set { SetValue(BottomImageProperty, value); }
        }
        public static readonly DependencyProperty PercentageVisibilityProperty =
      DependencyProperty.Register(
          "PercentageVisibility",
          typeof(Visibility),
          typeof(ImageProgressBar),new PropertyMetadata(new PropertyChangedCallback(PercentageVisibilityChanged)));
        public Visibility PercentageVisibility
        {
            get { return (Visibility)GetValue(PercentageVisibilityProperty); }
            set { SetValue(PercentageVisibilityProperty, value); }
        }

        /// <summary>
        /// Plain CLR property backed by a field rather than a dependency property, so it cannot be
        /// a binding target and raises no change notification.
        /// </summary>
        public int CornerRadius
        {
            get
            {
                return this.cornerRadius;
            }
            set
            {
                this.cornerRadius = value;
            }
        }
        /// <summary>
        /// The 0 to 100 range set here is what lets SetProgressValue write its value directly as a
        /// percentage.
        /// </summary>
        public ImageProgressBar()
        {
            this.InitializeComponent();
            //Initialize to 0
            this.Value = 0.0;
            //Minimum =0
            this.Minimum = 0;
            //Maximum = 100
            this.Maximum = 100;

        }

        private static void TopImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {


            String basePath = System.AppDomain.CurrentDomain.BaseDirectory;
            String filePath = basePath + e.NewValue.ToString();
            filePath.Replace("\\", "/");
            BitmapImage topImage = new BitmapImage(new Uri(filePath, UriKind.RelativeOrAbsolute));
          

        }

        private static void BottomImageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {


            String basePath = System.AppDomain.CurrentDomain.BaseDirectory;
            // Plain string concatenation, so the value must be relative to the base directory and
            // non-null, since ToString on a null new value throws.
            String filePath = basePath + e.NewValue.ToString();
            filePath.Replace("\\", "/");
            // The control's Width and Height are then set to this image's pixel dimensions, so a
            // 300 by 20 pixel image gives a 300 by 20 bar.
            BitmapImage bottomImage = new BitmapImage(new Uri(filePath,UriKind.RelativeOrAbsolute));
            (sender as ImageProgressBar).Width = bottomImage.PixelWidth;
            (sender as ImageProgressBar).Height = bottomImage.PixelHeight;

        }

        private static void PercentageVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ImageProgressBar progress = (ImageProgressBar)sender;
            progress.PercentageVisibility = (Visibility)e.NewValue;

        }

        public void SetProgressValue(double value)
        {
            // Negative values are ignored, leaving the bar and its text unchanged.
            if (value >= 0)
            {
      
            Console.WriteLine(value + "--------------------");
            // Integer arithmetic truncates: for 42.567, (int)(4256.7) is 4256, and 4256/100 is 42,
            // so Value becomes 42, while the next line divides by 100.0 to get 42.56 for the text
            // "42.56%".
            this.Value = (int)(value * 100)/100;
            value = (int)(value * 100)/100.0;
            String percentage = value + "%";
            //Access the control in the templates per name
            TextBlock txt = (this.Template.FindName("percentage", this) as TextBlock);
            // Needs the applied template to hold a TextBlock named percentage; otherwise FindName
            // gives null and this line throws a NullReferenceException.
            txt.Text = percentage;
            }
        }
    }
}
