/*
 * Picks black or white text for a background color by converting each sRGB channel to linear
 * light, weighting the channels into relative luminance and comparing the result with a fixed
 * cutoff.
 */
using Avalonia.Media;
using System;

namespace Customizer.Extensions;

public static class ColorAssist
{
    public static Color ContrastingForegroundColor(this Color color)
    {
        if (!color.IsLightColor()) return Colors.White;

        return Colors.Black;
    }

    private static bool IsLightColor(this Color color)
    {
        static double rgb_srgb(double d)
        {
            d /= 255.0;
            if (d <= 0.03928)
                return d / 12.92;
            return Math.Pow((d + 0.055) / 1.055, 2.4);
        }

        var r = rgb_srgb(color.R);
        var g = rgb_srgb(color.G);
        var b = rgb_srgb(color.B);

        // linear luminance per the WCAG definition
        var luminance = 0.2126 * r + 0.7152 * g + 0.0722 * b;

        // Pure white gives luminance 1.0 and so black text, while pure black gives 0 and so white
        // text.
        return luminance > 0.179;
    }
}
