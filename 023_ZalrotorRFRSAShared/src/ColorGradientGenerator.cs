/*
 * Builds intensity color lookup tables for display gradients. Entry 0 is always fully transparent
 * black for no signal, and the chosen IntensityColor appends its ramp after it. Single-hue ramps
 * run the channel value from 182 to 255 while alpha rises from 159 to 223, giving 75 entries in
 * all. Temperature and Spectral add four opaque 256-step sweeps after their ramp, for 1099
 * entries, and BinaryCyan gives just 2. An enum value with no case yields only the no-signal
 * entry.
 */
using System.Collections;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{
    public class ColorGradientGenerator
    {
        /// <summary>
        /// Top alpha. Ramp alpha is i·224/256 with integer division, so i = 182 gives 159 and i =
        /// 255 gives 223.
        /// </summary>
        const int alpha = 224;
        /// <summary>
        /// Lowest channel value in each fading ramp, so every ramp has 256 − 182 = 74 steps.
        /// </summary>
        const int threshold = 182;

        public static Color [] GenerateColors(IntensityColor color)
        {
            ArrayList colors = new ArrayList();
            
            // No-signal color.
		    colors.Add(Color.FromArgb(0, Color.Black));
            // Each Map method only appends, so entry 0 stays the no-signal color whatever the
            // selection.
            switch (color)
            {
                case IntensityColor.Red:
                    MapRed(colors);
                    break;
                case IntensityColor.Green:
                    MapGreen(colors);
                    break;
                case IntensityColor.Blue:
                    MapBlue(colors);
                    break;
                case IntensityColor.Cyan:
                    MapCyan(colors);
                    break;
                case IntensityColor.Yellow:
                    MapYellow(colors);
                    break;
                case IntensityColor.Magenta:
                    MapMagenta(colors);
                    break;
                case IntensityColor.Gray:
                    MapGray(colors);
                    break;
                case IntensityColor.BinaryCyan:
                    MapBinaryCyan(colors);
                    break;
                case IntensityColor.Temperature:
		            MapTemperature(colors);
                    break;
                case IntensityColor.Spectral:
                    MapSpectral(colors);
                    break;
            }

            // ToArray with typeof(Color) produces a typed array, which the cast needs because the
            // ArrayList holds boxed Colors.
            return (Color [])colors.ToArray(typeof(Color));
        }

        private static void MapRed(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, i, 0, 0));
        }

        private static void MapGreen(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, 0, i, 0));
        }

        private static void MapBlue(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, 0, 0, i));
        }

        private static void MapCyan(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
                colors.Add(Color.FromArgb(i * alpha / 256, 0, i, i));
        }

        private static void MapYellow(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, i, i, 0));
        }

        private static void MapMagenta(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, i, 0, i));
        }

        private static void MapGray(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, i, i, i));
        }

        /// <summary>
        /// A single cyan entry at alpha 224, so the table has only off and on.
        /// </summary>
        private static void MapBinaryCyan(ArrayList colors)
        {
		    colors.Add(Color.FromArgb(alpha, 0, 255, 255));
        }

        /// <summary>
        /// A dark blue fade, then blue→cyan, cyan→green, green→yellow and yellow→red, with each
        /// sweep 256 steps at alpha 224.
        /// </summary>
        private static void MapTemperature(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
		        colors.Add(Color.FromArgb(i * alpha / 256, 0, 0, i));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 0, i, 255));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 0, 255, 255 - i));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, i, 255, 0));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 255, 255 - i, 0));
        }

        /// <summary>
        /// A red fade, then red→yellow, yellow→green, green→cyan and cyan→blue, which is the
        /// reverse hue order of MapTemperature.
        /// </summary>
        private static void MapSpectral(ArrayList colors)
        {
            for (int i = threshold; i < 256; ++i)
                colors.Add(Color.FromArgb(i * alpha / 256, i, 0, 0));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 255, i, 0));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 255 - i, 255, 0));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 0, 255, i));

            for (int i = 0; i < 256; ++i)
                colors.Add(Color.FromArgb(alpha, 0, 255 - i, 255));
        }
    }
}
