/*
 * Precomputes a fixed list of distinct bright colors when constructed and hands them out one by
 * one in order. Hues step by the golden ratio so that neighbouring colors sit far apart on the
 * color wheel, and saturation is randomised for each instance. FromHsv turns each hue, saturation
 * and value triple into an opaque RGB Color.
 */
using System;
using System.Drawing;

namespace CALVAREN.Writer.Helper
{    
    public class ColorHelper
    {
        private static readonly double GoldenRatio = (1 + Math.Sqrt(5)) / 2;
        private readonly Color[] _preComputedColors;

        /// <summary>
        /// Starts at -1 so the first GetNextColor call returns index 0.
        /// </summary>
        private int _currentIndex = -1;

        /// <summary>
        /// Precompute a number of well-distributed colors using golden ratio hue steps
        /// </summary>
        /// <param name="numberOfColors"></param>
        public ColorHelper(int numberOfColors)
        {
            //create array to add
            _preComputedColors = new Color[numberOfColors];

            int i;
            //create random number, to not generate the same colors every run
            var random = new Random();
            for (i = 0; i < numberOfColors; i++)
            {
                // The fractional part of (i+1)·φ spreads hues over [0,1): i=0 gives 0.618, i=1
                // gives 0.236 and i=2 gives 0.854.
                var hue = (i + 1) * GoldenRatio % 1;
                var saturation = NextDoubleInRange(random, 0.8, 0.99);
                var color = FromHsv(hue, saturation, 0.99);
                _preComputedColors[i] = color;
            }
        }

        /// <summary>
        /// Get next color
        /// </summary>
        /// <returns>Color</returns>
        public Color GetNextColor()
        {
            // The index is not wrapped, so callers may make at most numberOfColors calls before
            // the array index goes out of range.
            _currentIndex++;
            return _preComputedColors[_currentIndex];
        }

        private static double NextDoubleInRange(Random random, double from, double to)
        {
            // Maps NextDouble's [0,1) onto [from, to); for example, 0.5 in [0.8, 0.99) gives
            // 0.895.
            return random.NextDouble() * (to - from) + from;
        }

        private static Color FromHsv(double hue, double saturation, double value)
        {
            double rChannel;
            double gChannel;
            double bChannel;

            // For hue in [0,1), hi is a sector from 0 to 5 and f is the position within it; for
            // example, hue 0.618 gives hue·6 = 3.708, so hi is 3 and f is 0.708.
            var hi = Math.Floor(hue * 6);
            var f = hue * 6 - hi;
            var p = value * (1 - saturation);
            var q = value * (1 - f * saturation);
            var t = value * (1 - (1 - f) * saturation);

            switch (hi % 6)
            {
                case 0:
                    rChannel = value;
                    gChannel = t;
                    bChannel = p;
                    break;
                case 1:
                    rChannel = q;
                    gChannel = value;
                    bChannel = p;
                    break;
                case 2:
                    rChannel = p;
                    gChannel = value;
                    bChannel = t;
                    break;
                case 3:
                    rChannel = p;
                    gChannel = q;
                    bChannel = value;
                    break;
                case 4:
                    rChannel = t;
                    gChannel = p;
                    bChannel = value;
                    break;
                case 5:
                    rChannel = value;
                    gChannel = p;
                    bChannel = q;
                    break;
                default:
                    rChannel = 0;
                    gChannel = 0;
                    bChannel = 0;
                    break;
            }

            // The casts truncate: with saturation 0.9 and value 0.99, hue 0.618 yields p 0.099 and
            // q 0.359, so case 3 gives RGB (25, 91, 252).
            return Color.FromArgb(255, (byte) (rChannel * 255), (byte) (gChannel * 255), (byte) (bChannel * 255));
        }
    }
}
