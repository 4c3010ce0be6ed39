/*
 * Describes an object placed in the world, built either from a MapEntity or from an XML definition
 * node. The map constructor derives the ID from type, room and position text and fills in fixed
 * defaults. The XML constructor reads each field from an attribute, with a default for each.
 * RefreshDormancy clears Dormant once the game timer passes DormantExpire, where -1 means no
 * expiry.
 */
using System;
using System.Text;
using System.Xml;
using Melrivik.Helper;
using Melrivik.Iso;

namespace Melrivik.Objects
{
    public class WorldEntity
    {
        public string ID { get; set; }
        public string EntityType { get; set; }
        public string Room { get; set; }
        public Point3 Position { get; set; }
        public int Frame { get; set; }
        public int DefaultFrame { get; set; }
        public bool Fixed { get; set; }
        public bool Dormant { get; set; }
        public double DormantExpire { get; set; }
        public int BlockPriority { get; set; }
        public string SpawnObjectID { get; set; }
        public bool CanSlideAround { get; set; }
        public bool RandomChestObject { get; set; }
        public string Animation { get; set; }
        public string Colour { get; set; }

        public WorldEntity(MapEntity entity)
        {
            // The ID is a plain concatenation, so two entities of the same type at the same
            // position in one room get the same ID.
            this.ID = entity.EntityType + entity.RoomID + entity.Position.ToString();
            this.EntityType = entity.EntityType;
            this.Frame = -1;
            this.DefaultFrame = -1;
            this.Room = entity.RoomID;
            this.Position = new Point3(entity.Position);
            this.Fixed = false;
            this.Dormant = false;
            this.DormantExpire = -1;
            // Map entities default BlockPriority to 1, while XML ones default to 2.
            this.BlockPriority = 1;
            this.SpawnObjectID = string.Empty;
            this.CanSlideAround = true;
            this.RandomChestObject = false;
            this.Animation = string.Empty;
            this.Colour = string.Empty;
        }

        public WorldEntity(XmlNode definition)
        {
            // SetDataSource must come first, because the getters below take only an attribute path
            // and a fallback value.
            XmlHelper.SetDataSource(definition);

            this.ID = XmlHelper.GetString("@ID", string.Empty);
            this.EntityType = XmlHelper.GetString("@Type", string.Empty);
            this.Frame = XmlHelper.GetInt("@Frame", -1);
            this.Room = XmlHelper.GetString("@Room", string.Empty);
            this.Position = XmlHelper.GetPoint3("@Position", "0 0 0");
            this.Fixed = XmlHelper.GetBool("@Fixed", false);
            this.Dormant = XmlHelper.GetBool("@Dormant", false);
            // This value is never read from XML. DefaultFrame is not set here either, so it stays
            // 0 rather than the -1 used by the map constructor.
            this.DormantExpire = -1;
            this.BlockPriority = XmlHelper.GetInt("@BlockPriority", 2);
            this.SpawnObjectID = XmlHelper.GetString("@SpawnObjectID", string.Empty);
            this.CanSlideAround = XmlHelper.GetBool("@CanSlideAround", true);
            this.RandomChestObject = XmlHelper.GetBool("@RandomChestObject", false);
            this.Colour = XmlHelper.GetString("@Colour", "");
            this.Animation = XmlHelper.GetString("@Animation", "");
        }

        public void RefreshDormancy()
        {
            // The timer's milliseconds are divided by 1000.0, so DormantExpire is in seconds: with
            // a value of 12.5, the entity wakes once the timer reaches 12500 ms. DormantExpire
            // itself is left unchanged afterwards.
            if ((Dormant) && (DormantExpire != -1) && (GameHelper.GameTimerMilliseconds / 1000.0 >= DormantExpire))
            {
                Dormant = false;
            }
        }
    }
}
