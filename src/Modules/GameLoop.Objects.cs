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

		private const int USAGE_LEVEL = 640;
		private const int SKELETON_KEY_SPEND_TIME = 40;
		private const string CARRIED = "POCKET";

		#endregion

		#region Object details

		private bool _gateMessageShown;

		#endregion

		#region Objects and pockets

		/// <summary>
		/// The objects' part of an update: collecting, the pockets, the keys and the gates they open.
		/// </summary>
		private void UpdateObjects()
		{
			if (GameHelper.Input.CheckInput(InputType.Collect, false))
				Collect();

			// A dropped object stays passable until the player has stepped off it
			foreach (var dropped in _objects.Where(o => o.UserData.ContainsKey("DROPPED") && !P2D.World.EntitiesIntersect(o.Body, _player.Body)).ToList())
			{
				// A dropped object becomes solid again only once the player no longer overlaps it,
				// so the player is never trapped inside it.
				dropped.Body.Solid = true;
				dropped.UserData.Remove("DROPPED");
			}

			UpdatePockets();
			UpdateGates();
		}

		/// <summary>
		/// Collect: a chest the player touches opens; otherwise the pockets turn, what was in the last one drops where
		/// the player stands and the object the player touches (never an opened chest) goes into the first.
		/// </summary>
		private void Collect()
		{
			var body = _player.Body;
			// The box is widened by 2 on each side so that an object the player is only pressed
			// against, and not overlapping, still counts as touched. Dropped objects and opened
			// chests are skipped.
			var touching = P2D.World.GetBlockingEntities("PLAYER", (int)body.X - 2, (int)body.Y - 2, body.SizeX + 4, body.SizeY + 4)
				.Select(e => _objects.GetByID(e.ID))
				.FirstOrDefault(o => o != null && o.UserData.ContainsKey("WORLD") && !o.UserData.ContainsKey("DROPPED") && o.IsoObject.Anim.ID != "OPEN");

			if (touching != null && !touching.Collectable)
			{
				OpenChest(touching);
				return;
			}

			// If nothing is touched and every pocket is empty, the pockets do not turn and no
			// sound plays.
			if (touching == null && _pockets.All(p => p.ID == string.Empty))
				return;

			if (_pockets[2].ID != string.Empty)
				DropObject(_pockets[2]);

			_pockets.Rotate();
			_pocketOffsetIndex = 0;

			if (touching != null)
				PickUp(touching);

			SoundManager.PlaySound(touching != null ? SoundManager.SFX.Pickup : SoundManager.SFX.Drop);
		}

		/// <summary>
		/// Takes an object out of the room into the first pocket, and says what it is.
		/// </summary>
		private void PickUp(GameObject gameObject)
		{
			var worldEntity = MapManager.WorldEntities.GetByID(gameObject.UserData["WORLD"]);
			var description = IsoEngine.EntityManager.GetEntityTypeDefinition(worldEntity.EntityType).Description;

			// Moving the object to the carried room takes it out of every room while it is held.
			worldEntity.Room = CARRIED;
			RemoveObject(gameObject);

			_pockets[0].ID = worldEntity.ID;
			_pockets[0].Description = description;
			_pockets[0].EntityType = worldEntity.EntityType;
			// The frame is kept so that DropObject can restore the same look.
			_pockets[0].Frame = gameObject.IsoObject.Anim.CurrentFrame;

			foreach (var pocket in _pockets)
				pocket.Bounce(pocket == _pockets[0]);

			ShowMessage(description);
		}

		/// <summary>
		/// Puts a pocket's object down where the player stands.
		/// </summary>
		private void DropObject(Pocket pocket)
		{
			var worldEntity = MapManager.WorldEntities.GetByID(pocket.ID);
			worldEntity.Room = MapManager.CurrentRoom.ID;
			worldEntity.Position = new Point3((int)_player.Body.X, (int)_player.Body.Y, 0);
			worldEntity.Frame = pocket.Frame;

			var gameObject = AddWorldObject(worldEntity);
			// The object is placed under the player, so it starts passable and marked; Collect
			// ignores it until UpdateObjects clears the mark.
			gameObject.Body.Solid = false;
			gameObject.UserData["DROPPED"] = bool.TrueString;
		}

		/// <summary>
		/// A chest opens once and gives the object it holds.
		/// </summary>
		private void OpenChest(GameObject chest)
		{
			var worldChest = MapManager.WorldEntities.GetByID(chest.UserData["WORLD"]);

			if (worldChest.SpawnObjectID == string.Empty)
				return;

			var content = MapManager.WorldEntities.GetByID(worldChest.SpawnObjectID);
			content.Room = MapManager.CurrentRoom.ID;
			// The content appears 8 to the left of the chest on X, at floor level.
			content.Position = new Point3(worldChest.Position.X - 8, worldChest.Position.Y, 0);
			// Clearing the spawn ID makes a chest give its object only once; a later open returns
			// early at the check above.
			worldChest.SpawnObjectID = string.Empty;

			chest.IsoObject.SetAnimation("OPEN");
			worldChest.Animation = "OPEN";
			AddWorldObject(content);
			SoundManager.PlaySound(SoundManager.SFX.ChestOpen);
		}

		private void RemoveObject(GameObject gameObject)
		{
			_objects.Remove(gameObject);
			P2D.World.EntityList.Remove(gameObject.Body);
			IsoEngine.Scene.Entities.Remove(gameObject.IsoObject);
			gameObject.IsoObject.Destroy();
		}

		/// <summary>
		/// The pockets' animations: the slide after turning, the flash of an object whose target is in the room,
		/// and the wear of the lightning and the hourglass.
		/// </summary>
		private void UpdatePockets()
		{
			_pockets.Update();

			// The index moves by two entries per update and stops at Length - 2. With 10 offsets
			// it goes 0, 2, 4, 6, 8 and stays at 8.
			if (_pocketOffsetIndex < _pocketOffsets.Length - 2)
				_pocketOffsetIndex += 2;

			foreach (var pocket in _pockets)
			{
				pocket.Flash(_pocketFlashLookup.TryGetValue(pocket.EntityType, out var target) && _objectPresent.Contains(target));
				var inUse = (pocket.EntityType == "Lightning" || pocket.EntityType == "Hourglass") && _enemies.Count > 0;

				if (pocket.Blinking != inUse)
					pocket.Blinking = inUse;
			}

			// The lightning and the hourglass wear out while they are used
			if (_enemies.Count > 0)
			{
				// Because of the short-circuit, a counter runs down only while its item is carried
				// and enemies are present. It is used up once it falls below zero.
				if (_pockets.Contains("Lightning") && --_lightningUsage < 0)
					UseUp("Lightning");

				if (_pockets.Contains("Hourglass") && --_hourglassUsage < 0)
					UseUp("Hourglass");
			}
		}

		private void UseUp(string entityType)
		{
			var pocket = _pockets.First(p => p.EntityType == entityType);
			// An empty room removes the used-up item from the world for good.
			MapManager.WorldEntities.GetByID(pocket.ID).Room = string.Empty;
			_pockets.RemoveByID(pocket.ID);
		}

		/// <summary>
		/// Keys: a coloured gate opens while its key is carried; the skeleton key opens any other gate the player
		/// pushes, spending one of its levels; the main door opens to the three main keys held in order.
		/// </summary>
		private void UpdateGates()
		{
			var pushed = false;

			foreach (var gate in _gates)
			{
				var key = gate.Type + "Key";

				if (gate.Type != GateType.White && gate.Type != GateType.Main && _pockets.Contains(key))
					gate.Open(false);

				if (gate.Type == GateType.Main && HasMainKeysInOrder())
				{
					gate.Open(false);
					_mainGateOpen = true;
				}

				if (gate.Status != GateStatus.Closed || gate.Type == GateType.White || !P2D.World.CheckCollision("PLAYER", gate.ID))
					continue;

				pushed = true;

				// Setting the sub-level blocks the skeleton key until it is back at zero. The key
				// also needs a level above zero.
				if (gate.Type != GateType.Main && _pockets.Contains("SkeletonKey") && _skeletonKeyLevel > 0 && _skeletonKeySubLevel == 0)
				{
					gate.Open(false);
					_skeletonKeySubLevel = SKELETON_KEY_SPEND_TIME;
				}
				else if (!_gateMessageShown)
				{
					ShowMessage(gate.Type == GateType.Main ? "The main door needs the three main keys" : $"This gate needs the {gate.Type.ToString().ToLower()} key");
					_gateMessageShown = true;
				}
			}

			// The message shows once per push. It is re-armed only after an update in which no
			// closed gate is pushed.
			if (!pushed)
				_gateMessageShown = false;
		}

		/// <summary>
		/// The main keys are held in order: the first in the last pocket, the third in the first.
		/// </summary>
		private bool HasMainKeysInOrder()
		{
			// This holds only when MainKey1 is in the last pocket and MainKey3 is in the first.
			// Any other order keeps the main door shut.
			return _pockets[0].EntityType == "MainKey3" && _pockets[1].EntityType == "MainKey2" && _pockets[2].EntityType == "MainKey1";
		}

		private void DrawPocketUsage(int pocket, int level, int subLevel)
		{
			// For example, pocket 1 is drawn at x = _hudLeftPos + 54 and y = 244.
			var x = _hudLeftPos + 30 + (pocket * 24);
			var y = 232 + (pocket * 12);

			for (var i = 0; i < level; i++)
			{
				// Every pip but the last is lit. The last one blinks while subLevel is non-zero,
				// in steps of 4: subLevel 0–3 is lit, 4–7 is dark, 8–11 is lit.
				var lit = i < level - 1 || subLevel == 0 || (subLevel / 4) % 2 == 0;
				GraphicsManager.Draw(PocketUsage, new Rectangle(lit ? 0 : 4, 0, 4, 4), new Vector2(x + i * 5, y), Color.White);
			}
		}

		#endregion

		#region The way out

		/// <summary>
		/// Through the open main door: the ending plays in the room outside, moved by the automation files of the
		/// character and Melrivik, then the game is complete.
		/// </summary>
		private void StartEnding(MapDoor door)
		{
			LeaveRoom();
			MapManager.SetCurrentRoom(door.Destination);
			ProcessDoorHit(door.DestinationIndex);
			_player.IsoObject.Visible = false;

			var hero = GetHero();
			hero.GameObject = new GameObject(hero.ID, GameVariation.PlayerCharacter.ToString(), 0, 0, 0, MapEntityPhysics.Disabled, false, string.Empty);
			hero.GameObject.IsoObject.Facing = EntityDirection.SouthEast;
			_melrivik.GameObject = new GameObject(_melrivik.ID, "Melrivik", 0, 0, 0, MapEntityPhysics.Disabled, false, string.Empty);

			var heroAutomation = new Automation(hero.GameObject.IsoObject, null, GameVariation.PlayerCharacter.ToString());
			_melrivikAutomation = new Automation(_melrivik.GameObject.IsoObject, null, "Melrivik");

			switch (GameVariation.PlayerCharacter)
			{
				case GameVariation.PlayerType.Princess: _princessAutomation = heroAutomation; break;
				case GameVariation.PlayerType.Witch: _witchAutomation = heroAutomation; break;
				case GameVariation.PlayerType.Serf: _serfAutomation = heroAutomation; break;
				default: _knightAutomation = heroAutomation; break;
			}

			_state = GameLoopState.AtTheEnd;
			// The counter restarts because UpdateEnding counts up to ENDING_TIME.
			_stateCounter = 0;
			MusicManager.PlaySong(MusicManager.Music.Completed, false);
		}

		private Actor GetHero()
		{
			switch (GameVariation.PlayerCharacter)
			{
				case GameVariation.PlayerType.Princess: return _princess;
				case GameVariation.PlayerType.Witch: return _witch;
				case GameVariation.PlayerType.Serf: return _serf;
				default: return _knight;
			}
		}

		/// <summary>
		/// The ending runs its automations to their last event, then the game is complete.
		/// </summary>
		private ModuleAction UpdateEnding()
		{
			// StartEnding sets only the automation that matches the player character.
			var heroAutomation = _knightAutomation ?? _princessAutomation ?? _witchAutomation ?? _serfAutomation;

			heroAutomation.Update();
			_melrivikAutomation.Update();
			_stateCounter++;

			if (_stateCounter < ENDING_TIME)
				return ModuleAction.Continue;

			TargetModule = Modules.Completed;
			UseTransitionEffect = true;
			return ModuleAction.Goto;
		}

		#endregion
	}
}
