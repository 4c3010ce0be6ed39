/*
 * Parses a reusable group of entities and blocker strings keyed by its @Type, which MapRoom copies
 * and offsets at each placement.
 */
using Melrivik.Helper;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Melrivik.Objects
{
    public class MapTemplate
    {
        public string TemplateType { get; set; }
        public MapEntityList EntityList { get; set; }
        public List<string> Blockers { get; set; }

        public MapTemplate(XmlNode definition)
        {
            XmlHelper.SetDataSource(definition);
            this.TemplateType = XmlHelper.GetString("@Type", string.Empty);
            this.EntityList = new MapEntityList();
            foreach (XmlNode node in definition.SelectNodes("Entity"))
            {
                // Entities without @ID get an empty one here and do not advance the shared
                // counter; the copies made for a room receive fresh IDs anyway.
                this.EntityList.Add(new MapEntity(node, string.Empty));
            }
            this.Blockers = new List<string>();
            foreach (XmlNode node in definition.SelectNodes("Blocker"))
            {
                this.Blockers.Add(node.Attributes["Position"].InnerText);
            }
        }
    }
}
