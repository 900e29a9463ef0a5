using System.Collections.Generic;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2"); }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public abstract class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class GradientStopCollection : List<GradientStop> { }

    public class LinearGradientBrush : Brush
    {
        public LinearGradientBrush(GradientStopCollection gradientStopCollection, double angle) { }
    }

    public abstract class ImageSource : DependencyObject { }

    public static class VisualTreeHelper
    {
        /// <summary>The elements drawn at a point of the host; nothing is drawn here, so none.</summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            return new UIElement[0];
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : System.Windows.Media.ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>Takes the image (PNG or JPEG, the formats Silverlight decodes) from the stream;
        /// only its pixel size is read, as nothing is drawn.</summary>
        public void SetSource(System.IO.Stream streamSource)
        {
            if (streamSource.CanSeek) streamSource.Position = 0;
            byte[] b = new byte[streamSource.CanSeek ? streamSource.Length : 0];
            int n = 0, r;
            while (n < b.Length && (r = streamSource.Read(b, n, b.Length - n)) > 0) n += r;
            if (n >= 24 && b[0] == 0x89 && b[1] == (byte)'P')
            {
                PixelWidth = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                PixelHeight = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return;
            }
            for (int i = 2; n > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 8 < n; i += 2 + ((b[i + 2] << 8) | b[i + 3]))
            {
                byte marker = b[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    PixelHeight = (b[i + 5] << 8) | b[i + 6];
                    PixelWidth = (b[i + 7] << 8) | b[i + 8];
                    return;
                }
            }
            throw new Exception("The image is not a PNG or JPEG image.");
        }
    }

    /// <summary>An image by address; nothing is drawn, so it is not loaded.</summary>
    public class BitmapImage : BitmapSource
    {
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }
}

namespace System.Windows.Input
{
    public enum Key { None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Delete = 19, D0 = 20, D1, D2, D3, D4, D5, D6, D7, D8, D9, NumPad0 = 68, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9 }

    [Flags]
    public enum ModifierKeys { None = 0, Alt = 1, Control = 2, Shift = 4 }

    /// <summary>The modifier keys held down; none, as no keyboard is attached.</summary>
    public static class Keyboard
    {
        public static ModifierKeys Modifiers { get { return ModifierKeys.None; } }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; set; }
        public bool Handled { get; set; }
    }
}
