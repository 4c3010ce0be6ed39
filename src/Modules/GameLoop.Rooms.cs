using System;
using System.Linq;
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Objects;
using Melrivik.Physics2D;
using Microsoft.Xna.Framework;

namespace Melrivik.Modules
{
	public partial class GameLoop : ModuleBase
	{
		#region Constants

		/// <summary>
		/// A door leaves a 16-wide gap centred on its Offset: Offset 40 opens 32..48. The gate
		/// fills the first 4 of the wall's 8 units outward, and the doorway fills the last 4.
		/// </summary>
		private const int WALL_THICKNESS = 8;
		private const int DOOR_WIDTH = 16;
		private const int GATE_DEPTH = 4;
		private const int GATE_HEIGHT = 24;
		private const int PLAYER_SIZE = 6;

		#endregion

		#region Rooms

		/// <summary>
		/// Builds the current room and puts the player inside its door doorIndex, facing into the room.
		/// </summary>
		private void ProcessDoorHit(int doorIndex)
		{
			var room = MapManager.CurrentRoom;
			// By now SetCurrentRoom has run, so doorIndex is a door of the room being entered.
			var door = room.Doors[doorIndex];
			var spot = GetDoorSpot(room, door);

			// BuildRoom clears the P2D world, so the player has to be added after it to get a body
			// in the new world.
			BuildRoom();
			_destinationDoorIndex = doorIndex;

			// Each door faces into the room, away from its wall: an NW door gives SouthEast.
			switch (door.Position)
			{
				case "NW":
					AddPlayer(spot.X, spot.Y, EntityDirection.SouthEast);
					break;
				case "NE":
					AddPlayer(spot.X, spot.Y, EntityDirection.SouthWest);
					break;
				case "SE":
					AddPlayer(spot.X, spot.Y, EntityDirection.NorthWest);
					break;
				default:
					AddPlayer(spot.X, spot.Y, EntityDirection.NorthEast);
					break;
			}

			// The Grim Reaper follows through this door
			_grimReaper.FollowDoorX = (int)_player.Body.X;
			_grimReaper.FollowDoorY = (int)_player.Body.Y;

			// A white gate stays open behind the player for a while
			if (door.GateType == GateType.White)
				_gates[doorIndex].Open(true);
		}

		/// <summary>
		/// The place just inside a door, where one comes in through it.
		/// </summary>
		private static Point GetDoorSpot(MapRoom room, MapDoor door)
		{
			// 6 in from the wall line: the gate's 4 plus 2. For an NW door in a room with SizeX
			// 100 and Offset 40, this gives (88, 37), with the 6-wide player centred on the door.
			var inside = GATE_DEPTH + 2;
			var along = door.Offset - PLAYER_SIZE / 2;

			switch (door.Position)
			{
				// The walls lie at x = SizeX (NW), y = SizeY (NE), x = 0 (SE) and y = 0 (SW), as
				// in AddWallPiece.
				case "NW": return new Point(room.Size.SizeX - PLAYER_SIZE - inside, along);
				case "NE": return new Point(along, room.Size.SizeY - PLAYER_SIZE - inside);
				case "SE": return new Point(inside, along);
				default: return new Point(along, inside);
			}
		}

