/*
 * Drives one game object's motion on each update, with a separate routine per Type: random
 * wandering with eased speed changes, wandering broken by timed pauses, lunges tied to animation
 * frames, a circular orbit, and a bat that climbs toward a target before wandering. Initialise
 * sets the body's speed limits and starting heading for the current Type, and Update then steers
 * by writing SpeedX and SpeedY as the sine and cosine of a heading scaled by MaxSpeed. The private
 * fields are scratch state whose meaning depends on Type, so Initialise for the current Type has
 * to run before Update relies on them. Update does nothing until SpawnCountdown reaches zero, and
 * most routines stop steering while the object touches the player.
 */
using Microsoft.Xna.Framework;
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Physics2D;
using System;

namespace Melrivik.Objects
{
    public class Movement
    {
        /// <summary>
        /// Each value selects one Initialise routine and one Update routine below; Blaze, Bug and
        /// Bat keep moving while touching the player, the others do not steer then.
        /// </summary>
        public enum MovementType
        {
            Standard,
            Blaze,
            Bug,
            Bat,
            Clagmyre,
            Slug,
            Crabber,
            Cherub
        }

        public MovementType Type { get; set; }
        /// <summary>
        /// Number of Update calls to skip before the object moves or tests for player contact; each
        /// skipped call lowers it by one.
        /// </summary>
        public int SpawnCountdown { get; set; }
        /// <summary>
        /// Recomputed on every Update once SpawnCountdown is zero, and keeps its last value while
        /// the countdown is still running.
        /// </summary>
        public bool HitPlayer { get; set; }
        /// <summary>
        /// The orbit values are read only by the Blaze routines and must be set before Initialise,
        /// which places the body on the circle from them.
        /// </summary>
        public float OrbitCentreX { get; set; }
        public float OrbitCentreY { get; set; }
        public float OrbitRadius { get; set; }
        /// <summary>
        /// In radians; each Blaze update adds OrbitSpeed (a quarter of it when slowed) and pulls
        /// the angle back below 2π once it passes 2π.
        /// </summary>
        public float OrbitAngle { get; set; }
        public float OrbitSpeed { get; set; }
        /// <summary>
        /// Point the Bat heads for during its start-up climb, compared per axis against Body.X and
        /// Body.Y.
        /// </summary>
        public int TargetX { get; set; }
        public int TargetY { get; set; }

        /// <summary>
        /// Heading in radians, turned into speed as sin for X and cos for Y, so 0 moves along +Y
        /// and π/2 moves along +X.
        /// </summary>
        float _angle;
        /// <summary>
        /// Per-update turn added to _angle by the wandering types; Clagmyre instead treats it as a
        /// ±π/4 step that it may apply on entering animation frame 6.
        /// </summary>
        float _angleChangeRate;
        /// <summary>
        /// Speed the wandering types ease MaxSpeedX and MaxSpeedY toward; Clagmyre sets it to 0 and
        /// never reads it, and Slug and Cherub only use it for their first limit.
        /// </summary>
        float _targetSpeed;
        /// <summary>
        /// Phase of the Bat's vertical bob, advanced by 0.05 per update.
        /// </summary>
        float _height;
        /// <summary>
        /// Bat start-up updates left; while it is non-zero the bat flies toward the target and
        /// rises.
        /// </summary>
        int _startCounter;
        /// <summary>
        /// Updates left before the next pause for Slug, Crabber and Cherub; zero means a new delay
        /// is drawn on the next moving update.
        /// </summary>
        int _pauseDelay;
        /// <summary>
        /// -1 means not paused; 0 or more counts a pause down, and the pause only ends once the
        /// counter has gone past 0 back to -1.
        /// </summary>
        int _pauseCounter = -1;
        /// <summary>
        /// Colour values the Crabber picks from at random while paused.
        /// </summary>
        static int[] _enemyColours = new int[] { 2, 3, 4 };

        /// <summary>
        /// Only stores the type and countdown; Initialise still has to be called to set the body's
        /// limits and heading.
        /// </summary>
        public Movement(MovementType type, int spawnCountdown)
        {
            Type = type;
            SpawnCountdown = spawnCountdown;
            HitPlayer = false;
        }

