/*
 * Describes one door of a map room, read from the attributes of an XML node, with defaults for any
 * attribute left out.
 */
using Melrivik.Helper;
using System.Xml;

namespace Melrivik.Objects
{
    public class MapDoor
    {
        #region Variables

        /// <summary>
        /// Shared by all doors and raised once per door, whether or not it has an ID. Generated IDs
        /// therefore follow the parse order. Example: the third door parsed with no ID gets DOOR2.
        /// </summary>
        private static int _uniqueID;

        #endregion Variables

        #region Properties

        public string ID { get; set; }
        public string Position { get; set; }
        public string Destination { get; set; }
        public int DestinationIndex { get; set; }
        public GateType GateType { get; set; }
        public DoorStyle Style { get; set; }
        public int Height { get; set; }
        public int Offset { get; set; }
        public int DistanceOffset { get; set; }

        public bool FlashEffect { get; set; }
        public bool AutoThreshold { get; set; }
        public int ThresholdFrame { get; set; }
        public int Colour { get; set; }

        public bool AlwaysOpen { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// SetDataSource must come before the attribute reads below, which read from that node.
        /// </summary>
        public MapDoor(XmlNode definition)
        {
            // Set the data source for the XML reading functions
            XmlHelper.SetDataSource(definition);

            // Generate an ID if it doesn't exist
            ID = XmlHelper.GetString("@ID", "DOOR" + _uniqueID);
            Position = XmlHelper.GetString("@Position", string.Empty);
            Destination = XmlHelper.GetString("@Destination", string.Empty);
            DestinationIndex = XmlHelper.GetInt("@DestinationIndex", 0);

            // Door appearance / flags
            GateType = (GateType)XmlHelper.GetEnum("@GateType", typeof(GateType), "White");
            Style = (DoorStyle)XmlHelper.GetEnum("@Style", typeof(DoorStyle), "Castle");
            // Missing numeric attributes default to 0, except ThresholdFrame and Colour, which
            // default to -1.
            Height = XmlHelper.GetInt("@Height", 0);
            Offset = XmlHelper.GetInt("@Offset", 0);
            DistanceOffset = XmlHelper.GetInt("@DistanceOffset", 0);
            FlashEffect = XmlHelper.GetBool("@FlashEffect", false);
            AutoThreshold = XmlHelper.GetBool("@AutoThreshold", true);
            ThresholdFrame = XmlHelper.GetInt("@ThresholdFrame", -1);
            Colour = XmlHelper.GetInt("@Colour", -1);
            AlwaysOpen = XmlHelper.GetBool("@AlwaysOpen", false);

            _uniqueID++;
        }

        #endregion Constructors
    }
}
