using System;
using System.Collections.Generic;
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

		private const int MAX_HEALTH = 100;
		private const int INVINCIBILITY_TIME = 90;
		private const int ENEMY_DAMAGE = 10;
		private const int ACTOR_DAMAGE = 20;
		private const float BULLET_SPEED = 2.5f;
		private const double REAPER_ROOM_TIME = 40000;
		private const int REAPER_FOLLOW_DELAY = 120;
		private const int ESCAPE_TIME = 90;
		private const int DYING_TIME = 90;
		/// <summary>
		/// This is also the curtains' full height in Draw, which close one unit per update.
		/// </summary>
		private const int LIVES_GONE_TIME = 350;

		#endregion

		#region Combat details

		private int _health = MAX_HEALTH;
		private ParticleList _particles = new ParticleList();

		#endregion

		#region Rooms' inhabitants

		/// <summary>
		/// Spawn points of the room data: enemy kinds (Tag Enemy, with their Movement), bats and the actors' haunts.
		/// </summary>
		private static bool IsSpawnPoint(MapEntity entity)
		{
			return entity.Tag == "Enemy" || entity.Tag == "Bat" || entity.Tag.StartsWith("Actor");
		}

		/// <summary>
		/// Fills a new room: the enemies left alive here before, or up to its limits of new ones, bats and bugs;
		/// and the actors that haunt it.
		/// </summary>
		private void PopulateRoom()
		{
			var room = MapManager.CurrentRoom;

			_roomEnemies ??= new RoomEnemyList();
			_bullets = new GameObjectList();
			_particles = new ParticleList();
			// Bullets pass through the player and through each other.
			P2D.World.AddCollisionExclusion("BULLET", "PLAYER");
			P2D.World.AddCollisionExclusion("BULLET", "BULLET");

			var remembered = _roomEnemies.FindAll(enemy => enemy.RoomID == room.ID);

			if (remembered.Count > 0)
			{
				foreach (var enemy in remembered)
					AddEnemy(enemy.EntityType, GetMovementType(enemy.EntityType), enemy.PosX, enemy.PosY, enemy.Facing, enemy.Colour, 0);

				// They leave memory now they are back; RememberRoom stores them again when the
				// player leaves.
				_roomEnemies.RemoveByRoomID(room.ID);
			}
			else
			{
				var kinds = room.Entities.Where(e => e.Tag == "Enemy").ToList();
				// No enemy kinds means no enemies, which also keeps the random pick off an empty
				// list.
				var count = kinds.Count == 0 ? 0 : Math.Min(room.EnemyLimit, GameVariation.MaxRoomEnemies);

				for (var i = 0; i < count; i++)
				{
					var kind = kinds[GameHelper.GetRandomInt(0, kinds.Count - 1)];
					var spot = GetFreeSpot(kind.EntityType);
					// Appearances are staggered 30 updates apart, the first after 60.
					AddEnemy(kind.EntityType, GetMovementType(kind.EntityType), spot.X, spot.Y, EntityDirection.SouthEast, GameHelper.GetRandomInt(2, 6), 60 + i * 30);
				}

				for (var i = 0; i < room.BugLimit; i++)
				{
					var spot = GetFreeSpot("Bug");
					AddEnemy("Bug", Movement.MovementType.Bug, spot.X, spot.Y, EntityDirection.SouthEast, 4, 40 + i * 20);
				}

				foreach (var bat in room.Entities.Where(e => e.Tag == "Bat"))
					AddEnemy(bat.EntityType, Movement.MovementType.Bat, bat.Position.X, bat.Position.Y, EntityDirection.SouthEast, 3, 30);
			}

			foreach (var actor in new[] { _devil, _ghost, _frankenstein, _quasimodo })
			{
				// A haunt's tag is "Actor" followed by the actor's ID; the Grim Reaper has none
				// and comes by time instead.
				var haunt = room.Entities.FirstOrDefault(e => e.Tag == "Actor" + actor.ID);

				// An actor that has escaped never returns.
				if (haunt != null && actor.State != ActorState.Escaped)
				{
					AddActor(actor, haunt.Position.X, haunt.Position.Y);
					actor.State = ActorState.Standing;
				}
			}
		}

		private Movement.MovementType GetMovementType(string entityType)
		{
			var kind = MapManager.CurrentRoom.Entities.FirstOrDefault(e => e.Tag == "Enemy" && e.EntityType == entityType);
			// A kind placed in the room gives the movement named in its Movement data. Anything
			// else, such as a bug or a bat coming back from memory, parses its own type name, and
			// Enum.Parse throws when that name is not a MovementType.
			return kind != null ? Enum.Parse<Movement.MovementType>(kind.UserData["Movement"]) : Enum.Parse<Movement.MovementType>(entityType);
		}

		/// <summary>
		/// A random place in the room where an entity of the type fits.
		/// </summary>
		private Point GetFreeSpot(string entityType)
		{
			var size = IsoEngine.EntityManager.GetEntityTypeDefinition(entityType).Size;
			var room = MapManager.CurrentRoom.Size;
			var spot = new Point(room.SizeX / 2, room.SizeY / 2);

			// After 20 blocked tries the last spot drawn is used anyway.
			for (var tries = 0; tries < 20; tries++)
			{
				// Keeps 12 units off each wall and leaves room for the entity's own size: a room
				// 100 wide and an entity 8 wide give x from 12 to 80.
				spot = new Point(GameHelper.GetRandomInt(12, room.SizeX - 12 - size.SizeX), GameHelper.GetRandomInt(12, room.SizeY - 12 - size.SizeY));

				if (!P2D.World.IsAreaBlocked(spot.X, spot.Y, size.SizeX, size.SizeY))
					break;
			}

			return spot;
		}

		/// <summary>
		/// An enemy with its movement; one that spawns later shows where it will appear.
		/// </summary>
		private void AddEnemy(string entityType, Movement.MovementType movementType, int x, int y, EntityDirection facing, int colour, int spawnCountdown)
		{
			var enemy = new GameObject("ENEMY" + _enemyID++, entityType, x, y, 0, MapEntityPhysics.Enabled, false, colour.ToString());
			enemy.IsoObject.Facing = facing;
			enemy.IsoObject.SetAnimation("WALK");
			enemy.Body.CollisionCategory = "ENEMY";

			var movement = new Movement(movementType, spawnCountdown)
			{
				OrbitCentreX = x,
				OrbitCentreY = y,
				OrbitRadius = GameHelper.GetRandomInt(8, 16),
				OrbitAngle = GameHelper.GetRandomFloat(0, (float)Math.PI * 2),
				OrbitSpeed = GameHelper.GetRandomFloat(0.02f, 0.04f),
				TargetX = GameHelper.GetRandomInt(16, MapManager.CurrentRoom.Size.SizeX - 16),
				TargetY = GameHelper.GetRandomInt(16, MapManager.CurrentRoom.Size.SizeY - 16)
			};

			// A blaze circles a centre that puts it at the free spot it starts from
			movement.OrbitCentreX -= (float)Math.Sin(movement.OrbitAngle) * movement.OrbitRadius;
			movement.OrbitCentreY -= (float)Math.Cos(movement.OrbitAngle) * movement.OrbitRadius;
			enemy.MovementHandler = movement;
			movement.Initialise(enemy, IsMovementSlowed());
			P2D.World.AddEntity(enemy.Body);
			_enemies.Add(enemy);

			if (spawnCountdown == 0)
				return;

			// Hidden and not solid until UpdateEnemies sees the countdown end.
			enemy.IsoObject.Visible = false;
			enemy.Body.Solid = false;

			// Each marker lives exactly as long as the countdown, so the markers vanish as the
			// enemy appears.
			for (var i = 0; i < 4; i++)
				_particles.Add(new Particle(Particle.ParticleType.EnemyAppear, x, y, 0, GameHelper.GetRandomInt(0, 7)) { Life = spawnCountdown });
		}

		/// <summary>
		/// Leaving the room: its enemies are remembered, the actors go (the Grim Reaper follows after a while).
		/// </summary>
		private void RememberRoom()
		{
			var room = MapManager.CurrentRoom;

			// Old entries go first, so a room is never stored twice.
			_roomEnemies.RemoveByRoomID(room.ID);

			// Enemies still waiting to appear are not visible, so they are not kept.
			foreach (var enemy in _enemies.Where(e => !e.IsDead && e.IsoObject.Visible))
				_roomEnemies.Add(new RoomEnemy(room.ID, enemy.IsoObject.TypeID, (int)enemy.Body.X, (int)enemy.Body.Y, enemy.IsoObject.Facing, enemy.Colour));

			foreach (var actor in new[] { _grimReaper, _devil, _ghost, _frankenstein, _quasimodo })
			{
				// Only a chasing Reaper follows, after REAPER_FOLLOW_DELAY updates; meanwhile
				// LastRoom places his map marker.
				if (actor == _grimReaper && actor.GameObject != null && actor.State == ActorState.Chasing)
				{
					actor.State = ActorState.FollowDelay;
					actor.FollowDelay = REAPER_FOLLOW_DELAY;
					actor.LastRoom = room.ID;
				}
				else if (actor.State == ActorState.Escaping)
				{
					// An actor driven off as the player leaves: the Reaper may come again by time,
					// the others are gone for good.
					actor.State = actor == _grimReaper ? ActorState.Disabled : ActorState.Escaped;
				}

				actor.GameObject = null;
				// Quasimodo has no looping sound, hence the null check.
				GetActorSound(actor)?.Stop();
			}
		}

		#endregion

		#region Combat

		/// <summary>
		/// The fighting part of an update: firing, bullets, enemies, actors, particles and the player's health.
		/// </summary>
		private void UpdateCombat()
		{
			if (_bulletDelay > 0)
				_bulletDelay--;

			// The delay counts down before this check, so shots are BulletDelay updates apart.
			if (_bulletDelay == 0 && GameHelper.Input.CheckInput(InputType.Fire))
				FireBullet();

			UpdateBullets();
			UpdateEnemies();
			UpdateActors();
			UpdateParticles();
			UpdateHealth();
		}

		private bool IsMovementSlowed()
		{
			return _pockets.Contains("Hourglass");
		}

		/// <summary>
		/// A bullet of the character's kind, the way the player faces.
		/// </summary>
		private void FireBullet()
		{
			var direction = IsoEngine.GetFacingVector(_player.IsoObject.Facing);
			// Normalised so a diagonal shot is no faster than a straight one.
			direction.Normalize();

			var bullet = new GameObject("BULLET" + _bulletID++, _bulletTypesAvailable[0], (int)(_player.Body.X + 2 + direction.X * 6), (int)(_player.Body.Y + 2 + direction.Y * 6), 12, MapEntityPhysics.Enabled, false, string.Empty)
			{
				AccelerateX = direction.X * BULLET_SPEED,
				AccelerateY = direction.Y * BULLET_SPEED,
				Life = GameVariation.BulletLife
			};

			// The speed caps equal the push per axis, so the bullet holds BULLET_SPEED in total.
			bullet.Body.MaxSpeedX = Math.Abs(bullet.AccelerateX);
			bullet.Body.MaxSpeedY = Math.Abs(bullet.AccelerateY);
			bullet.Body.DecellerationRate = 1;
			bullet.Body.StopThreshold = 0.01f;
			bullet.Body.CanSlideAround = false;
			bullet.Body.CollisionCategory = "BULLET";

			P2D.World.AddEntity(bullet.Body);
			_bullets.Add(bullet);
			_bulletDelay = GameVariation.BulletDelay;
			SoundManager.PlaySound(SoundManager.SFX.Fire);
		}

		/// <summary>
		/// Bullets kill the enemies they hit (going on through them when they multi-hit), bounce off the rest when
		/// they bounce, and die at the end of their life.
		/// </summary>
		private void UpdateBullets()
		{
			// A copy, since bullets are removed inside the loop.
			foreach (var bullet in _bullets.ToList())
			{
				bullet.Life--;

				var enemy = P2D.World.GetCollisionsForEntity(bullet.ID).Select(id => _enemies.GetByID(id)).FirstOrDefault(e => e != null && !e.IsDead);

				if (enemy != null)
				{
					KillEnemy(enemy);

					// A multi-hit bullet carries on through the enemy it killed.
					if (!GameVariation.BulletMultiHit)
						bullet.Life = 0;
				}
				else if (bullet.Body.CollidedX || bullet.Body.CollidedY)
				{
					// A bullet that doesn't bounce still reverses and shows its ricochet, then
					// goes at the end of this update.
					if (!GameVariation.BulletsBounce)
						bullet.Life = 0;

					if (bullet.Body.CollidedX)
					{
						bullet.AccelerateX = -bullet.AccelerateX;
						_particles.Add(new Particle(Particle.ParticleType.BulletRicochetX, (int)bullet.Body.X, (int)bullet.Body.Y, 12));
					}

					if (bullet.Body.CollidedY)
					{
						bullet.AccelerateY = -bullet.AccelerateY;
						_particles.Add(new Particle(Particle.ParticleType.BulletRicochetY, (int)bullet.Body.X, (int)bullet.Body.Y, 12));
					}

					SoundManager.PlaySound(SoundManager.SFX.Ricochet, 50);
				}

				bullet.Body.Accelerate(bullet.AccelerateX, bullet.AccelerateY);
				bullet.RefreshIso();

				if (bullet.Life <= 0)
				{
					_bullets.Remove(bullet);
					RemoveObject(bullet);
				}
			}
		}

		/// <summary>
		/// Enemies move, appear when their spawn countdown ends and hurt the player they touch; the bottled lightning
		/// strikes every enemy in sight.
		/// </summary>
		private void UpdateEnemies()
		{
			var slowed = IsMovementSlowed();
			// The bottled lightning strikes only when a visible enemy is present, so no charge is
			// spent on an empty room.
			var strike = _pockets.Contains("Lightning") && _enemies.Any(e => e.IsoObject.Visible);

			foreach (var enemy in _enemies.ToList())
			{
				// An enemy waits to appear until nothing stands where it will
				if (enemy.MovementHandler.SpawnCountdown == 1 && P2D.World.IsAreaBlocked((int)enemy.Body.X, (int)enemy.Body.Y, enemy.Body.SizeX, enemy.Body.SizeY))
					continue;

				enemy.MovementHandler.Update(enemy, slowed);
				enemy.RefreshIso();

				if (enemy.MovementHandler.SpawnCountdown == 0 && !enemy.IsoObject.Visible)
				{
					enemy.IsoObject.Visible = true;
					enemy.Body.Solid = true;
					SoundManager.PlaySound(SoundManager.SFX.EnemyAppear, 50);
				}

				// Struck enemies can't hurt the player in the same update.
				if (strike && enemy.IsoObject.Visible)
					KillEnemy(enemy);
				else if (enemy.MovementHandler.HitPlayer)
					Hurt(ENEMY_DAMAGE);
			}

			if (strike)
			{
				// Each strike costs half a usage level, so one level gives two strikes.
				_lightningUsage -= USAGE_LEVEL / 2;
				_flashEffectCounter = 8;
				_flashEffectR = _flashEffectG = _flashEffectB = 1f;
				_flashEffectKeepGrey = false;
				_flashEffectRandom = true;
				SoundManager.PlaySound(SoundManager.SFX.Lightning);
			}
		}

		private void KillEnemy(GameObject enemy)
		{
			// Marked dead before removal, so a bullet still holding it skips it.
			enemy.IsDead = true;
			_enemies.Remove(enemy);
			RemoveObject(enemy);

			for (var i = 0; i < 5; i++)
				_particles.Add(new Particle(Particle.ParticleType.EnemyDie, (int)enemy.Body.X + 2, (int)enemy.Body.Y + 2, 4));

			SoundManager.PlaySound(SoundManager.SFX.EnemyDie);
		}

		private void UpdateParticles()
		{
			_particles.Update();

			foreach (var particle in _particles.GetDeadList())
			{
				_particles.Remove(particle);
				IsoEngine.Scene.Entities.Remove(particle.IsoObject);
				particle.IsoObject.Destroy();
			}
		}

		#endregion

		#region Health and lives

		/// <summary>
		/// Hurts the player, who can't be hurt again for a while; no health left costs a life.
		/// </summary>
		private void Hurt(int damage)
		{
			// No damage while invincible or outside normal play, so a dying player can't be hurt
			// again.
			if (_invincibilityCounter > 0 || _state != GameLoopState.Normal)
				return;

			// Health never drops below 0: 10 enemy hits or 5 actor hits empty a full 100.
			_health = Math.Max(0, _health - damage);
			_invincibilityCounter = INVINCIBILITY_TIME;
			_healthFlash = 20;
			SoundManager.PlaySound(SoundManager.SFX.Hurt);

			if (_health == 0)
			{
				_state = GameLoopState.Dying;
				_stateCounter = DYING_TIME;
				_player.IsoObject.WhiteOut = false;
				SoundManager.PlaySound(SoundManager.SFX.Die);
			}
		}

		/// <summary>
		/// The player flashes while invincible; the border flashes red after a hit.
		/// </summary>
		private void UpdateHealth()
		{
			if (_invincibilityCounter > 0)
			{
				_invincibilityCounter--;
				// Cycles through colours 9 to 15, one step every 3 updates.
				_invincibilityColour = GraphicsManager.GetColour(9 + (_invincibilityCounter / 3) % 7);
				// On for 4 updates, off for 4, and always off once the counter reaches 0.
				_player.IsoObject.WhiteOut = _invincibilityCounter > 0 && (_invincibilityCounter / 4) % 2 == 0;
			}

			if (_healthFlash > 0)
				_healthFlash--;

			// Colour 10 blinking every 3 updates for the 20 updates after a hit.
			_borderColour = _healthFlash > 0 && (_healthFlash / 3) % 2 == 0 ? GraphicsManager.GetColour(10) : Color.White;
		}

		/// <summary>
		/// The player spins and falls; then a life is lost: with lives left the room starts again at the door the
		/// player came in by, without the game is over.
		/// </summary>
		private void UpdateDying()
		{
			_stateCounter--;

			// Over a DYING_TIME of 90 the player turns 15 times.
			if (_stateCounter % 6 == 0)
			{
				_player.IsoObject.Rotate4(true);
				_player.IsoObject.SetAnimation("DEFAULT", true);
			}

			if (_stateCounter > 0)
				return;

			_lives--;

			if (_lives > 0)
			{
				_health = MAX_HEALTH;
				RememberRoom();

				// RememberRoom has just set a chasing Reaper to follow; this stops him following
				// into the restarted room.
				if (_grimReaper.State == ActorState.FollowDelay)
					_grimReaper.State = ActorState.Disabled;

				ProcessDoorHit(_destinationDoorIndex);
				// The restarted player begins invincible.
				_invincibilityCounter = INVINCIBILITY_TIME;
				_state = GameLoopState.Normal;
			}
			else
			{
				_state = GameLoopState.LivesGone;
				_stateCounter = LIVES_GONE_TIME;
				_popupPosition = POPUP_HIDDEN_POSITION;
				MusicManager.PlaySong(MusicManager.Music.GameOver, false);
			}
		}

		/// <summary>
		/// The curtains close on the game-over panel, then the game is over.
		/// </summary>
		private ModuleAction UpdateLivesGone()
		{
			_stateCounter--;
			_gameOverSkullAngle += 0.1f;

			// The popup starts sliding after 135 updates, 12 units a step, and stops at its
			// settled place.
			if (_stateCounter < 215)
				_popupPosition = Math.Min(POPUP_SETTLED_POSITION, _popupPosition + 12);

			if (_stateCounter > 0)
				return ModuleAction.Continue;

			TargetModule = Modules.GameOver;
			return ModuleAction.Goto;
		}

		#endregion

		#region Actors

		/// <summary>
		/// The actors: the Grim Reaper comes for a player who stays too long in a room and follows through doors;
		/// the others haunt their rooms. They chase and hurt the player, and flee the objects that drive them off.
		/// </summary>
		private void UpdateActors()
		{
			// Actor entries are cleared here and re-added below for the actors present in this
			// update.
			_objectPresent.RemoveAll(special => special >= SpecialObject.ActorGrimReaper && special <= SpecialObject.ActorQuasimodo);
			_grimReaperMapMarkerPosition = Vector2.Zero;

			// Room time resets when an actor is driven off, which restarts this wait.
			if (_grimReaper.State == ActorState.Disabled && _roomTime > REAPER_ROOM_TIME)
				SpawnGrimReaper(GetFarthestDoor());

			// He comes through at FollowDoorX and FollowDoorY.
			if (_grimReaper.State == ActorState.FollowDelay && --_grimReaper.FollowDelay <= 0)
				SpawnGrimReaper(new Point(_grimReaper.FollowDoorX, _grimReaper.FollowDoorY));

			foreach (var actor in new[] { _grimReaper, _devil, _ghost, _frankenstein, _quasimodo })
			{
				if (actor.GameObject == null)
					continue;

				var special = GetActorObject(actor);
				var body = actor.GameObject.Body;
				// Driven off when any pocket object's flash lookup names this actor.
				var driven = _pockets.Any(pocket => _pocketFlashLookup.TryGetValue(pocket.EntityType, out var target) && target == special);

				_objectPresent.Add(special);

				switch (actor.State)
				{
					case ActorState.Standing:
						if (P2D.World.GetDistanceBetweenEntities(body, _player.Body) < 50)
							actor.State = ActorState.Chasing;
						break;

					case ActorState.Chasing:
						actor.SetDirection(_player.Body.X, _player.Body.Y, IsMovementSlowed(), 8);
						actor.GameObject.IsoObject.SetAnimation("WALK");

						if (driven)
						{
							actor.State = ActorState.Escaping;
							actor.StateCounter = ESCAPE_TIME;
						}
						else if (P2D.World.CheckCollision("PLAYER", actor.ID) || P2D.World.EntitiesIntersect(body, _player.Body))
						{
							Hurt(ACTOR_DAMAGE);
						}

						break;

					case ActorState.Escaping:
						// Aims at the player's position mirrored through the actor, straight away
						// from the player: with the actor at 40 and the player at 30, the target
						// is 50.
						actor.SetDirection(body.X * 2 - _player.Body.X, body.Y * 2 - _player.Body.Y, false, 8);

						if (--actor.StateCounter <= 0)
						{
							RemoveObject(actor.GameObject);
							actor.GameObject = null;
							actor.State = actor == _grimReaper ? ActorState.Disabled : ActorState.Escaped;
							// Restarts the Grim Reaper's timer.
							_roomTime = 0;
						}

						break;
				}

				actor.GameObject?.RefreshIso();

				// A bell every 90 updates while Quasimodo is present.
				if (actor == _quasimodo && actor.GameObject != null && ++_quasiSoundIndex % 90 == 0)
					SoundManager.PlaySound(SoundManager.SFX.Bell, 60);
			}

			// Quasimodo is left out because his sound is null.
			foreach (var actor in new[] { _grimReaper, _devil, _ghost, _frankenstein })
			{
				if (actor.GameObject != null)
					GetActorSound(actor).Start();
				else
					GetActorSound(actor).Stop();
			}

			// The Grim Reaper on the map, when he is on this level
			var reaperRoom = _grimReaper.GameObject != null ? MapManager.CurrentRoom : _grimReaper.State == ActorState.FollowDelay ? MapManager.MapData.Rooms.GetByID(_grimReaper.LastRoom) : null;

			if (reaperRoom != null && reaperRoom.Level == MapManager.CurrentRoom.Level)
			{
				var rectangle = MapManager.GetMiniMapRectangle(reaperRoom);
				_grimReaperMapMarkerPosition = new Vector2(rectangle.Center.X + 4, rectangle.Center.Y + 4);
			}
		}

		private void SpawnGrimReaper(Point position)
		{
			AddActor(_grimReaper, position.X, position.Y);
			_grimReaper.State = ActorState.Chasing;
			SoundManager.PlaySound(SoundManager.SFX.ReaperBreath);
		}

		/// <summary>
		/// Just inside the door farthest from the player.
		/// </summary>
		private Point GetFarthestDoor()
		{
			var room = MapManager.CurrentRoom;
			var spots = room.Doors.Select(door => GetDoorSpot(room, door));

			// A room without doors makes First throw.
			return spots.OrderByDescending(spot => P2D.World.GetDistanceBetweenPoints(spot.X, spot.Y, _player.Body.X, _player.Body.Y)).First();
		}

		private void AddActor(Actor actor, int x, int y)
		{
			// The body takes the actor's ID, which the collision check with the player looks up.
			actor.GameObject = new GameObject(actor.ID, actor.Type.ToString(), x, y, 0, MapEntityPhysics.Enabled, false, string.Empty);
			actor.GameObject.IsoObject.Facing = EntityDirection.SouthEast;
			actor.GameObject.Body.CollisionCategory = "ACTOR";
			// The ghost's body is not solid.
			actor.GameObject.Body.Solid = actor != _ghost;
			actor.StateCounter = 0;
			P2D.World.AddEntity(actor.GameObject.Body);
			_objects.Add(actor.GameObject);
		}

		private static SpecialObject GetActorObject(Actor actor)
		{
			switch (actor.Type)
			{
				case ActorType.GrimReaper: return SpecialObject.ActorGrimReaper;
				case ActorType.Devil: return SpecialObject.ActorDevil;
				case ActorType.Ghost: return SpecialObject.ActorGhost;
				case ActorType.Frankenstein: return SpecialObject.ActorFrankenstein;
				// Any other type counts as Quasimodo.
				default: return SpecialObject.ActorQuasimodo;
			}
		}

		/// <summary>
		/// The looping sound an actor makes while present; Quasimodo rings his bell instead.
		/// </summary>
		private PersistentSound GetActorSound(Actor actor)
		{
			switch (actor.Type)
			{
				case ActorType.GrimReaper: return _grimReaperSound ??= new PersistentSound(SoundManager.SFX.ReaperBreath);
				case ActorType.Devil: return _devilSound ??= new PersistentSound(SoundManager.SFX.DevilLaugh);
				case ActorType.Ghost: return _ghostSound ??= new PersistentSound(SoundManager.SFX.GhostWail);
				case ActorType.Frankenstein: return _frankSound ??= new PersistentSound(SoundManager.SFX.FrankGroan);
				default: return null;
			}
		}

		#endregion
	}
}
