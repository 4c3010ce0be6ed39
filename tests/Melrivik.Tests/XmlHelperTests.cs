/*
 * Tests XmlHelper's typed readers and resource loading. SetDataSource sets the node that the later
 * Get calls read from, so it has to be called before them, and each test sets its own node. Paths
 * starting with @ name attributes and plain names name child elements; each reader takes its
 * default as the last argument.
 */
using System;
using System.IO;
using System.Xml;
using Melrivik.Helper;
using Melrivik.Iso;
using Xunit;

namespace Melrivik.Tests
{
    public class XmlHelperTests
    {
        /// <summary>
        /// Returns the root element of the parsed text as the node to read from.
        /// </summary>
        private static XmlNode Node(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        [Fact]
        public void ReadersTakeAttributesAndElementsOrTheirDefaults()
        {
            XmlHelper.SetDataSource(Node("<Door Position='1 2 3' Open='True'><Speed>1.5</Speed><Style>Repeat</Style></Door>"));

            Assert.Equal("1 2 3", XmlHelper.GetPoint3("@Position", "0 0 0").ToString());
            Assert.True(XmlHelper.GetBool("@Open", false));
            Assert.Equal(1.5f, XmlHelper.GetFloat("Speed", 0f));
            Assert.Equal(AnimationType.Repeat, XmlHelper.GetEnum("Style", typeof(AnimationType), "None"));
            // A missing attribute gives back the default, 4.
            Assert.Equal(4, XmlHelper.GetInt("@Missing", 4));
            // The default is given as text and parsed like a real value, so "-1 -1" gives Min -1.
            Assert.Equal(-1, XmlHelper.GetRange("@Missing", "-1 -1").Min);
        }

        [Fact]
        public void BadValuesAndMissingResourcesThrow()
        {
            XmlHelper.SetDataSource(Node("<Door Height='tall' Style='Sideways' />"));

            // A value that is present but unreadable throws; the default only covers a missing
            // value.
            Assert.Throws<FormatException>(() => XmlHelper.GetInt("@Height", 0));
            // An enum name that doesn't exist throws an ArgumentException rather than a
            // FormatException.
            Assert.Throws<ArgumentException>(() => XmlHelper.GetEnum("@Style", typeof(AnimationType), "None"));
            // A resource path is given without its extension, and an unknown one throws
            // FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => XmlHelper.GetXmlResourceContent("Entities/NoSuchFile"));
        }

        [Fact]
        public void ResourcesAreReadFromTheContentFolder()
        {
            // Loads a real file from the content folder and checks its root attribute.
            var document = XmlHelper.GetXmlResourceContent("Entities/Characters");

            Assert.Equal("Characters", document.DocumentElement.GetAttribute("Category"));
        }
    }
}
