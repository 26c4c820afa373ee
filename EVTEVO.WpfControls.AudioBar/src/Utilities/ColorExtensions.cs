/*
 * Parses a colour string into a WPF Color and blends colours linearly toward black or white by a
 * fraction.
 */
using System.Windows.Media;

namespace EVTEVO.WpfControls.AudioBar.Utilities
{
    public static class ColorExtensions
    {
        public static Color DarkenColor(this Color color, float amount)
        {
            // Each component moves the given fraction of the way to 0. For example, R = 200 with
            // amount 0.3 gives (0 − 200) × 0.3 + 200 = 140.
            var r = (byte)((Colors.Black.R - color.R) * amount + color.R);
            var g = (byte)((Colors.Black.G - color.G) * amount + color.G);
            var b = (byte)((Colors.Black.B - color.B) * amount + color.B);
            // FromRgb makes the result fully opaque, so any alpha in the input is dropped.
            return Color.FromRgb(r, g, b);
        }

        public static Color LightenColor(this Color color, float amount)
        {
            // With R = 100 and amount 0.8, the result is (255 − 100) × 0.8 + 100 = 224.
            var r = (byte)((Colors.White.R - color.R) * amount + color.R);
            var g = (byte)((Colors.White.G - color.G) * amount + color.G);
            var b = (byte)((Colors.White.B - color.B) * amount + color.B);
            return Color.FromRgb(r, g, b);
        }

        public static Color ToColor(this string value)
        {
            return (Color)ColorConverter.ConvertFromString(value);
        }
    }
}
