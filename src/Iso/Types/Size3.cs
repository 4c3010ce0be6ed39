/*
 * Three extents along X, Y and Z, built from ints or from "x y z" text. A wrong count or a
 * non-number makes ValueParser throw a FormatException.
 */
namespace Melrivik.Iso
{
    /// <summary>
    /// A 3D size in world units read from "x y z".
    /// </summary>
    public class Size3
    {
        public int SizeX { get; set; }
        public int SizeY { get; set; }
        public int SizeZ { get; set; }

        public Size3(int sizeX, int sizeY, int sizeZ)
        {
            SizeX = sizeX;
            SizeY = sizeY;
            SizeZ = sizeZ;
        }

        public Size3(string text)
        {
            var values = ValueParser.Parse(text, 3, nameof(Size3));
            SizeX = values[0];
            SizeY = values[1];
            SizeZ = values[2];
        }

        public Size3 Clone()
        {
            return new Size3(SizeX, SizeY, SizeZ);
        }
    }
}
