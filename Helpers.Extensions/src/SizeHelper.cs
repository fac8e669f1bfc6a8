/*
 * Arithmetic extensions for System.Drawing sizes: adding widths and heights, and scaling both by a
 * decimal factor.
 */
using System.Drawing;

namespace Helpers.Extensions
{
    public static class SizeHelper
    {
        public static Size Plus(this Size size, int width, int height)
        {
            return new Size(size.Width + width, size.Height + height);
        }

        public static Size Plus(this Size size, Size additionalSize)
        {
            return new Size(size.Width + additionalSize.Width,
                            size.Height + additionalSize.Height);
        }

        /// <summary>
        /// The products are truncated toward zero, so (15,9) times 0.5 gives (7,4). A product
        /// outside the int range throws OverflowException.
        /// </summary>
        public static Size Times(this Size size, decimal multiplier)
        {
            return new Size((int)(size.Width * multiplier),
                (int)(size.Height * multiplier));
        }
    }
}
