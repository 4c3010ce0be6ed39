using System;
using System.Collections.Generic;
using Melrivik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melrivik.Modules
{
	public partial class GameLoop : ModuleBase
	{
		#region HUD details

		private Color _borderColour;
		private int _vineColour;
		private int _hudFrameOffset;
		private int _hudLeftPos;
		private int _hudRightPos;
		private string _timeString = string.Empty;
		private float _roomFade;
		private int _lives;
		private Color _healthSkeletonColour;
		private Color _invincibilityColour;
		private Vector2 _mapMarkerPosition;
		private Vector2 _grimReaperMapMarkerPosition;
		private string _score1 = string.Empty;
		private int _score2;
		private int _quitOption = -1;
		private string _message = string.Empty;
		private int _messageWobble;

		#endregion

		#region Pocket details

		private int[] _pocketOffsets = new int[2];
		private int[] _pocketOffsetsShadow = new int[2];
		private int _mainKeyFrameDir = 1;
		private int _skeletonKeyLevel;
		private int _lightningUsage;
		private int _hourglassUsage;
		private readonly List<string> _bulletTypesAvailable = new List<string>();

		#endregion

		#region Actors

		private readonly Actor _grimReaper = new Actor("GrimReaper", ActorType.GrimReaper);
		private readonly Actor _devil = new Actor("Devil", ActorType.Devil);
		private readonly Actor _ghost = new Actor("Ghost", ActorType.Ghost);
		private readonly Actor _frankenstein = new Actor("Frankenstein", ActorType.Frankenstein);
		private readonly Actor _quasimodo = new Actor("Quasimodo", ActorType.Quasimodo);
		private readonly Actor _melrivik = new Actor("Melrivik", ActorType.Melrivik);
		private readonly Actor _knight = new Actor("Knight", ActorType.Knight);
		private readonly Actor _princess = new Actor("Princess", ActorType.Princess);
		private readonly Actor _witch = new Actor("Witch", ActorType.Witch);
		private readonly Actor _serf = new Actor("Serf", ActorType.Serf);

		#endregion

		public override ModuleAction Update(GameTime gameTime)
		{
			throw new NotImplementedException("issue 5: the mansion");
		}

		private void ProcessDoorHit(int doorIndex)
		{
			throw new NotImplementedException("issue 5: the mansion");
		}

		private void RefreshHUDCharacterRectangles()
		{
			throw new NotImplementedException("issue 5: the mansion");
		}

		private Iso.EntityList SetupMirrorReflection()
		{
			throw new NotImplementedException("issue 5: the mansion");
		}

		private void DrawPocketUsage(int pocket, int level, int subLevel)
		{
			throw new NotImplementedException("issue 6: pockets");
		}
	}
}