		/// <summary>
		/// Builds the current room: the P2D world from its size, doors and blockers, its entities as game objects,
		/// the world's objects that are in it now and a gate in each door.
		/// </summary>
		private void BuildRoom()
		{
			var room = MapManager.CurrentRoom;

			// Start from an empty scene and world
			IsoEngine.Scene.Clear();
			IsoEngine.Scene = new Scene();
			IsoEngine.Graphics.SetRenderTarget(null);
			// This drops every body, including the old player's and the gates'. Everything the
			// room needs is added again below.
			P2D.World.Clear();

			_objects = new GameObjectList();
			_enemies = new GameObjectList();
			_proximityAnimations = new GameObjectList();
			_gates = new GateList();
			// Stays null unless AddObject meets an entity tagged TrapDoor.
			_trapDoor = null;
			_trapDoorTimer = 0;
			_roomFade = 0f;
			_roomTime = 0;
			_roomJustChanged = true;

			// Walls around the floor, open at the doors, and the room's own blockers
			foreach (var side in new[] { "NW", "NE", "SE", "SW" })
				AddWalls(room, side);

			for (var i = 0; i < room.Blockers.Count; i++)
			{
				// Each blocker is "x y width height". Extra spaces are ignored; fewer than four
				// values, or a non-number, throws.
				var values = room.Blockers[i].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
				P2D.World.AddEntity(new P2DEntity("BLOCKER" + i, values[0], values[1], values[2], values[3]));
			}

			// The room's fixed entities, then the world's objects that are in it now
			foreach (var entity in room.Entities.Where(e => !MapManager.IsWorldEntity(e) && !IsSpawnPoint(e)))
				AddObject(entity.ID, entity.EntityType, entity.Position, entity.Physics, false, entity.Colour, entity);

			foreach (var worldEntity in MapManager.WorldEntities.Where(e => e.Room == room.ID))
				AddWorldObject(worldEntity);

			_objectPresent = room.Entities.Select(e => Enum.TryParse<SpecialObject>(e.Tag, out var special) ? special : SpecialObject.NotSet).Where(s => s != SpecialObject.NotSet).ToList();

			// A gate in each door
			for (var i = 0; i < room.Doors.Count; i++)
				AddGate(room, i);

			P2D.World.AddCollisionExclusion("DOOROBJECTBLOCKER", "PLAYER");

			// Each level has its music
			if (room.Level != _musicLevel)
			{
				_musicLevel = room.Level;
				// Levels above 4 share the fifth song after Caverns. This relies on the level
				// songs following Caverns in enum order.
				MusicManager.PlaySong(MusicManager.Music.Caverns + Math.Clamp(room.Level, 0, 4), true);
			}

			IsoEngine.SceneBackgroundColour = Color.Black;
			// Runs last, once walls, objects and gates exist.
			PopulateRoom();
		}

		/// <summary>
		/// Adds a map entity to the room as a game object.
		/// </summary>
		private GameObject AddObject(string id, string entityType, Point3 position, MapEntityPhysics physics, bool collectable, string colour, MapEntity entity)
		{
			var gameObject = new GameObject(id, entityType, position.X, position.Y, position.Z, physics, collectable, colour);
			_objects.Add(gameObject);

			// Objects without a body are scenery and do not collide.
			if (gameObject.Body != null)
				P2D.World.AddEntity(gameObject.Body);

			// World objects pass null here; AddWorldObject applies their own settings.
			if (entity == null)
				return gameObject;

			gameObject.Tag = entity.Tag;
			gameObject.CloneUserData(entity.UserData);

			if (entity.RenderType != RenderTypes.Default)
				gameObject.IsoObject.RenderType = entity.RenderType;

			if (entity.Animation != string.Empty)
				gameObject.IsoObject.SetAnimation(entity.Animation);

			// Next's upper bound is exclusive, hence Max + 1: a range of 2..5 starts on frame 2,
			// 3, 4 or 5. Min -1 means no random start frame.
			if (entity.FrameRange.Min > -1)
				gameObject.IsoObject.Anim.CurrentFrame = MapManager.Random.Next(entity.FrameRange.Min, entity.FrameRange.Max + 1);

			if (gameObject.Body != null)
				gameObject.Body.CanSlideAround = entity.CanSlideAround;

			if (entity.ProximityAnimateRange > -1)
			{
				gameObject.UserData["ProximityAnimateRange"] = entity.ProximityAnimateRange.ToString();
				// These are stored as strings; UpdateRoom parses them back. The once flag becomes
				// "True" or "False" and is later compared with bool.TrueString.
				gameObject.UserData["ProximityAnimateSound"] = entity.ProximityAnimateSound.ToString();
				gameObject.UserData["ProximityAnimateSoundOnce"] = entity.ProximityAnimateSoundOnce.ToString();
				_proximityAnimations.Add(gameObject);
			}

			// If a room had several entities tagged TrapDoor, the last one added would be used.
			if (entity.Tag == "TrapDoor")
				_trapDoor = gameObject;

			return gameObject;
		}

