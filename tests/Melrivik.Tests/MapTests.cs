/*
 * Checks the static map data loaded into one shared Map. Doors are paired both ways, every room
 * can be reached from Main.StartRoom, and every entity type named in a room or the World resource
 * has a definition. It also checks RoomCount, the start room's level and main door, and the
 * exception raised for an unknown template.
 */
using System;
using System.IO;
using System.Linq;
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Objects;
using Xunit;

namespace Melrivik.Tests
{
    public class MapTests
    {
        private static readonly Map _map = new Map();

        [Fact]
        public void EveryDoorLeadsToADoorThatLeadsBack()
        {
            // Door i of a room must lead to a room whose door at DestinationIndex points back both
            // to this room and to index i, so each pairing is symmetric.
            foreach (var room in _map.Rooms)
            {
                for (var i = 0; i < room.Doors.Count; i++)
                {
                    var door = room.Doors[i];
                    var destination = _map.Rooms.GetByID(door.Destination);

                    Assert.NotNull(destination);
                    Assert.Contains(door.Position, new[] { "NW", "NE", "SE", "SW" });
                    Assert.Equal(room.ID, destination.Doors[door.DestinationIndex].Destination);
                    Assert.Equal(i, destination.Doors[door.DestinationIndex].DestinationIndex);
                }
            }
        }

        [Fact]
        public void EveryRoomOfEveryLevelCanBeReachedFromTheStartRoom()
        {
            // Breadth-first search over the doors: a room is queued only the first time
            // HashSet.Add succeeds, so each room is expanded once and cycles end.
            var reached = new System.Collections.Generic.HashSet<string> { Main.StartRoom };
            var waiting = new System.Collections.Generic.Queue<string>(reached);

            while (waiting.Count > 0)
            {
                foreach (var door in _map.Rooms.GetByID(waiting.Dequeue()).Doors)
                {
                    if (reached.Add(door.Destination))
                        waiting.Enqueue(door.Destination);
                }
            }

            Assert.All(_map.Rooms, room => Assert.Contains(room.ID, reached));
            // Rooms at level 4 or below must span exactly five distinct levels.
            Assert.Equal(5, _map.Rooms.Where(room => room.Level <= 4).Select(room => room.Level).Distinct().Count());
        }

        [Fact]
        public void EveryEntityTypeTheRoomsNameIsDefined()
        {
            var definitions = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content", "Entities"), "*.xml")
                .Select(file => XmlHelper.GetXmlResourceContent("Entities/" + Path.GetFileNameWithoutExtension(file)))
                .ToList();
            var manager = new EntityManager(definitions);

            // Entity types placed by the World resource are checked together with those placed in
            // the rooms.
            var worldTypes = XmlHelper.GetXmlResourceContent("World").SelectNodes("//Entity/@Type").Cast<System.Xml.XmlNode>().Select(node => node.Value);

            foreach (var type in _map.Rooms.SelectMany(room => room.Entities).Select(entity => entity.EntityType).Concat(worldTypes))
                Assert.True(manager.EntityDefinitionList.ContainsKey(type), type);
        }

        [Fact]
        public void RoomCountCountsTheFiveLevelsOnly()
        {
            // RoomCount counts only rooms on levels 0 to 4, and the next line requires the map to
            // have rooms outside them too.
            Assert.Equal(_map.Rooms.Count(room => room.Level >= 0 && room.Level <= 4), _map.RoomCount);
            Assert.True(_map.Rooms.Count > _map.RoomCount);
            Assert.Equal(2, _map.Rooms.GetByID(Main.StartRoom).Level);
            // The start room's door 0 is a main gate.
            Assert.Equal(GateType.Main, _map.Rooms.GetByID(Main.StartRoom).Doors[0].GateType);
        }

        [Fact]
        public void AMissingTemplateThrows()
        {
            var exception = Assert.Throws<Exception>(() => _map.Templates.GetByType("NoSuchTemplate"));
            Assert.Contains("NoSuchTemplate", exception.Message);
        }
    }
}
