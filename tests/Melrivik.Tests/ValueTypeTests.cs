/*
 * Tests the space-separated text format of the Iso value types: parsing, copying, turning back
 * into text, and refusing bad input. A FormatException is the expected reply to a wrong count or a
 * word where a number should be.
 */
using System;
using Melrivik.Iso;
using Xunit;
using Range = Melrivik.Iso.Range;

namespace Melrivik.Tests
{
    public class ValueTypeTests
    {
        [Fact]
        public void ValuesAreReadFromSpaceSeparatedText()
        {
            // Leading, trailing and doubled spaces are skipped.
            var point = new Point3(" 4  -5 6 ");
            var size = new Size3("1 2 3");
            var range = new Range("-1 7");

            Assert.Equal((4, -5, 6), (point.X, point.Y, point.Z));
            Assert.Equal((1, 2, 3), (size.SizeX, size.SizeY, size.SizeZ));
            Assert.Equal((-1, 7), (range.Min, range.Max));
            Assert.Equal((8, 9), (new Point2("8 9").X, new Point2("8 9").Y));
            Assert.Equal((10, 20), (new Size2("10 20").Width, new Size2("10 20").Height));
            Assert.Equal(255, new RGB("255 128 0").R);
        }

        [Fact]
        public void CopiesAndTextRoundTripsAreIndependent()
        {
            var range = new Range("2 5");
            // Clone gives a separate object, so changing Max on the copy leaves range.Max at 5.
            var copy = range.Clone();
            copy.Max = 9;
            var point = new Point3("1 2 3");
            // The copy constructor is also independent; only pointCopy.X becomes 7.
            var pointCopy = new Point3(point) { X = 7 };

            Assert.Equal(5, range.Max);
            Assert.Equal(1, point.X);
            // ToString writes the same format the constructor reads.
            Assert.Equal("2 5", new Range(range.ToString()).ToString());
            Assert.Equal("7 2 3", pointCopy.ToString());
        }

        [Theory]
        [InlineData("1 2")]
        [InlineData("1 2 3 4")]
        [InlineData("1 two 3")]
        [InlineData("")]
        public void WrongCountsAndWordsAreRefused(string text)
        {
            // Two numbers, four numbers, a word and empty text each throw.
            Assert.Throws<FormatException>(() => new Point3(text));
        }
    }
}