        /// <summary>
        /// Initialises the movement of the entity.
        /// </summary>
        public void Initialise(GameObject e, bool movementSlowed)
        {
            // Blaze only places the body on its orbit here and sets no speed limits or rates,
            // unlike every other type.
            switch (Type)
            {
                case MovementType.Standard:
                    InitialiseMovement_Standard(e, movementSlowed);
                    break;
                case MovementType.Clagmyre:
                    InitialiseMovement_Clagmyre(e, movementSlowed);
                    break;
                case MovementType.Blaze:
                    InitialiseMovement_Blaze(e, movementSlowed);
                    break;
                case MovementType.Bug:
                    InitialiseMovement_Bug(e, movementSlowed);
                    break;
                case MovementType.Bat:
                    InitialiseMovement_Bat(e, movementSlowed);
                    break;
                case MovementType.Slug:
                    InitialiseMovement_Slug(e, movementSlowed);
                    break;
                case MovementType.Crabber:
                    InitialiseMovement_Crabber(e, movementSlowed);
                    break;
                case MovementType.Cherub:
                    InitialiseMovement_Cherub(e, movementSlowed);
                    break;
            }
        }

        /// <summary>
        /// Updates the movement of the entity.
        /// </summary>
        public void Update(GameObject e, bool movementSlowed)
        {
            // While counting down, the object neither moves nor tests for player contact.
            if (SpawnCountdown > 0)
            {
                SpawnCountdown--;
                return;
            }

            // With no physics world, HitPlayer is treated as false, so the routines that check it
            // keep steering.
            HitPlayer = (P2D.World != null) ? P2D.World.CheckCollision("PLAYER", e.ID) : false;

            // Bug and Bat receive no slowed flag, and their Initialise routines ignore it too, so
            // they move at the same speeds whether or not movement is slowed.
            switch (Type)
            {
                case MovementType.Standard:
                    UpdateMovement_Standard(e, movementSlowed);
                    break;
                case MovementType.Clagmyre:
                    UpdateMovement_Clagmyre(e, movementSlowed);
                    break;
                case MovementType.Blaze:
                    UpdateMovement_Blaze(e, movementSlowed);
                    break;
                case MovementType.Bug:
                    UpdateMovement_Bug(e);
                    break;
                case MovementType.Bat:
                    UpdateMovement_Bat(e);
                    break;
                case MovementType.Slug:
                    UpdateMovement_Slug(e, movementSlowed);
                    break;
                case MovementType.Crabber:
                    UpdateMovement_Crabber(e, movementSlowed);
                    break;
                case MovementType.Cherub:
                    UpdateMovement_Cherub(e, movementSlowed);
                    break;
            }
        }

        #region Standard
        void InitialiseMovement_Standard(GameObject e, bool movementSlowed)
        {
            // Random heading anywhere on the circle and a turn rate of 0.01 to 0.05 radians per
            // update in either direction, so the object drifts along a curve.
            _angle = GameHelper.GetRandomFloat(0, (float)(Math.PI * 2));
            _angleChangeRate = GameHelper.GetRandomFloat(0.01f, 0.05f);
            if (GameHelper.GetRandomBool())
                _angleChangeRate = -_angleChangeRate;

            // Slowed objects start at 0.05 to 0.1 instead of 0.2 to 0.4, and MaxSpeed starts equal
            // to the target, so there is no easing at first.
            if (movementSlowed)
                _targetSpeed = GameHelper.GetRandomFloat(0.05f, 0.1f);
            else
                _targetSpeed = GameHelper.GetRandomFloat(0.2f, 0.4f);

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.5f;
            e.Body.DecellerationRate = 0;
        }

