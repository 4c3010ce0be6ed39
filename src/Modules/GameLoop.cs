/*
 * Runs one game session as a module. Initialise resets physics, pockets, the renderer, the map and
 * every listed actor, then builds the pocket-item lookup and sets the Generating state. It then
 * resets scores keyed by player character and map seed and enters the first room through
 * ProcessDoorHit(0). After that it loads the large HUD texture, hides the player, equips the
 * starting bullet type and zeroes the timers before calling the base. Terminate clears the iso
 * scene and sends drawing back to the back buffer. Per-game data lives in instance fields, while
 * HUD and border textures are static properties shared by every instance.
 */
using System.Collections.Generic;
using System.Linq;
using Melrivik.Iso;
using Melrivik.Physics2D;
using Melrivik.Helper;
using Melrivik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Melrivik.Modules
{
	public partial class GameLoop : ModuleBase
	{
		/// <summary>
		/// _state and _stateCounter are set together in Initialise, to Generating and 300, before
		/// the first room is entered.
		/// </summary>
		private GameLoopState _state;
		private int _stateCounter;
		/// <summary>
		/// Readonly and not assigned in the code here, so only a constructor or field initialiser
		/// can give it a value; without one it stays 0.
		/// </summary>
		private readonly int _roomOffsetY;

		#region floor details

		private GameObjectList _objects;
		private ParticleObjectList _particleObjects;
		private GameObject _player;
		private GameObjectList _bullets;
		private int _bulletID;
		private GameObjectList _proximityAnimations;
		private GameObjectList _puddles;
		private GameObjectList _potionDroplets;
		private GameObjectList _eyes;
		private GameObjectList _bigMushrooms;
		private GameObjectList _runes;
		private GameObjectList _runeBeams;
		private GameObjectList _taggedObjects;
		private GameObjectList _dinokis;
		private RoomEnemyList _roomEnemies;
		private GameObject _runeBeamDoorGlow;
		private int _runePlacedCount;
		private int _bulletDelay;
		private int _walkSoundCounter;
		private PocketList _pockets;
		private int _pocketOffsetIndex;
		private bool _freeze;
		private bool _freezeAdvance;
		private GameObjectList _enemies;
		private GameObjectList _bugs;
		private GameObjectList _bats;

		#endregion

		private GameObject _trapDoor;
		private int _trapDoorTimer;
		private int _enemyID;
		private int _bugID;
		private int _batID;
		private int _fallFrame;
		private int _fallFrameBase;
		private int _fallFrameTime;
		private int _hatFallOffset;
		private int _hatFallFrame;
		private int _hatFallFrameCount;
		private int _destinationDoorIndex;
		private int _destinationFacing;
		private int _healthFlash;
		private int _flashEffectCounter;
		private float _flashEffectR;
		private float _flashEffectG;
		private float _flashEffectB;
		private bool _flashEffectKeepGrey;
		private bool _flashEffectRandom;
		private int _vineColourChangeRate;
		private Rectangle _playerLargeSource;
		private Rectangle _playerLargeDest;
		private Rectangle _skeletonLargeSource;
		private Rectangle _skeletonLargeDest;
		private Rectangle _healthLineSource;
		private Rectangle _healthLineDest;
		private int _healthLineColour;
		private int _lifeAnim;
		private int _playerLargeFrameIndex;
		private int _playerLargeBlinkCounter;
		private int _mapMarkerFlash;
		private int _mainKeyFrame;
		private int _mainKeyFrameDelay;
		private int _particleID;
		private int _whiteOutCounter;
		private int _puddleBubbleTimer;
		private bool _isStairRoom;
		private int _skeletonKeySubLevel;
		private bool _skeletonKeyRegenerate;
		private int _skeletonKeyRegenerateCount;
		private bool _redKeyCollected;
		private bool _roomJustChanged;
		private PopupMode _popup;
		private float _popupPosition;
		private float _popupSpeed;
		private bool _popupSettled;
		private int _popupCursor;
		private float _popupEffectCounter;
		private int _popupBorderEffectCounter;
		private int _chestContentCountdown;
		private float _deathHeadDropSpeed;
		private bool _shortcutUsed;
		private int _blazeFlareCounter;

		#region Barrow details

		private GameObject _pentagramPillar;
		private bool _mainGateOpen;
		private GameObject _cauldron;
		private GameObject _cauldronContents;
		private GameObject _potionDropPoint;
		private GameObject _potionBottle;
		private float _potionBottleSpeedZ;
		private int _potionBottleBounce;
		private int _potionBottleCount;
		private int _potionDropCountdown;
		private int _potionDropletID;
		private bool _deathEyeHeld;
		private int _bossModeCounter;
		private int _bossModeCursor;
		private int _bossModeKeyRepeat;
		private int _messageWidth;
		private int _messageTimer;
		private int _messagePositionX;
		private int _messagePositionY;
		private Rectangle _messageRectangle1;
		private Rectangle _messageRectangle2;

		#endregion

		#region Death room animation details

		private int _invincibilityCounter;
		/// <summary>
		/// Readonly like _roomOffsetY, so it can only be set at construction and never changes
		/// during a game.
		/// </summary>
		private readonly int _renderOffsetX;
		private int _stunCount;
		private List<SpecialObject> _objectPresent;
		/// <summary>
		/// Filled in Initialise with item names mapped to a SpecialObject. Lookups use the default
		/// case-sensitive string comparison, so a name must match exactly. Several items share one
		/// target: the five rune stones all map to PentagramPillar, and five items map to
		/// ActorQuasimodo.
		/// </summary>
		private Dictionary<string, SpecialObject> _pocketFlashLookup;
		private double _roomTime;
		private double _potionDropParticleAngle;
		private int _potionDropParticleDelay;
		private bool _mushroomHeld;
		private int _mushroomOffsetX;
		private int _mushroomOffsetY;
		private float _mushroomRadius;
		private float _gameOverSkullAngle;
		private int _lightningParticleCounter;

		#endregion

		#region Main key collection details

		private int _mainKeyPickupState;
		private int _portcullisLiftDelay;
		private float _portcullisSpeed;
		private GameObject _portcullis;
		private GameObject _mainDoor;
		private GameObject _mainDoorOpen;
		private int _stairDeathOffsetZ;
		private bool _changeSongWhenFalling;

		#endregion

		#region Lightning strike details from the main key collection
		
		private GameObject _lightningWindow;
		private int _lightningWindowCounter;

		#endregion

		#region Automation details

		private Automation _knightAutomation;
		private Automation _princessAutomation;
		private Automation _witchAutomation;
		private Automation _serfAutomation;
		private Automation _melrivikAutomation;

		#endregion

		#region Grim Reaper death details

		private int _grimReaperLevel;
		private int _grimReaperLevelTime;
		private int _grimReaperFade;
		private int _grimReaperFlickerCounter;

		#endregion

		#region Quasimodo sounds

		private int _quasiSoundIndex;

		#endregion

		#region Sounds for Frank, Devil, Reaper and Ghost

		private PersistentSound _frankSound;
		private PersistentSound _devilSound;
		private PersistentSound _grimReaperSound;
		private PersistentSound _ghostSound;

		#endregion

		#region Textures, these are static to be shared
		
		/// <summary>
		/// Every texture property in this region is static, so a value set by one GameLoop is seen
		/// by all instances; Initialise assigns only PlayerLarge and leaves the others as they are.
		/// </summary>
		public static Texture2D Border { get; set; }
		
		public static Texture2D BorderTopVine { get; set; }
		
		public static Texture2D BorderLeftVine { get; set; }
		
		public static Texture2D BorderRightVine { get; set; }
		
		public static Texture2D Life { get; set; }
		
		public static Texture2D HudLeft { get; set; }
		
		public static Texture2D HudRight { get; set; }

		public static Texture2D MainKeyAnimation { get; set; }
		
		public static Texture2D PopupPaused { get; set; }
		
		public static Texture2D PopupBorder { get; set; }
		
		public static Texture2D GameOverBorder { get; set; }
		
		public static Texture2D MapMarker { get; set; }
		
		public static Texture2D Shaft { get; set; }
		
		public static Texture2D CrownStretchV { get; set; }

		public static Texture2D CrownStretchH { get; set; }
		
		public static Texture2D WitchHat { get; set; }
		
		public static Texture2D PlayerLarge { get; set; }
		
		public static Texture2D PocketUsage { get; set; }

		#endregion

		/// <summary>
		/// Resets all per-game state in a fixed order. The map is reset and actors disabled before
		/// ProcessDoorHit(0) enters the first room. Code after that call reads _player, so it must
		/// run after the room is entered. Timers are zeroed last, just before the base call.
		/// </summary>
		public override void Initialise()
		{
			// Instantiate physics
			P2D.Initialise(0);

			// Floor 
			_pockets = new PocketList();
			// Points at the second-to-last entry of _pocketOffsets, e.g. a length of 6 gives index
			// 4. The array needs at least two entries, or the index becomes negative.
			_pocketOffsetIndex = _pocketOffsets.Length - 2;

			// Reset the renderer
			IsoEngine.OptimisedDraw = ConfigHelper.DrawOptimised;
			// Set together with the draw-optimisation flag so the renderer starts each game from
			// known settings, with a black background behind the scene.
			IsoEngine.SceneBackgroundColour = Color.Black;

			// reset the map to prepare for a new game
			MapManager.Reset(false);

			// deactivate the actors
			_grimReaper.State = ActorState.Disabled;
			// Each actor is disabled and given a speed. The first six listed get 0.3, and the
			// knight, princess, witch and serf get 0.9, three times as fast.
			_grimReaper.Speed = 0.3f;
			_devil.State = ActorState.Disabled;
			_devil.Speed = 0.3f;
			_ghost.State = ActorState.Disabled;
			_ghost.Speed = 0.3f;
			_frankenstein.State = ActorState.Disabled;
			_frankenstein.Speed = 0.3f;
			_quasimodo.State = ActorState.Disabled;
			_quasimodo.Speed = 0.3f;
			_melrivik.State = ActorState.Disabled;
			_melrivik.Speed = 0.3f;
			_knight.State = ActorState.Disabled;
			_knight.Speed = 0.9f;
			_princess.State = ActorState.Disabled;
			_princess.Speed = 0.9f;
			_witch.State = ActorState.Disabled;
			_witch.Speed = 0.9f;
			_serf.State = ActorState.Disabled;
			_serf.Speed = 0.9f;

			// object flash-up displays
			_pocketFlashLookup = new Dictionary<string, SpecialObject>
			{
				{"KnightFeather", SpecialObject.ShortcutClock},
				{"PrincessRing", SpecialObject.ShortcutMirror},
				{"WitchWand", SpecialObject.ShortcutBookcase},
				{"SerfSoap", SpecialObject.ShortcutBarrel},
				{"Leaf", SpecialObject.ActorGhost},
				{"Cross", SpecialObject.ActorGrimReaper},
				{"Coin", SpecialObject.ActorQuasimodo},
				{"MoneyBag", SpecialObject.ActorQuasimodo},
				{"Diamond", SpecialObject.ActorQuasimodo},
				{"Claw", SpecialObject.ActorQuasimodo},
				{"Spanner", SpecialObject.ActorFrankenstein},
				{"Salt", SpecialObject.ActorGhost},
				{"Bell", SpecialObject.ActorQuasimodo},
				{"HolyWater", SpecialObject.ActorDevil},
				{"SilverBullet", SpecialObject.ActorGrimReaper},
				{"RuneStone1", SpecialObject.PentagramPillar},
				{"RuneStone2", SpecialObject.PentagramPillar},
				{"RuneStone3", SpecialObject.PentagramPillar},
				{"RuneStone4", SpecialObject.PentagramPillar},
				{"RuneStone5", SpecialObject.PentagramPillar},
				{"Nightshade", SpecialObject.Fire},
			};

			// Set before ProcessDoorHit(0) below, so that call and anything it triggers see the
			// Generating state and a fresh counter rather than values left from a previous game.
			_state = GameLoopState.Generating;
			_stateCounter = 300;

			// Reset scores
			ScoreHelper.Reset(((int)GameVariation.PlayerCharacter).ToString(), MapManager.Seed.ToString());

			// Start the game
			ProcessDoorHit(0);

			// Load character textures
			PlayerLarge = GraphicsManager.LoadTexture(GameVariation.LargeTexture);
			// PlayerLarge has just been replaced for every instance by the current variation's
			// texture. The frame index is set to 1 before the HUD rectangles are refreshed on the
			// next line.
			_playerLargeFrameIndex = 1;
			RefreshHUDCharacterRectangles();

			// _player is not assigned in Initialise, so it must already be non-null after
			// ProcessDoorHit(0); if it is null, this line throws a NullReferenceException.
			_player.IsoObject.Visible = false;

			// Equip with initial bullet type
			_bulletDelay = 0;
			// The bullet delay is zeroed, and the variation's starting bullet type is appended to
			// the available types. The list is added to here, not cleared.
			_bulletTypesAvailable.Add(GameVariation.BulletType);

			// Make sure time is reset
			GameHelper.GameTimerMilliseconds = 0;
			// Both clocks start from zero: the game-wide timer in GameHelper and this module's
			// per-room time.
			_roomTime = 0;
			
			// The timing mode is chosen only after the timers are zeroed, and before the base
			// initialisation runs.
			SetTimeMode(TimingMode.Accurate);
			
			// Called last, after all per-game state above is in place.
			base.Initialise();
		}

		public override void Terminate()
		{
			// Clear out the scene
			IsoEngine.Scene.Clear();
			// In XNA/MonoGame, passing null to SetRenderTarget sends later drawing to the back
			// buffer. The scene is cleared first, so the next module starts with no iso objects
			// and the default target.
			IsoEngine.Graphics.SetRenderTarget(null);
			
			base.Terminate();
		}
	}
}
