/*
 * A mutable pair of whole numbers. The text constructor parses "x y" through ValueParser, and
 * ToString writes the same form back, so the two round-trip.
 */
namespace Melrivik.Iso
{
    /// <summary>
    /// A 2D point read from "x y".
    /// </summary>
    public class Point2
    {
        public int X { get; set; }
        public int Y { get; set; }

        public Point2()
        {
        }

        public Point2(string text)
        {
            var values = ValueParser.Parse(text, 2, nameof(Point2));
            X = values[0];
            Y = values[1];
        }

        public Point2 Clone()
        {
            return new Point2 { X = X, Y = Y };
        }

        public override string ToString()
        {
            return $"{X} {Y}";
        }
    }
}