        void UpdateMovement_Standard(GameObject e, bool movementSlowed)
        {
            // While touching the player, none of the steering below runs, so speeds, limits and
            // facing are not rewritten.
            if (!HitPlayer)
            {
                // Adding or subtracting π gives the same reversed heading because sin and cos
                // repeat every 2π; the random sign only changes the stored angle value.
                if (e.Body.CollidedX || e.Body.CollidedY)
                {
                    if (GameHelper.GetRandomBool())
                        _angle += (float)Math.PI;
                    else
                        _angle -= (float)Math.PI;
                }

                // A new turn rate is only drawn on animation frame 0, with a small random chance,
                // and its range (0.01 to 0.03) is narrower than the initial one.
                if (e.IsoObject.Anim.CurrentFrame == 0 && GameHelper.GetRandomInt(0, 100) == 0)
                {
                    _angleChangeRate = GameHelper.GetRandomFloat(0.01f, 0.03f);
                    if (GameHelper.GetRandomBool())
                        _angleChangeRate = -_angleChangeRate;
                }

                // A new target is drawn only once MaxSpeed has settled exactly on the old one, so
                // each ease finishes before the target moves; unslowed targets span 0.1 to 0.5
                // here, wider than the initial 0.2 to 0.4.
                if (e.Body.MaxSpeedX == _targetSpeed && GameHelper.GetRandomInt(0, 100) == 0)
                {
                    if (movementSlowed)
                        _targetSpeed = GameHelper.GetRandomFloat(0.05f, 0.1f);
                    else
                        _targetSpeed = GameHelper.GetRandomFloat(0.1f, 0.5f);
                }

                // MaxSpeed moves 0.005 per update toward the target and Y always copies X; going
                // from 0.2 to 0.3 takes about 17 steps to reach 0.285, which the check below then
                // snaps to 0.3.
                if (e.Body.MaxSpeedX < _targetSpeed)
                {
                    e.Body.MaxSpeedX += 0.005f;
                    e.Body.MaxSpeedY = e.Body.MaxSpeedX;
                }
                if (e.Body.MaxSpeedX > _targetSpeed)
                {
                    e.Body.MaxSpeedX -= 0.005f;
                    e.Body.MaxSpeedY = e.Body.MaxSpeedX;
                }
                // Snapping makes MaxSpeedX exactly equal to the target, which is what lets the
                // equality test above draw a new target later.
                if (Math.Abs(_targetSpeed - e.Body.MaxSpeedX) < 0.02)
                {
                    e.Body.MaxSpeedX = _targetSpeed;
                    e.Body.MaxSpeedY = _targetSpeed;
                }

                _angle += _angleChangeRate;

                // Speed is the heading split by sin and cos and scaled by the eased limit; for
                // example _angle π/2 with MaxSpeed 0.3 gives SpeedX 0.3 and SpeedY about 0.
                e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
                e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

                e.Body.AcceleratingX = true;
                e.Body.AcceleratingY = true;

                // Facing is recomputed from the speed just written, so it follows any turn or
                // reversal made in this update.
                e.IsoObject.Facing = IsoEngine.GetFacing(e.Body.SpeedX, e.Body.SpeedY, e.IsoObject.Facing, 8);
            }
        }
        #endregion
        #region Clagmyre
        void InitialiseMovement_Clagmyre(GameObject e, bool movementSlowed)
        {
            // Turns happen in fixed 45 degree steps whose sign is picked once here and only
            // flipped later by the frame 6 check.
            _angleChangeRate = ((GameHelper.GetRandomBool() == true) ? (float)Math.PI / 4 : -((float)Math.PI / 4));
            _targetSpeed = 0;

            // Each starting facing is paired with a heading: 0 moves along +Y, π/2 along +X, 3π/2
            // along −X and π along −Y.
            switch (GameHelper.GetRandomInt(1, 4))
            {
                case 1:
                    e.IsoObject.Facing = EntityDirection.NorthEast;
                    _angle = 0;
                    break;
                case 2:
                    e.IsoObject.Facing = EntityDirection.NorthWest;
                    _angle = (float)Math.PI / 2;
                    break;
                case 3:
                    e.IsoObject.Facing = EntityDirection.SouthEast;
                    _angle = (float)Math.PI + ((float)Math.PI / 2);
                    break;
                case 4:
                    e.IsoObject.Facing = EntityDirection.SouthWest;
                    _angle = (float)Math.PI;
                    break;
            }

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.25f;
            e.Body.DecellerationRate = 0;
        }

        void UpdateMovement_Clagmyre(GameObject e, bool movementSlowed)
        {
            if (!HitPlayer)
            {
                if (e.Body.CollidedX || e.Body.CollidedY)
                {
                    if (GameHelper.GetRandomBool())
                        _angle += (float)Math.PI;
                    else
                        _angle -= (float)Math.PI;
                }

                // The object stands still during animation frames 0 to 5 and moves at 0.2 from
                // frame 6 on, so its motion comes in bursts tied to the animation.
                if (e.IsoObject.Anim.FrameIndex < 6)
                {
                    e.Body.MaxSpeedX = 0;
                    e.Body.MaxSpeedY = 0;
                }
                else
                {
                    // Requiring FrameCounter 0 makes these choices once on entering frame 6, not
                    // on every update spent in it: a small chance to reverse the turn sign, then a
                    // chance to turn 45 degrees.
                    if (e.IsoObject.Anim.FrameIndex == 6 && e.IsoObject.Anim.FrameCounter == 0)
                    {
                        if (GameHelper.GetRandomInt(0, 10) == 0)
                            _angleChangeRate = -_angleChangeRate;
                        if (GameHelper.GetRandomInt(0, 4) == 0)
                            _angle += _angleChangeRate;
                    }
                    // The frame counter test plays the sound once on entering frame 8 rather than
                    // on every update spent in that frame.
                    if (e.IsoObject.Anim.FrameIndex == 8 && e.IsoObject.Anim.FrameCounter == 0)
                        SoundManager.PlaySound(SoundManager.SFX.Slop);

                    e.Body.MaxSpeedX = 0.2f;
                    e.Body.MaxSpeedY = 0.2f;
                }

                e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
                e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

                e.Body.AcceleratingX = true;
                e.Body.AcceleratingY = true;

                e.IsoObject.Facing = IsoEngine.GetFacing(e.Body.SpeedX, e.Body.SpeedY, e.IsoObject.Facing, 8);
            }
        }
        #endregion
        #region Blaze
        void InitialiseMovement_Blaze(GameObject e, bool movementSlowed)
        {
            // Puts the body straight onto the circle; with centre (100, 100), radius 20 and
            // OrbitAngle 0 it lands at (100, 120).
            e.Body.X = (float)(OrbitCentreX + Math.Sin(OrbitAngle) * OrbitRadius);
            e.Body.Y = (float)(OrbitCentreY + Math.Cos(OrbitAngle) * OrbitRadius);
        }

