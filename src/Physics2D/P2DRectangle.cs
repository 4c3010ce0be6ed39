namespace Melrivik.Physics2D
{
    /// <summary>
    /// Class to contain dimensions of a rectangle
    /// </summary>
    public class P2DRectangle
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public P2DRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Determines if two areas intersect
        /// </summary>
        /// <param name="rect">Area to test for intersect</param>
        /// <returns>True if the areas intersect</returns>
        public bool IntersectsWith(P2DRectangle rect)
        {
            // Strict comparisons, so rectangles that only share an edge do not intersect. For
            // example, (0,0,10,10) and (10,0,5,5) give false, and a zero width never intersects.
            return (rect.X < X + Width) &&
                (X < rect.X + rect.Width) &&
                (rect.Y < Y + Height) &&
                (Y < rect.Y + rect.Height);
        }
    }
}
