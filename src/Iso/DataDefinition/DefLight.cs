/*
 * Reads a light definition from the child elements of an XML node, falling back to zero,
 * LightType.None and a "0 0" offset for any element that is absent.
 */
using System;
using System.Xml;

namespace Melrivik.Iso.DataDefinition {
    public class DefLight : DataObject {
        public string ID { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public LightType Type { get; set; }
        public int Speed { get; set; }
        public int Step { get; set; }
        public Point2 Offset { get; set; }

        public DefLight(XmlNode dataNode) {
            this.DataSource = dataNode;
            this.ID = GetString("ID", string.Empty);
            this.Min = GetInt("Min", 0);
            this.Max = GetInt("Max", 0);
            // Enum.Parse is case-sensitive here, so the Type text must match a LightType name
            // exactly.
            this.Type = (LightType)GetEnum("Type", typeof(LightType), LightType.None.ToString());
            this.Speed = GetInt("Speed", 0);
            this.Step = GetInt("Step", 0);
            this.Offset = GetPoint2("Offset", "0 0");
        }
    }
}