        void UpdateMovement_Blaze(GameObject e, bool movementSlowed)
        {
            if (movementSlowed)
                OrbitAngle += OrbitSpeed * 0.25f;
            else
                OrbitAngle += OrbitSpeed;

            // Only handles angles growing past 2π.
            if (OrbitAngle > Math.PI * 2)
                OrbitAngle -= (float)(Math.PI * 2);

            // Next point on the circle for the advanced angle, using the same sin for X and cos
            // for Y layout as Initialise.
            float newPosX = OrbitCentreX + (float)(Math.Sin(OrbitAngle) * OrbitRadius);
            float newPosY = OrbitCentreY + (float)(Math.Cos(OrbitAngle) * OrbitRadius);

            // The step is the gap from the body's current position to the next orbit point, so any
            // drift off the circle is taken up on the next call.
            float speedX = (newPosX) - e.Body.X;
            float speedY = (newPosY) - e.Body.Y;

            // Each axis limit is set to the size of that axis's gap, matching the limit to the
            // distance the body has to cover this update.
            e.Body.MaxSpeedX = Math.Abs(speedX);
            e.Body.MaxSpeedY = Math.Abs(speedY);

            e.Body.Accelerate(speedX, speedY);
        }
        #endregion
        #region Bug
        /// <summary>
        /// Same start as Standard except that slowing is ignored, so the target is always 0.2 to
        /// 0.4.
        /// </summary>
        void InitialiseMovement_Bug(GameObject e, bool movementSlowed)
        {
            _angle = GameHelper.GetRandomFloat(0, (float)(Math.PI * 2));
            _angleChangeRate = GameHelper.GetRandomFloat(0.01f, 0.05f);
            if (GameHelper.GetRandomBool())
                _angleChangeRate = -_angleChangeRate;

            _targetSpeed = GameHelper.GetRandomFloat(0.2f, 0.4f);

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.5f;
            e.Body.DecellerationRate = 0;
        }

        /// <summary>
        /// Wanders like Standard but has no player-contact check, redraws its turn rate far more
        /// often and on any frame, and uses a stronger 0.03 to 0.06 range, giving a twitchier path.
        /// </summary>
        void UpdateMovement_Bug(GameObject e)
        {
            if (e.Body.CollidedX || e.Body.CollidedY)
            {
                if (GameHelper.GetRandomBool())
                    _angle += (float)Math.PI;
                else
                    _angle -= (float)Math.PI;
            }

            if (GameHelper.GetRandomInt(0, 10) == 0)
            {
                _angleChangeRate = GameHelper.GetRandomFloat(0.03f, 0.06f);
                if (GameHelper.GetRandomBool())
                    _angleChangeRate = -_angleChangeRate;
            }

            // Unlike Standard, no slowed range exists here, so a new target is always 0.1 to 0.5.
            if (e.Body.MaxSpeedX == _targetSpeed && GameHelper.GetRandomInt(0, 100) == 0)
                _targetSpeed = GameHelper.GetRandomFloat(0.1f, 0.5f);

            if (e.Body.MaxSpeedX < _targetSpeed)
            {
                e.Body.MaxSpeedX += 0.005f;
                e.Body.MaxSpeedY = e.Body.MaxSpeedX;
            }
            if (e.Body.MaxSpeedX > _targetSpeed)
            {
                e.Body.MaxSpeedX -= 0.005f;
                e.Body.MaxSpeedY = e.Body.MaxSpeedX;
            }
            if (Math.Abs(_targetSpeed - e.Body.MaxSpeedX) < 0.02)
            {
                e.Body.MaxSpeedX = _targetSpeed;
                e.Body.MaxSpeedY = _targetSpeed;
            }

            _angle += _angleChangeRate;

            e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
            e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

            e.Body.AcceleratingX = true;
            e.Body.AcceleratingY = true;

            e.IsoObject.Facing = IsoEngine.GetFacing(e.Body.SpeedX, e.Body.SpeedY, e.IsoObject.Facing, 8);
        }
        #endregion
        #region Bat
        void InitialiseMovement_Bat(GameObject e, bool movementSlowed)
        {
            _angle = GameHelper.GetRandomFloat(0, (float)(Math.PI * 2));
            _angleChangeRate = GameHelper.GetRandomFloat(0.01f, 0.05f);
            if (GameHelper.GetRandomBool())
                _angleChangeRate = -_angleChangeRate;

            _targetSpeed = GameHelper.GetRandomFloat(0.2f, 0.4f);

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.5f;
            e.Body.DecellerationRate = 0;

            // Random starting phase, so bats created together begin their bob at different points.
            _height = GameHelper.GetRandomFloat(0, (float)(Math.PI * 2));
            // Number of start-up updates spent climbing toward the target before wandering begins.
            _startCounter = GameHelper.GetRandomInt(20, 40);
        }

