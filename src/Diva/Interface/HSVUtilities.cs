/*
 * Converts between HSL and RGB using the common two-temporary formula. HSLColor builds an opaque
 * RGB colour from hue, saturation and lightness, all in the 0–1 range. RGBtoHSL goes the other
 * way, but it returns the result packed in a Color, with hue in r, saturation in g and lightness
 * in b.
 */
using UnityEngine;

namespace Diva.Interface
{
    public static class HSVUtilities
    {
        private static float GetColorComponent(float temp1, float temp2, float temp3)
        {
            // After wrapping, the thresholds 1/6, 1/2 and 2/3 split the hue circle into rising,
            // flat-high, falling and flat-low parts of each channel.
            temp3 = MoveIntoRange(temp3);
            if (temp3 < 0.16666667f)
            {
                return temp1 + (temp2 - temp1) * 6f * temp3;
            }
            if (temp3 < 0.5f)
            {
                return temp2;
            }
            if (temp3 < 0.6666667f)
            {
                return temp1 + (temp2 - temp1) * (0.6666667f - temp3) * 6f;
            }
            return temp1;
        }

        public static Color HSLColor(float hue, float saturation, float luminosity)
        {
            float red = 0f;
            float green = 0f;
            float blue = 0f;

            // Zero lightness stays black, and zero saturation gives a grey equal to the lightness.
            if (luminosity != 0f)
            {
                if (saturation == 0f)
                {
                    blue = luminosity;
                    green = luminosity;
                    red = luminosity;
                }
                else
                {
                    float temp2 = GetTemp2(hue, saturation, luminosity);
                    float temp1 = 2f * luminosity - temp2;

                    // The red, green and blue channels sample the hue one third apart. For
                    // example, hue 0.25 at s = 1 and l = 0.5 gives temp2 = 1 and temp1 = 0. Red
                    // samples 0.583, which gives 0.5; green samples 0.25, which gives 1; blue
                    // samples -0.083, wrapped to 0.917, which gives 0.
                    red = GetColorComponent(temp1, temp2, hue + 0.33333334f);
                    green = GetColorComponent(temp1, temp2, hue);
                    blue = GetColorComponent(temp1, temp2, hue - 0.33333334f);
                }
            }

            return new Color(red, green, blue, 1f);
        }

        /// <summary>
        /// Wraps by a single step, which is enough for the hue ± 1/3 values HSLColor passes when
        /// hue is in 0–1.
        /// </summary>
        private static float MoveIntoRange(float temp3)
        {
            if (temp3 < 0f)
            {
                temp3 += 1f;
            }
            else if (temp3 > 1f)
            {
                temp3 -= 1f;
            }
            return temp3;
        }

        private static float GetTemp2(float hue, float saturation, float luminosity)
        {
            float temp2;
            if (luminosity < 0.5f)
            {
                temp2 = luminosity * (1f + saturation);
            }
            else
            {
                temp2 = luminosity + saturation - luminosity * saturation;
            }
            return temp2;
        }

        public static Color RGBtoHSL(Color c)
        {
            // The strict comparisons send ties to the later channel. For yellow (1,1,0), for
            // example, both max and the hue branch pick green, giving h = (0 - 1) / 1 + 2 = 1, and
            // 1 / 6 after the division.
            float max = c.r > c.g && c.r > c.b ? c.r : (c.g > c.b ? c.g : c.b);
            float min = c.r < c.g && c.r < c.b ? c.r : (c.g < c.b ? c.g : c.b);

            float h, s, l = (max + min) / 2.0f;

            if (max == min)
            {
                h = s = 0.0f;
            }
            else
            {
                float d = max - min;
                // For pure red, l = 0.5, which is not above 0.5, so s = 1 / (1 + 0) = 1; hue comes
                // out as 0.
                s = l > 0.5f ? d / (2.0f - max - min) : d / (max + min);

                if (c.r > c.g && c.r > c.b)
                    h = (c.g - c.b) / d + (c.g < c.b ? 6.0f : 0.0f);

                else if (c.g > c.b)
                    h = (c.b - c.r) / d + 2.0f;

                else
                    h = (c.r - c.g) / d + 4.0f;

                h /= 6.0f;
            }

            Color rgb = new Color(h, s, l);

            return rgb;
        }
    }
}
