/*
 * Plays an animated GIF inside a WPF Image by driving System.Drawing's ImageAnimator. Setting
 * GifPath loads the file from the application base directory, stops and disposes any earlier
 * bitmap, starts the animation and sizes the control to the GIF. Frame-change events are posted to
 * the Dispatcher, where FrameUpdatedCallback advances the frame and replaces Source with a new
 * BitmapSource built by GetBitmapSource.
 */
using System;
using System.Windows.Interop;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;


namespace Reiboot.Common
{
    class XGifMovie : System.Windows.Controls.Image
    {
        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates for each frame.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// _bitmap is the animated source image; _bitmapSource is the WPF copy of its current
        /// frame, rebuilt on each frame change.
        /// </summary>
        private Bitmap _bitmap;
        private BitmapSource _bitmapSource;

        public string GifPath
        {
            get { return (string)GetValue(GifPathProperty); }
            set { SetValue(GifPathProperty, value); }
        }

        public static readonly DependencyProperty GifPathProperty = DependencyProperty.Register("GifPath", typeof(string), typeof(XGifMovie), new PropertyMetadata(new PropertyChangedCallback(PathChanged)));


        static void PathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XGifMovie gifMovie = (XGifMovie)d;

            String basePath = System.AppDomain.CurrentDomain.BaseDirectory;
            String filePath = basePath + e.NewValue.ToString();
            filePath.Replace("\\","/");

            // Stopping with the same handler before disposing detaches the old bitmap from
            // ImageAnimator, so its frame events no longer reach this control.
            if (gifMovie._bitmap != null)
            {
                ImageAnimator.StopAnimate(gifMovie._bitmap, gifMovie.OnFrameChanged);
                gifMovie._bitmap.Dispose();
            }
            gifMovie._bitmap = (Bitmap)System.Drawing.Image.FromFile(filePath);

          
            ImageAnimator.Animate(gifMovie._bitmap, gifMovie.OnFrameChanged);
            gifMovie._bitmapSource = gifMovie.GetBitmapSource();
            gifMovie.Source = gifMovie._bitmapSource;
           
            gifMovie.Width = gifMovie._bitmap.Width;
            gifMovie.Height = gifMovie._bitmap.Height;
        }
      
      

        private void OnFrameChanged(object sender, EventArgs e)
        {
            // Posts the work to the control's Dispatcher, because Source and rendering may only be
            // changed on the thread that owns the control.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                    new FrameUpdatedEventHandler(FrameUpdatedCallback));
        }

      
        private void FrameUpdatedCallback()
        {
            // Advances every image animated by ImageAnimator whose next frame is due, including
            // _bitmap.
            ImageAnimator.UpdateFrames();

            // Frames are only rendered after PathChanged has built the first source.
            if (_bitmapSource != null)
            {
                _bitmapSource.Freeze();
                _bitmapSource = GetBitmapSource();


                Source = _bitmapSource;
                InvalidateVisual();
            }
        }
      
        /// <summary>
        /// Copies the current frame into a new BitmapSource through an HBITMAP, storing it in
        /// _bitmapSource as well as returning it. The finally block deletes the handle even when
        /// the conversion throws.
        /// </summary>
        private BitmapSource GetBitmapSource()
        {
            IntPtr handle = IntPtr.Zero;

            try
            {
                handle = _bitmap.GetHbitmap();
                _bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    DeleteObject(handle);
                }
            }
            return _bitmapSource;
        }
        public delegate void FrameUpdatedEventHandler();
      
    }
}
