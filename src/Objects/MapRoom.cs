/*
 * Builds a room from its XML element in a set order: the room attributes first, then entities and
 * blockers stamped from named templates, then the room's own Entity, Door and Blocker children.
 * Template placement copies each template entity and shifts it by the template's position, so one
 * template can appear many times in a room or across rooms. All room attributes must be read
 * before the template loop, because that loop and each entity constructor repoint XmlHelper at
 * other nodes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Melrivik.Iso;
using Melrivik.Helper;

namespace Melrivik.Objects
{
    public class MapRoom
    {
        public string ID { get; set; }
        public Size3 Size { get; set; }
        public Point2 RenderOffset { get; set; }
        public RoomStyle Style { get; set; }
        public RoomTheme Theme { get; set; }
        public string Description { get; set; }
        public bool AutoSkirtNW { get; set; }
        public bool AutoSkirtNE { get; set; }
        public bool AutoSkirtSW { get; set; }
        public bool AutoSkirtSE { get; set; }
        public MapEntityList Entities { get; set; }
        public MapDoorList Doors { get; set; }
        public List<string> Blockers { get; set; }
        public int EnemyLimit { get; set; }
        public int BugLimit { get; set; }
        public bool Visited { get; set; }
        public int Level { get; set; }
        public Point2 MiniMapPosition { get; set; }
        public Point2 MiniMapSize { get; set; }
        public bool MusicTransition { get; set; }

        public MapRoom(XmlNode definitionNode, MapTemplateList templates)
        {
            XmlHelper.SetDataSource(definitionNode);
            this.ID = XmlHelper.GetString("@ID", string.Empty);
            this.Size = XmlHelper.GetSize3("@Size", "0 0");
            this.RenderOffset = XmlHelper.GetPoint2("@RenderOffset", "0 0");
            this.Style = (RoomStyle)XmlHelper.GetEnum("@Style", typeof(RoomStyle), "Castle");
            this.Theme = (RoomTheme)XmlHelper.GetEnum("@Theme", typeof(RoomTheme), "Red");
            this.Description = XmlHelper.GetString("@Description", string.Empty);
            this.AutoSkirtNW = XmlHelper.GetBool("@AutoSkirtNW", true);
            this.AutoSkirtNE = XmlHelper.GetBool("@AutoSkirtNE", true);
            this.AutoSkirtSW = XmlHelper.GetBool("@AutoSkirtSW", true);
            this.AutoSkirtSE = XmlHelper.GetBool("@AutoSkirtSE", true);
            this.EnemyLimit = XmlHelper.GetInt("@EnemyLimit", 3);
            this.BugLimit = XmlHelper.GetInt("@BugLimit", 0);
            this.Entities = new MapEntityList();
            this.Blockers = new List<string>();
            this.Doors = new MapDoorList();
            // Visited and Level are runtime state and are not read from XML.
            this.Visited = false;
            this.MiniMapPosition = XmlHelper.GetPoint2("@MiniMap", "0 0");
            this.MiniMapSize = XmlHelper.GetPoint2("@MiniMapSize", "0 0");
            this.Level = 0;
            this.MusicTransition = XmlHelper.GetBool("@MusicTransition", false);

            foreach (XmlNode templateNode in definitionNode.SelectNodes("Template"))
            {
                XmlHelper.SetDataSource(templateNode);
                string type = XmlHelper.GetString("@Type", string.Empty);
                Point3 position = XmlHelper.GetPoint3("@Position", "0 0 0");

                // GetByType throws when no template has this type, which aborts construction of
                // the whole room.
                MapTemplate template = templates.GetByType(type);
                // e.g. a template entity at 1 2 0 placed with Position "10 4 0" lands at 11 6 0.
                foreach (MapEntity entity in template.EntityList)
                {
                    MapEntity newEntity = new MapEntity(entity);
                    newEntity.Position.X += position.X;
                    newEntity.Position.Y += position.Y;
                    newEntity.Position.Z += position.Z;
                    this.Entities.Add(newEntity);
                }
                // Template blockers are text of at least four space-separated fields; only the
                // first two are parsed and shifted by X and Y, the last two are kept as written,
                // anything past the fourth is dropped and Z is not applied. e.g. "1 2 3 4" placed
                // at 10 4 0 becomes "11 6 3 4"; a non-integer first or second field makes
                // int.Parse throw.
                foreach (string blocker in template.Blockers)
                {
                    string[] parts = blocker.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 4)
                    {
                        throw new Exception("Invalid blocker position attribute");
                    }
                    this.Blockers.Add(string.Format("{0} {1} {2} {3}", (int.Parse(parts[0]) + position.X), (int.Parse(parts[1]) + position.Y), parts[2], parts[3]));
                }
            }

            // Directly defined entities come after the template ones in Entities and use the
            // counter-based ID fallback.
            foreach(XmlNode node in definitionNode.SelectNodes("Entity"))
            {
                MapEntity newEntity = new MapEntity(node);
                this.Entities.Add(newEntity);
            }

            foreach (XmlNode node in definitionNode.SelectNodes("Door"))
            {
                MapDoor newDoor = new MapDoor(node);
                this.Doors.Add(newDoor);
            }

            // Room-level blockers are taken as written, with no offset and no field check.
            foreach (XmlNode node in definitionNode.SelectNodes("Blocker"))
            {
                this.Blockers.Add(node.Attributes["Position"].InnerText);
            }
        }
    }
}