        void UpdateMovement_Bat(GameObject e)
        {
            // After start-up the bat wanders like Bug, with sharper turns (0.06 to 0.09) and
            // faster targets (0.5 to 0.9).
            if (_startCounter == 0)
            {
                if (e.Body.CollidedX || e.Body.CollidedY)
                {
                    if (GameHelper.GetRandomBool())
                        _angle += (float)Math.PI;
                    else
                        _angle -= (float)Math.PI;
                }

                if (GameHelper.GetRandomInt(0, 6) == 0)
                {
                    _angleChangeRate = GameHelper.GetRandomFloat(0.06f, 0.09f);
                    if (GameHelper.GetRandomBool())
                        _angleChangeRate = -_angleChangeRate;
                }

                // The new target range is above the initial 0.2 to 0.4, so once redrawn the bat
                // eases up to a higher speed.
                if (e.Body.MaxSpeedX == _targetSpeed && GameHelper.GetRandomInt(0, 100) == 0)
                    _targetSpeed = GameHelper.GetRandomFloat(0.5f, 0.9f);

                if (e.Body.MaxSpeedX < _targetSpeed)
                {
                    e.Body.MaxSpeedX += 0.005f;
                    e.Body.MaxSpeedY = e.Body.MaxSpeedX;
                }
                if (e.Body.MaxSpeedX > _targetSpeed)
                {
                    e.Body.MaxSpeedX -= 0.005f;
                    e.Body.MaxSpeedY = e.Body.MaxSpeedX;
                }
                if (Math.Abs(_targetSpeed - e.Body.MaxSpeedX) < 0.02)
                {
                    e.Body.MaxSpeedX = _targetSpeed;
                    e.Body.MaxSpeedY = _targetSpeed;
                }

                _angle += _angleChangeRate;

                e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
                e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

                e.Body.AcceleratingX = true;
                e.Body.AcceleratingY = true;

                // Adding sin of a phase that grows by 0.05 per update makes the height rise and
                // fall over about 126 updates (2π / 0.05) instead of drifting.
                _height += 0.05f;
                e.IsoObject.Position.Z += (float)Math.Sin(_height);
            }
            else
            {
                // During start-up each axis is pushed at ±2 toward TargetX and TargetY with the
                // limit at 1, and Z rises by one per update; for example 30 start-up updates lift
                // the bat by 30.
                e.Body.MaxSpeedX = 1;
                e.Body.MaxSpeedY = 1;

                if (e.Body.X < TargetX)
                    e.Body.SpeedX = 2;
                else
                    e.Body.SpeedX = -2;
                if (e.Body.Y < TargetY)
                    e.Body.SpeedY = 2;
                else
                    e.Body.SpeedY = -2;

                e.Body.AcceleratingX = true;
                e.Body.AcceleratingY = true;

                _startCounter--;
                e.IsoObject.Position.Z++;
            }
        }
        #endregion
        #region Slug
        void InitialiseMovement_Slug(GameObject e, bool movementSlowed)
        {
            // Starts on a multiple of π/4, and every later turn is ±π/4, ±π/2 or π, so the heading
            // stays on those eight directions.
            _angle = (float)(Math.PI / 4 * GameHelper.GetRandomInt(0, 7));

            // Slowed slugs creep at 0.001.
            if (movementSlowed)
                _targetSpeed = 0.001f;
            else
                _targetSpeed = 0.4f;

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.5f;
            e.Body.DecellerationRate = 0;
        }

