namespace Melrivik.Iso
{
    /// <summary>
    /// A colour read from "red green blue", each 0 to 255.
    /// </summary>
    public class RGB
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }

        public RGB(string text)
        {
            var values = ValueParser.Parse(text, 3, nameof(RGB));
            R = values[0];
            G = values[1];
            B = values[2];
        }
    }
}
