/*
 * Reads one animation definition from the child elements of an XML node and can produce a copy of
 * itself. Each getter supplies its own default when an element is absent.
 */
using System;
using System.Xml;

namespace Melrivik.Iso.DataDefinition {
    public class DefAnimation : DataObject {
        public string ID { get; set; }
        public int[] Frames { get; set; }
        public int Speed { get; set; }
        public AnimationType Type { get; set; }
        public int FacingMultiplier { get; set; }
        public int DormantMin { get; set; }
        public int DormantMax { get; set; }
        public int DormantStart { get; set; }
        public string SwitchID { get; set; }

        public DefAnimation() { }
        public DefAnimation(XmlNode dataNode) {
            this.DataSource = dataNode;
            this.ID = GetString("ID", string.Empty);
            this.Frames = GetIntArray("Frames", "0");
            this.Speed = GetInt("Speed", 0);
            // Enum.Parse is case-sensitive here, so the Type text must match an AnimationType name
            // exactly.
            this.Type = (AnimationType)GetEnum("Type", typeof(AnimationType), AnimationType.None.ToString());
            this.FacingMultiplier = GetInt("FacingMultiplier", 0);
            // DormantRange holds two space-separated integers: the first becomes DormantMin and
            // the second DormantMax. A value with only one number makes range[1] throw.
            int[] range = GetIntArray("DormantRange", "0 0");
            this.DormantMin = range[0];
            this.DormantMax = range[1];
            this.DormantStart = GetInt("DormantStart", 0);
            this.SwitchID = GetString("SwitchID", string.Empty);
        }

        // Clone
        public DefAnimation Clone() {
            // Frames is copied by reference, so the copy and the source share one array, and
            // DataSource is not carried over.
            return new DefAnimation() {
                ID = this.ID,
                Frames = this.Frames,
                Speed = this.Speed,
                Type = this.Type,
                FacingMultiplier = this.FacingMultiplier,
                DormantMin = this.DormantMin,
                DormantMax = this.DormantMax,
                DormantStart = this.DormantStart,
                SwitchID = this.SwitchID
            };
        }
    }
}
