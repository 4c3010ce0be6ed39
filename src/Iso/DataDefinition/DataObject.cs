/*
 * Base for definitions backed by XML: a subclass assigns DataSource to an XML node, and each
 * getter then evaluates an XPath relative to that node and parses its text. When the node is
 * missing, the getter substitutes a default string. The typed getters all go through GetString, so
 * a default is parsed the same way as a value read from the file.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.Xna.Framework;
using System.Globalization;

namespace Melrivik.Iso.DataDefinition {
    public class DataObject {
        /// <summary>
        /// Must be set before any getter is called, because every getter dereferences it.
        /// </summary>
        protected XmlNode DataSource { get; set; }

        public string GetString(string path, string defaultValue) {
            string res = defaultValue;
            XmlNode curNode = this.DataSource.SelectSingleNode(path);

            // Only a missing node falls back to the default. A present but empty element returns
            // an empty string, which the numeric parsers then reject with a FormatException.
            if (curNode != null) {
                res = curNode.InnerText;
            }

            return res;
        }
        public bool GetBool(string path, bool defaultValue) {
            return bool.Parse(GetString(path, defaultValue.ToString()).ToLower());
        }
        public int GetInt(string path, int defaultValue) {
            return int.Parse(GetString(path, defaultValue.ToString()));
        }
        public int[] GetIntArray(string path, string defaultValue) {
            // Splits on single spaces and drops empty entries, so "3  4 " yields {3, 4} and an
            // empty string yields an empty array.
            string[] parts = GetString(path, defaultValue).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int[] res = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++) {
                res[i] = int.Parse(parts[i]);
            }
            return res;
        }
        public float GetFloat(string path, float defaultValue) {
            // Both the default and the text read from the file use the invariant culture, so "1.5"
            // parses the same on any system locale.
            return float.Parse(GetString(path, defaultValue.ToString(CultureInfo.InvariantCulture)),
                               CultureInfo.InvariantCulture);
        }
        public Point2 GetPoint2(string path, string defaultValue) {
            return new Point2(GetString(path, defaultValue));
        }
        public Point3 GetPoint3(string path, string defaultValue) {
            return new Point3(GetString(path, defaultValue));
        }
        public Size2 GetSize2(string path, string defaultValue) {
            return new Size2(GetString(path, defaultValue));
        }
        public Size3 GetSize3(string path, string defaultValue) {
            return new Size3(GetString(path, defaultValue));
        }
        public Range GetRange(string path, string defaultValue) {
            return new Range(GetString(path, defaultValue));
        }
        public RGB GetRGB(string path, string defaultValue) {
            return new RGB(GetString(path, defaultValue));
        }
        public object GetEnum(string path, Type enumType, string defaultValue) {
            return Enum.Parse(enumType, GetString(path, defaultValue));
        }
    }
}
