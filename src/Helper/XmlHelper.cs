using System;
using System.IO;
using System.Xml;
using Melrivik.Iso;
using Melrivik.Iso.DataDefinition;

namespace Melrivik.Helper
{
    /// <summary>
    /// Reads values from one XML node at a time, with the same readers the entity definitions use.
    /// </summary>
    public static class XmlHelper
    {
        #region Reader

        /// <summary>
        /// The DataObject readers, pointed at the node given to SetDataSource.
        /// </summary>
        private class NodeReader : DataObject
        {
            public XmlNode Node
            {
                set => DataSource = value;
            }
        }

        private static readonly NodeReader _reader = new NodeReader();

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the node that the readers below read from.
        /// </summary>
        public static void SetDataSource(XmlNode node)
        {
            _reader.Node = node;
        }

        public static string GetString(string path, string defaultValue) => _reader.GetString(path, defaultValue);

        public static bool GetBool(string path, bool defaultValue) => _reader.GetBool(path, defaultValue);

        public static int GetInt(string path, int defaultValue) => _reader.GetInt(path, defaultValue);

        public static float GetFloat(string path, float defaultValue) => _reader.GetFloat(path, defaultValue);

        public static Point2 GetPoint2(string path, string defaultValue) => _reader.GetPoint2(path, defaultValue);

        public static Point3 GetPoint3(string path, string defaultValue) => _reader.GetPoint3(path, defaultValue);

        public static Size3 GetSize3(string path, string defaultValue) => _reader.GetSize3(path, defaultValue);

        public static Iso.Range GetRange(string path, string defaultValue) => _reader.GetRange(path, defaultValue);

        public static object GetEnum(string path, Type enumType, string defaultValue) => _reader.GetEnum(path, enumType, defaultValue);

        /// <summary>
        /// Loads an XML file of the Content folder, named without its extension (e.g. "Rooms/Level00_Caverns").
        /// </summary>
        public static XmlDocument GetXmlResourceContent(string name)
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(AppContext.BaseDirectory, "Content", name + ".xml"));
            return document;
        }

        #endregion
    }
}
