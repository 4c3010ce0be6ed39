/*
 * Parsing text fills only Min and Max and sets Name to empty, while the copy constructor and Clone
 * keep Name.
 */
namespace Melrivik.Iso
{
    /// <summary>
    /// An inclusive range of whole numbers read from "min max"; -1 -1 means not set.
    /// </summary>
    public class Range
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public string Name { get; set; }

        public Range(int min, int max, string name)
        {
            Min = min;
            Max = max;
            Name = name;
        }

        public Range(Range source) : this(source.Min, source.Max, source.Name)
        {
        }

        public Range(string text)
        {
            var values = ValueParser.Parse(text, 2, nameof(Range));
            Min = values[0];
            Max = values[1];
            Name = string.Empty;
        }

        public Range Clone()
        {
            return new Range(this);
        }

        /// <summary>
        /// Name is left out, so writing this and parsing it back, e.g. "2 5", loses the name.
        /// </summary>
        public override string ToString()
        {
            return $"{Min} {Max}";
        }
    }
}
