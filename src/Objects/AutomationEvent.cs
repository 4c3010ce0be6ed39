/*
 * One scripted step of an Automation timeline, built from an XML Event node or copied from another
 * event. Each property starts at a sentinel (999, -1, None or empty) that Automation.Update reads
 * as "no change".
 */
using Melrivik.Helper;
using Melrivik.Iso;
using System;
using System.Xml;

namespace Melrivik.Objects
{
    public class AutomationEvent
    {
        #region Properties

        public int Time { get; set; } = -1;
        public int Repetitions { get; set; } = 1;
        public int Visible { get; private set; } = -1;
        /// <summary>
        /// Automation tests only X against 999.
        /// </summary>
        public Point3 Position { get; private set; } = new Point3(999, 999, 999);
        public string Animation { get; private set; } = string.Empty;
        public float Walk { get; private set; } = 999.0f;
        public float SpeedZ { get; private set; } = 999.0f;
        public EntityDirection Direction { get; private set; } = EntityDirection.None;
        public int Rotate { get; private set; }
        public SoundManager.SFX Sound { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Used to make the repeated copies; Automation then overwrites Time and Repetitions.
        /// </summary>
        public AutomationEvent(AutomationEvent existingEvent)
        {
            Time = existingEvent.Time;
            Repetitions = existingEvent.Repetitions;
            Visible = existingEvent.Visible;
            Position = existingEvent.Position;
            Animation = existingEvent.Animation;
            Walk = existingEvent.Walk;
            SpeedZ = existingEvent.SpeedZ;
            Direction = existingEvent.Direction;
            Rotate = existingEvent.Rotate;
            Sound = existingEvent.Sound;
        }

        /// <summary>
        /// SetDataSource sets which node the XmlHelper getters read from, so it must come before
        /// every read below.
        /// </summary>
        public AutomationEvent(XmlNode dataNode, int previousTime)
        {
            // Set the data source for the XML reading functions
            XmlHelper.SetDataSource(dataNode);

            // Decode the time
            var t = XmlHelper.GetString("@Time", "-1");

            // "+N" is relative to the previous event. Example: previousTime 40 and "+20" give 60.
            // A missing Time gives -1, and int.Parse throws on non-numeric text.
            if (t.StartsWith("+"))
            {
                // Add onto the previous time
                Time = previousTime + int.Parse(t.Substring(1));
            }
            else
            {
                // Absolute time
                Time = int.Parse(t);
            }

            // Get the other properties
            Repetitions = XmlHelper.GetInt("@Repetitions", 1);
            Visible = XmlHelper.GetInt("Visible", -1);
            Position = XmlHelper.GetPoint3("Position", "999 999 999");
            Animation = XmlHelper.GetString("Animation", string.Empty);
            Walk = XmlHelper.GetFloat("Walk", 999.0f);
            SpeedZ = XmlHelper.GetFloat("SpeedZ", 999.0f);
            Direction = (EntityDirection)XmlHelper.GetEnum("Direction", typeof(EntityDirection), "None");
            // Absent Rotate becomes 999, the sentinel Automation skips, not the property's 0
            // default.
            Rotate = XmlHelper.GetInt("Rotate", 999);
            Sound = (SoundManager.SFX)XmlHelper.GetEnum("Sound", typeof(SoundManager.SFX), "None");
        }

        #endregion Constructors
    }
}
