/*
 * Loads all map data from XML resources at construction. Templates are loaded first because each
 * MapRoom is built with the template list. Rooms are then read from one resource per level.
 */
using Melrivik.Helper;
using System.Collections.Generic;
using System.Xml;

namespace Melrivik.Objects
{
    public class Map
    {
        #region Properties

        public MapRoomList Rooms { get; set; }
        public MapTemplateList Templates { get; set; }

        /// <summary>
        /// Set only while the constructor loads the rooms.
        /// </summary>
        public int RoomCount { get; set; }

        #endregion Properties

        #region Constructors

        public Map()
        {
            InitTemplateCollection();
            InitRoomCollection();
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Every Template node under Templates in the four resources goes into one shared list, in
        /// resource order.
        /// </summary>
        private void InitTemplateCollection()
        {
            // Create a collection of templates
            var resources = new List<string>
            {
                "Templates/Door",
                "Templates/Floor",
                "Templates/Furniture",
                "Templates/Wall"
            };

            Templates = new MapTemplateList();

            foreach (var resource in resources)
            {
                // Get the resource file contents
                var x = XmlHelper.GetXmlResourceContent(resource);

                // Decode the templates
                foreach (XmlNode node in x.SelectNodes("//Templates/Template"))
                {
                    var t = new MapTemplate(node);
                    Templates.Add(t);
                }
            }
        }

        /// <summary>
        /// The level number comes from the Level attribute of the first Rooms node in each resource
        /// and is given to every room in it.
        /// </summary>
        private void InitRoomCollection()
        {
            // Create a collection of rooms
            var resources = new List<string>
            {
                "Rooms/Level00_Caverns",
                "Rooms/Level01_Basement",
                "Rooms/Level02_Ground",
                "Rooms/Level03_First",
                "Rooms/Level04_Attic",
                "Rooms/Special"
            };

            Rooms = new MapRoomList();

            // Go through each level resource
            foreach (var resource in resources)
            {
                // Get the resource file contents
                var x = XmlHelper.GetXmlResourceContent(resource);

                // Get the level number
                var level = int.Parse(x.SelectSingleNode("//Rooms").Attributes.GetNamedItem("Level").Value);

                // Decode the rooms
                foreach (XmlNode node in x.SelectNodes("//Room"))
                {
                    var r = new MapRoom(node, Templates)
                    {
                        Level = level
                    };

                    Rooms.Add(r);

                    // Increment room count for normal levels
                    if (level >= 0 && level <= 4)
                    {
                        // Rooms from a resource whose Level is outside 0 to 4 are added to Rooms
                        // but not counted here.
                        RoomCount++;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