		/// <summary>
		/// Adds one of the world's objects to the room; fixed ones (chests) can't be carried.
		/// </summary>
		private GameObject AddWorldObject(WorldEntity worldEntity)
		{
			var gameObject = AddObject(worldEntity.ID, worldEntity.EntityType, worldEntity.Position, MapEntityPhysics.Default, !worldEntity.Fixed, worldEntity.Colour, null);
			// The WORLD key marks the objects whose position and frame LeaveRoom writes back.
			gameObject.UserData["WORLD"] = worldEntity.ID;
			gameObject.Collectable = !worldEntity.Fixed;

			if (worldEntity.Animation != string.Empty)
				gameObject.IsoObject.SetAnimation(worldEntity.Animation);

			if (worldEntity.Frame > -1)
				gameObject.IsoObject.Anim.CurrentFrame = worldEntity.Frame;

			return gameObject;
		}

		/// <summary>
		/// The wall along one side of the floor, as blockers with gaps at the doors, and beyond each door the doorway
		/// that leaves the room.
		/// </summary>
		private void AddWalls(MapRoom room, string side)
		{
			var size = room.Size;
			// NW and SE walls run along y, NE and SW along x.
			var length = side == "NW" || side == "SE" ? size.SizeY : size.SizeX;
			// Walls span -8..length+8, so the corners outside the floor are closed too.
			var start = -WALL_THICKNESS;

			for (var i = 0; i < room.Doors.Count; i++)
			{
				var door = room.Doors[i];

				if (door.Position != side)
					continue;

				// Doors on a side must come in rising Offset order without overlapping, or a piece
				// gets a negative width. Example with SizeY 100 and one door at 40: pieces at
				// -8..32, the doorway at 32..48, then 48..108.
				AddWallPiece(room, side, "WALL" + side + i, start, door.Offset - DOOR_WIDTH / 2 - start, 0, WALL_THICKNESS);

				var doorway = AddWallPiece(room, side, "DOOR" + i, door.Offset - DOOR_WIDTH / 2, DOOR_WIDTH, GATE_DEPTH, WALL_THICKNESS - GATE_DEPTH);
				// The doorway is not solid; CheckDoors finds it by its DOOR key and reads the door
				// index from it.
				doorway.Solid = false;
				doorway.UserData.Add("DOOR", i.ToString());

				start = door.Offset + DOOR_WIDTH / 2;
			}

			AddWallPiece(room, side, "WALL" + side, start, length + WALL_THICKNESS - start, 0, WALL_THICKNESS);
		}

		/// <summary>
		/// A P2D body in a side's wall: from..from+width along the side, depth..depth+thickness out from the floor.
		/// </summary>
		private static P2DEntity AddWallPiece(MapRoom room, string side, string id, int from, int width, int depth, int thickness)
		{
			P2DEntity piece;

			switch (side)
			{
				case "NW":
					// Depth counts outward from the floor. On SE, depth 4 and thickness 4 give x
					// -8..-4.
					piece = new P2DEntity(id, room.Size.SizeX + depth, from, thickness, width);
					break;
				case "NE":
					piece = new P2DEntity(id, from, room.Size.SizeY + depth, width, thickness);
					break;
				case "SE":
					piece = new P2DEntity(id, -depth - thickness, from, thickness, width);
					break;
				default:
					piece = new P2DEntity(id, from, -depth - thickness, width, thickness);
					break;
			}

			P2D.World.AddEntity(piece);
			return piece;
		}

