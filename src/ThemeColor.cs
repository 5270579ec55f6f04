/*
 * Lightens or darkens a color while keeping its alpha. Negative factors scale the channels toward
 * black, and positive ones move them toward white.
 */
using System.Drawing;

namespace PrivaNo
{
    public static class ThemeColor
    {
        public static Color ChangeColorBrightness(Color color, double correctionFactor)
        {
            double red = color.R;
            double green = color.G;
            double blue = color.B;

            if (correctionFactor < 0)
            {
                // For example, R=100 with a factor of -0.2 gives 100*0.8=80.
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                // For example, R=100 with a factor of 0.5 gives 155*0.5+100=177.5, which the byte
                // cast truncates to 177.
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return Color.FromArgb(color.A, (byte)red, (byte)green, (byte)blue);
        }
    }
}
