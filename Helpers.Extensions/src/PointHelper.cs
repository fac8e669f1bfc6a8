/*
 * Extension methods for System.Drawing points: shifting a point by a size, reinterpreting a point
 * as a size, and building the rectangle spanned by two corner points given in any order.
 */
using System.Drawing;

namespace Helpers.Extensions
{
    public static class PointHelper
    {
        public static Point Add(this Point point, Size offset)
        {
            return new Point(point.X + offset.Width, point.Y + offset.Height);
        }

        public static Size ToSize(this Point point)
        {
            return new Size(point.X, point.Y);
        }

        /// <summary>
        /// Either point may be the top-left corner. Each axis takes the smaller coordinate as the
        /// origin and the difference as the extent, so (5,2) and (1,7) give a rectangle at (1,2)
        /// sized 4 by 5. Equal coordinates give zero width or height.
        /// </summary>
        public static Rectangle ToRectangle(this Point firstPoint, Point secondPoint)
        {
            int firstX = firstPoint.X;
            int secondX = secondPoint.X;
            int minX;
            int sizeX;

            if (firstX < secondX)
            {
                minX = firstX;
                sizeX = secondX - firstX;
            }
            else
            {
                minX = secondX;
                sizeX = firstX - secondX;
            }

            int firstY = firstPoint.Y;
            int secondY = secondPoint.Y;
            int minY;
            int sizeY;

            if (firstY < secondY)
            {
                minY = firstY;
                sizeY = secondY - firstY;
            }
            else
            {
                minY = secondY;
                sizeY = firstY - secondY;
            }

            return new Rectangle(minX, minY, sizeX, sizeY);
        }
    }
}