        void UpdateMovement_Slug(GameObject e, bool movementSlowed)
        {
            // While paused there is no steering and no contact check; a 45 degree turn is made
            // when the counter reaches 0, and the next call takes it to -1, so a pause drawn as N
            // lasts N + 1 updates.
            if (_pauseCounter > -1)
            {
                _pauseCounter--;
                if (_pauseCounter == 0)
                {
                    if (GameHelper.GetRandomBool())
                        _angle -= (float)(Math.PI / 4);
                    else
                        _angle += (float)(Math.PI / 4);
                }
            }
            else
            {
                // Reset on every moving update, which replaces the PAUSED animation set when a
                // pause began.
                e.IsoObject.SetAnimation("DEFAULT");

                if (!HitPlayer)
                {
                    if (e.Body.CollidedX || e.Body.CollidedY)
                    {
                        // On a blocked move, diagonal facings reverse, while straight facings turn
                        // a quarter to a side chosen from the body's position.
                        switch (e.IsoObject.Facing)
                        {
                            case EntityDirection.SouthEast:
                            case EntityDirection.SouthWest:
                            case EntityDirection.NorthWest:
                            case EntityDirection.NorthEast:
                                _angle += (float)Math.PI;
                                break;

                            case EntityDirection.North:
                                if (e.Body.X > e.Body.Y)
                                    _angle -= (float)(Math.PI / 2);
                                else
                                    _angle += (float)(Math.PI / 2);
                                break;

                            case EntityDirection.South:
                                if (e.Body.X > e.Body.Y)
                                    _angle += (float)(Math.PI / 2);
                                else
                                    _angle -= (float)(Math.PI / 2);
                                break;

                            case EntityDirection.East:
                                if (e.Body.X < 1)
                                    _angle += (float)(Math.PI / 2);
                                else
                                    _angle -= (float)(Math.PI / 2);
                                break;

                            case EntityDirection.West:
                                if (e.Body.Y < 1)
                                    _angle -= (float)(Math.PI / 2);
                                else
                                    _angle += (float)(Math.PI / 2);
                                break;
                        }
                    }

                    // A small random chance of a 45 degree turn on any moving update.
                    if (_pauseCounter == -1 && GameHelper.GetRandomInt(0, 80) == 0)
                    {
                        if (GameHelper.GetRandomBool())
                            _angle -= (float)(Math.PI / 4);
                        else
                            _angle += (float)(Math.PI / 4);
                    }

                    // Zero means no delay is running, so a fresh 100 to 150 is drawn and counting
                    // starts on the next update.
                    if (_pauseDelay == 0)
                    {
                        _pauseDelay = GameHelper.GetRandomInt(100, 150);
                    }
                    else
                    {
                        _pauseDelay--;

                        // With a delay of 120, the limit drops to 0.3 after 108 more updates and
                        // to 0.2 after 6 more, and the pause begins 6 updates later; slowed slugs
                        // skip these drops.
                        if (!movementSlowed)
                        {
                            if (_pauseDelay == 12)
                            {
                                e.Body.MaxSpeedX = 0.3f;
                                e.Body.MaxSpeedY = 0.3f;
                            }
                            if (_pauseDelay == 6)
                            {
                                e.Body.MaxSpeedX = 0.2f;
                                e.Body.MaxSpeedY = 0.2f;
                            }
                        }

                        // When the delay runs out, a 30 to 60 update pause begins and the limit is
                        // restored for the next leg; the speed below is still written with that
                        // restored limit in this same update.
                        if (_pauseDelay == 0)
                        {
                            _pauseCounter = GameHelper.GetRandomInt(30, 60);
                            e.IsoObject.SetAnimation("PAUSED");

                            if (movementSlowed)
                            {
                                e.Body.MaxSpeedX = 0.001f;
                                e.Body.MaxSpeedY = 0.001f;
                            }
                            else
                            {
                                e.Body.MaxSpeedX = 0.4f;
                                e.Body.MaxSpeedY = 0.4f;
                            }
                        }
                    }

                    // Speed is rebuilt each moving update from the heading and the current limit,
                    // so any turn or limit change above takes effect at once.
                    e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
                    e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

                    e.Body.AcceleratingX = true;
                    e.Body.AcceleratingY = true;

                    e.IsoObject.Facing = IsoEngine.GetFacing(e.Body.SpeedX, e.Body.SpeedY, e.IsoObject.Facing, 8);
                }
            }
        }
        #endregion
        #region Crabber
        void InitialiseMovement_Crabber(GameObject e, bool movementSlowed)
        {
            // Same start as Standard, including the slowed target range.
            _angle = GameHelper.GetRandomFloat(0, (float)(Math.PI * 2));
            _angleChangeRate = GameHelper.GetRandomFloat(0.01f, 0.05f);
            if (GameHelper.GetRandomBool())
                _angleChangeRate = -_angleChangeRate;

            if (movementSlowed)
                _targetSpeed = GameHelper.GetRandomFloat(0.05f, 0.1f);
            else
                _targetSpeed = GameHelper.GetRandomFloat(0.2f, 0.4f);

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.5f;
            e.Body.DecellerationRate = 0;
        }

