/*
 * Three whole numbers, built from ints, from another Point3, or from "x y z" text, which ToString
 * writes back in the same form.
 */
namespace Melrivik.Iso
{
    /// <summary>
    /// A 3D point read from "x y z".
    /// </summary>
    public class Point3
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }

        public Point3(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The copy is a separate object, so changing it leaves source unchanged.
        /// </summary>
        public Point3(Point3 source) : this(source.X, source.Y, source.Z)
        {
        }

        public Point3(string text)
        {
            var values = ValueParser.Parse(text, 3, nameof(Point3));
            X = values[0];
            Y = values[1];
            Z = values[2];
        }

        public override string ToString()
        {
            return $"{X} {Y} {Z}";
        }
    }
}