		/// <summary>
		/// The gate in a door: white gates open and shut on their timer, the others stay shut until opened.
		/// </summary>
		private void AddGate(MapRoom room, int doorIndex)
		{
			var door = room.Doors[doorIndex];
			var from = door.Offset - DOOR_WIDTH / 2;
			Gate gate;

			// AlwaysOpen doors start open; the others start shut.
			var status = door.AlwaysOpen ? GateStatus.Open : GateStatus.Closed;

			switch (door.Position)
			{
				case "NW":
					gate = new Gate("GATE" + doorIndex, EntityDirection.SouthEast, new Point3(room.Size.SizeX, from, door.Height), new Size2(GATE_DEPTH, DOOR_WIDTH), door.GateType, status);
					break;
				case "NE":
					gate = new Gate("GATE" + doorIndex, EntityDirection.SouthWest, new Point3(from, room.Size.SizeY, door.Height), new Size2(DOOR_WIDTH, GATE_DEPTH), door.GateType, status);
					break;
				case "SE":
					gate = new Gate("GATE" + doorIndex, EntityDirection.NorthWest, new Point3(-GATE_DEPTH, from, door.Height), new Size2(GATE_DEPTH, DOOR_WIDTH), door.GateType, status);
					break;
				default:
					gate = new Gate("GATE" + doorIndex, EntityDirection.NorthEast, new Point3(from, -GATE_DEPTH, door.Height), new Size2(DOOR_WIDTH, GATE_DEPTH), door.GateType, status);
					break;
			}

			gate.AlwaysOpen = door.AlwaysOpen;
			_gates.Add(gate);

			// Enemies and objects stay out of the doorway, open or not; the player passes (BuildRoom excludes the player)
			P2D.World.AddEntity(new P2DEntity("DOORBLOCKER" + doorIndex, gate.Position.X, gate.Position.Y, gate.Size.Width, gate.Size.Height) { CollisionCategory = "DOOROBJECTBLOCKER" });
		}

		/// <summary>
		/// The player, at a place in the room and facing one way.
		/// </summary>
		private void AddPlayer(int x, int y, EntityDirection facing)
		{
			_player = new GameObject("PLAYER", GameVariation.PlayerCharacter.ToString(), x, y, 0, MapEntityPhysics.Enabled, false, string.Empty);
			_player.IsoObject.Facing = facing;
			_player.IsoObject.SetAnimation("DEFAULT", true);
			_player.Body.MaxSpeedX = GameVariation.PlayerMaxSpeed;
			_player.Body.MaxSpeedY = GameVariation.PlayerMaxSpeed;
			_player.Body.DecellerationRate = GameVariation.DecellerationRate;
			_player.Body.StopThreshold = 0.1f;
			// The DOOROBJECTBLOCKER/PLAYER exclusion in BuildRoom matches this category.
			_player.Body.CollisionCategory = "PLAYER";
			P2D.World.AddEntity(_player.Body);
		}

		/// <summary>
		/// The number of WALK frames per facing, or 0 if the type has no WALK animation; the fall
		/// animation is offset by it.
		/// </summary>
		private int GetPlayerFacingMultiplier()
		{
			var walk = IsoEngine.EntityManager.GetEntityTypeDefinition(_player.IsoObject.TypeID).Animations.FirstOrDefault(a => a.ID == "WALK");
			return walk?.FacingMultiplier ?? 0;
		}

		/// <summary>
		/// Leaving the room: the world's objects keep where they were left.
		/// </summary>
		private void LeaveRoom()
		{
			RememberRoom();

			foreach (var gameObject in _objects)
			{
				if (!gameObject.UserData.ContainsKey("WORLD"))
					continue;

				var worldEntity = MapManager.WorldEntities.GetByID(gameObject.UserData["WORLD"]);
				// Positions are truncated to whole units when saved.
				worldEntity.Position = new Point3((int)gameObject.IsoObject.Position.X, (int)gameObject.IsoObject.Position.Y, (int)gameObject.IsoObject.Position.Z);
				worldEntity.Frame = gameObject.IsoObject.Anim.CurrentFrame;
			}
		}

		#endregion
	}
}