        /// <summary>
        /// The wandering part matches Standard, with a pause cycle like Slug's added.
        /// </summary>
        void UpdateMovement_Crabber(GameObject e, bool movementSlowed)
        {
            // While paused the Crabber does not turn at the end; instead, each time the counter
            // lands on a multiple of 5, including 0, it takes a random colour from _enemyColours
            // and applies it.
            if (_pauseCounter > -1)
            {
                _pauseCounter--;
                // At -1 the C# remainder is -1, so the last pause update changes nothing, and the
                // last colour picked stays after the pause because nothing here resets it.
                if (_pauseCounter % 5 == 0)
                {
                    e.Colour = _enemyColours[GameHelper.GetRandomInt(0, _enemyColours.Length - 1)];
                    GraphicsManager.SetColourSwap(e.IsoObject, e.Colour);
                }
            }
            else
            {
                e.IsoObject.SetAnimation("DEFAULT");

                if (!HitPlayer)
                {
                    if (e.Body.CollidedX || e.Body.CollidedY)
                    {
                        if (GameHelper.GetRandomBool())
                            _angle += (float)Math.PI;
                        else
                            _angle -= (float)Math.PI;
                    }

                    if (e.IsoObject.Anim.CurrentFrame == 0 && GameHelper.GetRandomInt(0, 100) == 0)
                    {
                        _angleChangeRate = GameHelper.GetRandomFloat(0.01f, 0.03f);
                        if (GameHelper.GetRandomBool())
                            _angleChangeRate = -_angleChangeRate;
                    }

                    if (e.Body.MaxSpeedX == _targetSpeed && GameHelper.GetRandomInt(0, 100) == 0)
                    {
                        if (movementSlowed)
                            _targetSpeed = GameHelper.GetRandomFloat(0.05f, 0.1f);
                        else
                            _targetSpeed = GameHelper.GetRandomFloat(0.1f, 0.5f);
                    }

                    if (e.Body.MaxSpeedX < _targetSpeed)
                    {
                        e.Body.MaxSpeedX += 0.005f;
                        e.Body.MaxSpeedY = e.Body.MaxSpeedX;
                    }
                    if (e.Body.MaxSpeedX > _targetSpeed)
                    {
                        e.Body.MaxSpeedX -= 0.005f;
                        e.Body.MaxSpeedY = e.Body.MaxSpeedX;
                    }
                    if (Math.Abs(_targetSpeed - e.Body.MaxSpeedX) < 0.02)
                    {
                        e.Body.MaxSpeedX = _targetSpeed;
                        e.Body.MaxSpeedY = _targetSpeed;
                    }

                    _angle += _angleChangeRate;

                    // Same pause cycle as Slug but with a 150 to 250 delay and a 60 to 100 pause;
                    // after a pause the limit starts from 0.4 (or 0.001) and eases back toward the
                    // target.
                    if (_pauseDelay == 0)
                    {
                        _pauseDelay = GameHelper.GetRandomInt(150, 250);
                    }
                    else
                    {
                        _pauseDelay--;

                        if (!movementSlowed)
                        {
                            if (_pauseDelay == 12)
                            {
                                e.Body.MaxSpeedX = 0.3f;
                                e.Body.MaxSpeedY = 0.3f;
                            }
                            if (_pauseDelay == 6)
                            {
                                e.Body.MaxSpeedX = 0.2f;
                                e.Body.MaxSpeedY = 0.2f;
                            }
                        }

                        if (_pauseDelay == 0)
                        {
                            _pauseCounter = GameHelper.GetRandomInt(60, 100);
                            e.IsoObject.SetAnimation("PAUSED");

                            if (movementSlowed)
                            {
                                e.Body.MaxSpeedX = 0.001f;
                                e.Body.MaxSpeedY = 0.001f;
                            }
                            else
                            {
                                e.Body.MaxSpeedX = 0.4f;
                                e.Body.MaxSpeedY = 0.4f;
                            }
                        }
                    }

                    e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
                    e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

                    e.Body.AcceleratingX = true;
                    e.Body.AcceleratingY = true;

                    e.IsoObject.Facing = IsoEngine.GetFacing(e.Body.SpeedX, e.Body.SpeedY, e.IsoObject.Facing, 8);
                }
            }
        }
        #endregion
        #region Cherub
        void InitialiseMovement_Cherub(GameObject e, bool movementSlowed)
        {
            // Starts exactly like Slug: one of eight headings, and 0.4 or 0.001 when slowed.
            _angle = (float)(Math.PI / 4 * GameHelper.GetRandomInt(0, 7));

            if (movementSlowed)
                _targetSpeed = 0.001f;
            else
                _targetSpeed = 0.4f;

            e.Body.MaxSpeedX = _targetSpeed;
            e.Body.MaxSpeedY = _targetSpeed;
            e.Body.AccelerationRate = 0.5f;
            e.Body.DecellerationRate = 0;
        }

