/*
 * A width and height parsed from two whole numbers, e.g. "16 8" gives Width 16 and Height 8. Clone
 * returns a separate copy.
 */
namespace Melrivik.Iso
{
    /// <summary>
    /// A 2D size read from "width height".
    /// </summary>
    public class Size2
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public Size2(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public Size2(string text)
        {
            var values = ValueParser.Parse(text, 2, nameof(Size2));
            Width = values[0];
            Height = values[1];
        }

        public Size2 Clone()
        {
            return new Size2(Width, Height);
        }
    }
}
