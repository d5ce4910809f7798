// Stand-in for the Windows Phone 7 framework's System.Windows.Media and Media.Imaging: brushes,
// bitmaps that keep their address, and VisualTreeHelper over the stand-in elements. No drawing.
using System;
using System.IO;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
    }

    public static class Colors
    {
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
    }

    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class ImageSource : DependencyObject { }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference) { return reference.VisualChildren.Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return reference.VisualChildren[childIndex]; }
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions { None, DelayCreation, IgnoreImageCache, BackgroundCreation }

    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>Takes the picture's bytes; the stand-in keeps them undecoded.</summary>
        public void SetSource(Stream streamSource)
        {
            var copy = new MemoryStream();
            streamSource.CopyTo(copy);
            Bytes = copy.ToArray();
        }

        internal byte[] Bytes;
    }

    /// <summary>A picture known by its address; the stand-in neither loads nor draws it.</summary>
    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public Uri UriSource { get; set; }
        public BitmapCreateOptions CreateOptions { get; set; }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public override string ToString() { return UriSource == null ? "(image)" : UriSource.ToString(); }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(BitmapSource source) { Bytes = source.Bytes; PixelWidth = source.PixelWidth; PixelHeight = source.PixelHeight; }
    }

    public static class Extensions
    {
        /// <summary>Writes the bitmap's bytes to the stream as they are.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap.Bytes != null) targetStream.Write(bitmap.Bytes, 0, bitmap.Bytes.Length);
        }
    }
}