        /// <summary>
        /// Same as the Slug update, including the 45 degree turn at the end of each 30 to 60 update
        /// pause.
        /// </summary>
        void UpdateMovement_Cherub(GameObject e, bool movementSlowed)
        {
            if (_pauseCounter > -1)
            {
                _pauseCounter--;
                if (_pauseCounter == 0)
                {
                    if (GameHelper.GetRandomBool())
                        _angle -= (float)(Math.PI / 4);
                    else
                        _angle += (float)(Math.PI / 4);
                }
            }
            else
            {
                e.IsoObject.SetAnimation("DEFAULT");

                if (!HitPlayer)
                {
                    if (e.Body.CollidedX || e.Body.CollidedY)
                    {
                        switch (e.IsoObject.Facing)
                        {
                            case EntityDirection.SouthEast:
                            case EntityDirection.SouthWest:
                            case EntityDirection.NorthWest:
                            case EntityDirection.NorthEast:
                                _angle += (float)Math.PI;
                                break;

                            case EntityDirection.North:
                                if (e.Body.X > e.Body.Y)
                                    _angle -= (float)(Math.PI / 2);
                                else
                                    _angle += (float)(Math.PI / 2);
                                break;

                            case EntityDirection.South:
                                if (e.Body.X > e.Body.Y)
                                    _angle += (float)(Math.PI / 2);
                                else
                                    _angle -= (float)(Math.PI / 2);
                                break;

                            case EntityDirection.East:
                                if (e.Body.X < 1)
                                    _angle += (float)(Math.PI / 2);
                                else
                                    _angle -= (float)(Math.PI / 2);
                                break;

                            case EntityDirection.West:
                                if (e.Body.Y < 1)
                                    _angle -= (float)(Math.PI / 2);
                                else
                                    _angle += (float)(Math.PI / 2);
                                break;
                        }
                    }

                    if (_pauseCounter == -1 && GameHelper.GetRandomInt(0, 80) == 0)
                    {
                        if (GameHelper.GetRandomBool())
                            _angle -= (float)(Math.PI / 4);
                        else
                            _angle += (float)(Math.PI / 4);
                    }

                    // The only difference from Slug: the delay between pauses is 200 to 250
                    // updates.
                    if (_pauseDelay == 0)
                    {
                        _pauseDelay = GameHelper.GetRandomInt(200, 250);
                    }
                    else
                    {
                        _pauseDelay--;

                        if (!movementSlowed)
                        {
                            if (_pauseDelay == 12)
                            {
                                e.Body.MaxSpeedX = 0.3f;
                                e.Body.MaxSpeedY = 0.3f;
                            }
                            if (_pauseDelay == 6)
                            {
                                e.Body.MaxSpeedX = 0.2f;
                                e.Body.MaxSpeedY = 0.2f;
                            }
                        }

                        if (_pauseDelay == 0)
                        {
                            _pauseCounter = GameHelper.GetRandomInt(30, 60);
                            e.IsoObject.SetAnimation("PAUSED");

                            if (movementSlowed)
                            {
                                e.Body.MaxSpeedX = 0.001f;
                                e.Body.MaxSpeedY = 0.001f;
                            }
                            else
                            {
                                e.Body.MaxSpeedX = 0.4f;
                                e.Body.MaxSpeedY = 0.4f;
                            }
                        }
                    }

                    e.Body.SpeedX = (float)(Math.Sin(_angle) * e.Body.MaxSpeedX);
                    e.Body.SpeedY = (float)(Math.Cos(_angle) * e.Body.MaxSpeedY);

                    e.Body.AcceleratingX = true;
                    e.Body.AcceleratingY = true;

                    e.IsoObject.Facing = IsoEngine.GetFacing(e.Body.SpeedX, e.Body.SpeedY, e.IsoObject.Facing, 8);
                }
            }
        }
        #endregion
    }
}
