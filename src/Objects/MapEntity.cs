/*
 * Describes one placed map object, filled either from an XML element's attributes and UserData
 * children or by copying another entity. The three constructors share a static counter for
 * generated IDs: the first XML constructor and the copy constructor both advance it, while the
 * constructor taking a default ID leaves it alone. Each XML constructor must point XmlHelper at
 * its node before any attribute is read, because the Get calls take no node argument.
 */
using Melrivik.Helper;
using Melrivik.Iso;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Melrivik.Objects
{
    public class MapEntity
    {
        public string ID { get; set; }
        public string EntityType { get; set; }
        public Point3 Position { get; set; }
        public Iso.Range FrameRange { get; set; }
        public int ProximityAnimateRange { get; set; }
        public SoundManager.SFX ProximityAnimateSound { get; set; }
        public bool ProximityAnimateSoundOnce { get; set; }
        public string ProximityAnimateTriggerObject { get; set; }
        public bool Collectable { get; set; }
        public MapEntityPhysics Physics { get; set; }
        public Dictionary<string, string> UserData { get; set; }
        public RenderTypes RenderType { get; set; }
        public string Animation { get; set; }
        public bool CanSlideAround { get; set; }
        public string RoomID { get; set; }
        public string Colour { get; set; }
        public string Tag { get; set; }

        private static int _uniqueID;

        /// <summary>
        /// Every attribute has a fallback, so a bare element yields an entity at 0 0 0 with an
        /// empty type; CanSlideAround is the one flag that defaults to true.
        /// </summary>
        public MapEntity(XmlNode definition)
        {
            XmlHelper.SetDataSource(definition);
            // The counter value is read here, before the increment at the end, and the counter
            // advances even when @ID is present.
            this.ID = XmlHelper.GetString("@ID", "ENTITY" + MapEntity._uniqueID);
            this.EntityType = XmlHelper.GetString("@Type", string.Empty);
            this.Position = XmlHelper.GetPoint3("@Position", "0 0 0");
            this.FrameRange = XmlHelper.GetRange("@FrameRange", "-1 -1");
            this.Collectable = XmlHelper.GetBool("@Collectable", false);
            this.Physics = (MapEntityPhysics)XmlHelper.GetEnum("@Physics", typeof(MapEntityPhysics), "Default");
            this.RenderType = (RenderTypes)XmlHelper.GetEnum("@RenderType", typeof(RenderTypes), "Default");
            this.Animation = XmlHelper.GetString("@Animation", string.Empty);
            this.CanSlideAround = XmlHelper.GetBool("@CanSlideAround", true);
            this.ProximityAnimateRange = XmlHelper.GetInt("@ProximityAnimateRange", -1);
            this.ProximityAnimateSound = (SoundManager.SFX)XmlHelper.GetEnum("@ProximityAnimateSound", typeof(SoundManager.SFX), "None");
            this.ProximityAnimateSoundOnce = XmlHelper.GetBool("@ProximityAnimateSoundOnce", false);
            this.ProximityAnimateTriggerObject = XmlHelper.GetString("@ProximityAnimateTriggerObject", string.Empty);
            this.Colour = XmlHelper.GetString("@Colour", "");
            this.Tag = XmlHelper.GetString("@Tag", "");
            this.UserData = new Dictionary<string, string>();
            // Each UserData child needs both Key and Value attributes: a missing one makes the
            // indexer return null and the InnerText access throw, and a repeated Key makes
            // Dictionary.Add throw.
            foreach (XmlNode node in definition.SelectNodes("UserData"))
            {
                UserData.Add(node.Attributes["Key"].InnerText, node.Attributes["Value"].InnerText);
            }

            MapEntity._uniqueID++;
        }

        /// <summary>
        /// Copies every setting from the source except its ID, which is always a fresh
        /// counter-based one; Position and FrameRange are rebuilt through their own constructors,
        /// and UserData is refilled into a new dictionary, so later key changes on either entity do
        /// not reach the other.
        /// </summary>
        public MapEntity(MapEntity sourceEntity)
        {
            this.ID = "ENTITY" + MapEntity._uniqueID;
            this.EntityType = sourceEntity.EntityType;
            this.Position = new Point3(sourceEntity.Position);
            this.FrameRange = new Iso.Range(sourceEntity.FrameRange);
            this.Collectable = sourceEntity.Collectable;
            this.Physics = sourceEntity.Physics;
            this.RenderType = sourceEntity.RenderType;
            this.Animation = sourceEntity.Animation;
            this.CanSlideAround = sourceEntity.CanSlideAround;
            this.ProximityAnimateRange = sourceEntity.ProximityAnimateRange;
            this.ProximityAnimateSound = sourceEntity.ProximityAnimateSound;
            this.ProximityAnimateSoundOnce = sourceEntity.ProximityAnimateSoundOnce;
            this.ProximityAnimateTriggerObject = sourceEntity.ProximityAnimateTriggerObject;
            this.Colour = sourceEntity.Colour;
            this.Tag = sourceEntity.Tag;
            this.UserData = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> keyval in sourceEntity.UserData)
            {
                UserData.Add(keyval.Key, keyval.Value);
            }

            MapEntity._uniqueID++;
        }

        public MapEntity(XmlNode definition, string defaultID)
        {
            XmlHelper.SetDataSource(definition);
            this.ID = XmlHelper.GetString("@ID", defaultID);
            this.EntityType = XmlHelper.GetString("@Type", string.Empty);
            this.Position = XmlHelper.GetPoint3("@Position", "0 0 0");
            this.FrameRange = XmlHelper.GetRange("@FrameRange", "-1 -1");
            this.Collectable = XmlHelper.GetBool("@Collectable", false);
            this.Physics = (MapEntityPhysics)XmlHelper.GetEnum("@Physics", typeof(MapEntityPhysics), "Default");
            this.RenderType = (RenderTypes)XmlHelper.GetEnum("@RenderType", typeof(RenderTypes), "Default");
            this.Animation = XmlHelper.GetString("@Animation", string.Empty);
            this.CanSlideAround = XmlHelper.GetBool("@CanSlideAround", true);
            this.ProximityAnimateRange = XmlHelper.GetInt("@ProximityAnimateRange", -1);
            this.ProximityAnimateSound = (SoundManager.SFX)XmlHelper.GetEnum("@ProximityAnimateSound", typeof(SoundManager.SFX), "None");
            this.ProximityAnimateSoundOnce = XmlHelper.GetBool("@ProximityAnimateSoundOnce", false);
            this.ProximityAnimateTriggerObject = XmlHelper.GetString("@ProximityAnimateTriggerObject", string.Empty);
            this.Colour = XmlHelper.GetString("@Colour", "");
            this.Tag = XmlHelper.GetString("@Tag", "");
            this.UserData = new Dictionary<string, string>();
            foreach (XmlNode node in definition.SelectNodes("UserData"))
            {
                UserData.Add(node.Attributes["Key"].InnerText, node.Attributes["Value"].InnerText);
            }
        }
    }
}
