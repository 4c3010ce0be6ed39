/*
 * Spawns and animates short-lived effects in the isometric scene. Each Particle adds its own
 * entity to IsoEngine.Scene under a unique ID. SetupParticle then chooses that entity's animation,
 * a lifetime in updates, its starting speeds and one of five movement modes, all from the particle
 * type. Update is called once per tick: it counts Life down and, while Life stays above zero,
 * moves the entity in one of three ways: by its speeds, by damped speeds with a floor bounce, or
 * around a centre fixed at creation. Update stops moving the entity when Life runs out but does
 * not remove it.
 */
using System;
using Melrivik.Iso;
using Melrivik.Helper;

namespace Melrivik.Objects
{
    public class Particle
    {
        /// <summary>
        /// Each value has its own case in SetupParticle; a type added here without one would get no
        /// animation, a Life of 0 and no motion.
        /// </summary>
        public enum ParticleType
        {
            BlueSpark = 1,
            RedSpark = 2,
            MagentaSpark = 3,
            GreenSpark = 4,
            CyanSpark = 5,
            YellowSpark = 6,
            BulletRicochetX = 7,
            BulletRicochetY = 8,
            EnemyAppear = 9,
            EnemyDie = 10,
            FloorBlack = 12,
            BarrelOpenLeft = 14,
            BarrelOpenRight = 15,
            Health = 16,
            GlassBreakNW = 17,
            GlassBreakNE = 18,
            GlassBreakSW = 19,
            GlassBreakSE = 20
        }

        /// <summary>
        /// Chosen in SetupParticle and read by Update; Linear stays in force for every type that
        /// does not set another mode.
        /// </summary>
        public enum ParticleMovement
        {
            Linear = 1,
            LinearSlowDown = 2,
            CircularHorizontal = 3,
            CircularVerticalLeft = 4,
            CircularVerticalRight = 5
        }
        
        /// <summary>
        /// Shared by every Particle so each scene entity gets a distinct ID; it only ever
        /// increases.
        /// </summary>
        private static int _particleID = 0;
        private ParticleMovement _movement = ParticleMovement.Linear;
        /// <summary>
        /// _radius, _radiusLimit, _radialOffset (an angle in radians) and _radialSpeed (radians per
        /// update) drive the circular modes around the stored centre.
        /// </summary>
        private float _radius = 0f;
        private float _radiusLimit = 0f;
        private float _radialOffset = 0f;
        private float _radialSpeed = 0f;
        /// <summary>
        /// The centre is captured from the entity's position during setup. Circular positions are
        /// computed from it on every update rather than accumulated, so the orbit does not drift.
        /// </summary>
        private float _centrePosX = 0f;
        private float _centrePosY = 0f;
        private float _centrePosZ = 0f;

        public ParticleType Type { get; set; }
        public Entity IsoObject { get; set; }
        /// <summary>
        /// Remaining updates. Update decrements it before moving, so a particle starting at 15
        /// moves on only 14 calls.
        /// </summary>
        public int Life { get; set; }
        /// <summary>
        /// Per-update deltas for the linear modes; any axis a type does not set stays at 0.
        /// </summary>
        public float SpeedX { get; set; }
        public float SpeedY { get; set; }
        public float SpeedZ { get; set; }

        /// <summary>
        /// Passes spark colour 0, which only matters to EnemyAppear, where it selects REDSPARK.
        /// </summary>
        public Particle(ParticleType type, int posX, int posY, int posZ)
        {
            Initialise(type, posX, posY, posZ, 0);
        }

        public Particle(ParticleType type, int posX, int posY, int posZ, int sparkColour)
        {
            Initialise(type, posX, posY, posZ, sparkColour);
        }

        /// <summary>
        /// The ID takes the current counter value before the counter advances. The entity must
        /// exist before SetupParticle runs, because that method reads the entity's position and
        /// sets its animation.
        /// </summary>
        public void Initialise(ParticleType type, int posX, int posY, int posZ, int sparkColour)
        {
            string isoObjectID = "PARTICLE" + Particle._particleID.ToString();
            Particle._particleID++;

            Type = type;
            IsoObject = IsoEngine.Scene.AddEntity(isoObjectID, "Particle", posX, posY, posZ);
            IsoObject.IsMaskable = false;
            SetupParticle(sparkColour);
        }

        public void Update()
        {
            // Once Life reaches 0 or below, the particle no longer moves, and Life keeps falling
            // on any further calls.
            Life--;

            if (Life > 0)
            {
                switch (_movement)
                {
                    case ParticleMovement.Linear:
                        IsoObject.Position.X += SpeedX;
                        IsoObject.Position.Y += SpeedY;
                        IsoObject.Position.Z += SpeedZ;
                        break;
                    case ParticleMovement.LinearSlowDown:
                        // Each update, X and Y lose 12% of their speed and Z loses 10%. There is
                        // no gravity term, so only a particle already moving down (negative
                        // SpeedZ) ever reaches the floor check below.
                        this.SpeedX *= 0.88f;
                        this.SpeedY *= 0.88f;
                        this.SpeedZ *= 0.9f;

                        IsoObject.Position.X += SpeedX;
                        IsoObject.Position.Y += SpeedY;
                        IsoObject.Position.Z += SpeedZ;

                        // Floor bounce: the particle is put back at Z = 0 and sent up at a quarter
                        // of its downward speed. Falling at -2, it rebounds at 0.5. Falling at
                        // -0.8, the rebound of 0.2 is under 0.25, so vertical motion stops and the
                        // X and Y speeds are halved.
                        if (this.IsoObject.Position.Z < 0)
                        {
                            this.IsoObject.Position.Z = 0;
                            SpeedZ = -(this.SpeedZ * 0.25f);

                            if (this.SpeedZ < 0.25f)
                            {
                                this.SpeedZ = 0;
                                SpeedX *= 0.5f;
                                SpeedY *= 0.5f;
                            }
                        }
                        break;
                    case ParticleMovement.CircularHorizontal:
                        // Orbits in the X-Y plane at a fixed radius and leaves Z alone.
                        // EnemyAppear's step of PI/10 gives a full turn every 20 updates, about 20
                        // turns over its Life of 400.
                        _radialOffset += _radialSpeed;

                        float x = (float)(Math.Sin(_radialOffset) * _radius);
                        float y = (float)(Math.Cos(_radialOffset) * _radius);

                        IsoObject.Position.X = _centrePosX + x;
                        IsoObject.Position.Y = _centrePosY + y;
                        break;
                    case ParticleMovement.CircularVerticalLeft:
                        // Radius grows 0.4 per update up to _radiusLimit; going from 0 to 8.8
                        // takes 22 updates. The path lies in the Y-Z plane with twice the reach on
                        // Z, so the particle traces a tall ellipse.
                        _radius += 0.4f;
                        if (_radius > _radiusLimit) _radius = _radiusLimit;

                        _radialOffset += _radialSpeed;

                        float leftY = (float)(Math.Sin(_radialOffset) * _radius);
                        float leftZ = (float)(Math.Cos(_radialOffset) * (_radius * 2));

                        IsoObject.Position.Y = _centrePosY + leftY;
                        IsoObject.Position.Z = _centrePosZ + leftZ;
                        break;
                    case ParticleMovement.CircularVerticalRight:
                        // Same as the left variant but in the X-Z plane, so X moves instead of Y.
                        _radius += 0.4f;
                        if (_radius > _radiusLimit) _radius = _radiusLimit;

                        _radialOffset += _radialSpeed;

                        float rightX = (float)(Math.Sin(_radialOffset) * _radius);
                        float rightZ = (float)(Math.Cos(_radialOffset) * (_radius * 2));

                        IsoObject.Position.X = _centrePosX + rightX;
                        IsoObject.Position.Z = _centrePosZ + rightZ;
                        break;
                }
            }
        }

        /// <summary>
        /// Only EnemyAppear reads sparkColour. Speeds not assigned in a case stay 0, so most sparks
        /// just rise straight up at their SpeedZ.
        /// </summary>
        private void SetupParticle(int sparkColour)
        {
            switch(Type)
            {
                case ParticleType.BlueSpark:
                    IsoObject.SetAnimation("BLUESPARK");
                    Life = GameHelper.GetRandomInt(20, 30);
                    SpeedZ = GameHelper.GetRandomFloat(0.5f, 0.75f);
                    break;
                case ParticleType.RedSpark:
                    IsoObject.SetAnimation("REDSPARK");
                    Life = GameHelper.GetRandomInt(20, 30);
                    SpeedZ = GameHelper.GetRandomFloat(0.5f, 0.75f);
                    break;
                case ParticleType.MagentaSpark:
                    IsoObject.SetAnimation("MAGENTASPARK");
                    Life = GameHelper.GetRandomInt(20, 30);
                    SpeedZ = GameHelper.GetRandomFloat(0.5f, 0.75f);
                    break;
                case ParticleType.GreenSpark:
                    IsoObject.SetAnimation("GREENSPARK");
                    // Among the sparks, only green uses LinearSlowDown, so it slows towards a halt
                    // instead of climbing steadily; it also gets a random Anim.Speed of its own.
                    IsoObject.Anim.Speed = GameHelper.GetRandomInt(2, 4);
                    Life = GameHelper.GetRandomInt(15, 25);
                    SpeedZ = GameHelper.GetRandomFloat(0.5f, 0.75f);
                    _movement = ParticleMovement.LinearSlowDown;
                    break;
                case ParticleType.CyanSpark:
                    IsoObject.SetAnimation("CYANSPARK");
                    Life = GameHelper.GetRandomInt(20, 30);
                    SpeedZ = GameHelper.GetRandomFloat(0.25f, 0.5f);
                    break;
                case ParticleType.YellowSpark:
                    IsoObject.SetAnimation("YELLOWSPARK");
                    Life = GameHelper.GetRandomInt(20, 30);
                    SpeedZ = GameHelper.GetRandomFloat(0.5f, 0.75f);
                    break;
                // The X ricochet gets a small random Y drift as it rises; the Y ricochet below
                // only rises, and lasts one update longer.
                case ParticleType.BulletRicochetX:
                    IsoObject.SetAnimation("GREENRICOCHET");
                    Life = 15;

                    SpeedY = GameHelper.GetRandomFloat(-0.25f, 0.25f);
                    SpeedZ = GameHelper.GetRandomFloat(0f, 0.5f);
                    break;
                case ParticleType.BulletRicochetY:
                    IsoObject.SetAnimation("GREENRICOCHET");
                    Life = 16;
                    SpeedZ = GameHelper.GetRandomFloat(0f, 0.5f);
                    break;
                case ParticleType.EnemyAppear:
                    // Circling spark that starts at a random angle, so several spawned together
                    // spread around the ring.
                    _movement = ParticleMovement.CircularHorizontal;

                    _radius = 4;
                    _radialOffset = GameHelper.GetRandomFloat(0f, (float)Math.PI * 2);
                    _radialSpeed = (float)Math.PI / 10f;

                    _centrePosX = IsoObject.Position.X;
                    _centrePosY = IsoObject.Position.Y;
                    _centrePosZ = IsoObject.Position.Z;

                    // Values 0 to 7 each pick one of eight animations; any other value sets no
                    // animation here.
                    switch(sparkColour)
                    {
                        case 0:
                            IsoObject.SetAnimation("REDSPARK");
                            break;
                        case 1:
                            IsoObject.SetAnimation("GREENSPARK");
                            break;
                        case 2:
                            IsoObject.SetAnimation("CYANSPARK");
                            break;
                        case 3:
                            IsoObject.SetAnimation("YELLOWSPARK");
                            break;
                        case 4:
                            IsoObject.SetAnimation("REDSPARK2");
                            break;
                        case 5:
                            IsoObject.SetAnimation("GREENSPARK2");
                            break;
                        case 6:
                            IsoObject.SetAnimation("CYANSPARK2");
                            break;
                        case 7:
                            IsoObject.SetAnimation("YELLOWSPARK2");
                            break;
                    }

                    Life = 400;
                    break;
                case ParticleType.EnemyDie:
                    IsoObject.SetAnimation("BUBBLES");
                    IsoObject.Anim.Speed = GameHelper.GetRandomInt(5, 8);
                    Life = GameHelper.GetRandomInt(25, 35);

                    // Adds a slight random drift in X and Y while rising.
                    SpeedX = GameHelper.GetRandomFloat(-0.05f, 0.05f);
                    SpeedY = GameHelper.GetRandomFloat(-0.05f, 0.05f);
                    SpeedZ = GameHelper.GetRandomFloat(0.25f, 1f);
                    break;
                // This type has no SpeedZ, so it only drifts across the floor plane.
                case ParticleType.FloorBlack:
                    IsoObject.SetAnimation("BLACK");
                    Life = GameHelper.GetRandomInt(40, 50);

                    SpeedX = GameHelper.GetRandomFloat(-0.05f, 0.05f);
                    SpeedY = GameHelper.GetRandomFloat(-0.05f, 0.05f);
                    break;
                case ParticleType.BarrelOpenLeft:
                    // Both barrel cases start from radius 0 and open out to 8.8. At 0.05 radians
                    // per update, a full turn would take about 126 updates, more than the 80 to
                    // 120 Life, so each particle covers less than one turn.
                    _movement = ParticleMovement.CircularVerticalLeft;

                    _radius = 0;
                    _radiusLimit = 8.8f;
                    _radialOffset = GameHelper.GetRandomFloat(0f, (float)Math.PI * 2);

                    _centrePosX = IsoObject.Position.X;
                    _centrePosY = IsoObject.Position.Y;
                    _centrePosZ = IsoObject.Position.Z;
                    
                    _radialSpeed = 0.05f;
                    IsoObject.SetAnimation("BARRELOPEN");

                    Life = GameHelper.GetRandomInt(80, 120);
                    break;
                case ParticleType.BarrelOpenRight:
                    _movement = ParticleMovement.CircularVerticalRight;

                    _radius = 0;
                    _radiusLimit = 8.8f;
                    _radialOffset = GameHelper.GetRandomFloat(0f, (float)Math.PI * 2);

                    _centrePosX = IsoObject.Position.X;
                    _centrePosY = IsoObject.Position.Y;
                    _centrePosZ = IsoObject.Position.Z;
                    
                    _radialSpeed = 0.05f;
                    IsoObject.SetAnimation("BARRELOPEN");

                    Life = GameHelper.GetRandomInt(80, 120);
                    break;
                case ParticleType.Health:
                    IsoObject.SetAnimation("GREENSPARK");
                    Life = GameHelper.GetRandomInt(20, 30);
                    // Looks like a green spark but rises faster and keeps linear movement, so it
                    // does not slow down.
                    SpeedZ = GameHelper.GetRandomFloat(1f, 1.25f);
                    break;
                case ParticleType.GlassBreakNW:
                    // Glass shards use LinearSlowDown, and SpeedZ may start negative, which lets
                    // them hit the floor and bounce. NW and NE push X or Y outwards with bounds
                    // 0.35 to 0.75 and a spread of -0.5 to 0.5 on the other axis.
                    _movement = ParticleMovement.LinearSlowDown;

                    IsoObject.SetAnimation("GLASS");

                    Life = GameHelper.GetRandomInt(40, 60);
                    SpeedZ = GameHelper.GetRandomFloat(-0.25f, 0.25f);
                    SpeedX = GameHelper.GetRandomFloat(0.35f, 0.75f);
                    SpeedY = GameHelper.GetRandomFloat(-0.5f, 0.5f);
                    break;
                case ParticleType.GlassBreakNE:
                    _movement = ParticleMovement.LinearSlowDown;

                    IsoObject.SetAnimation("GLASS");

                    Life = GameHelper.GetRandomInt(40, 60);
                    SpeedZ = GameHelper.GetRandomFloat(-0.25f, 0.25f);
                    SpeedX = GameHelper.GetRandomFloat(-0.5f, 0.5f);
                    SpeedY = GameHelper.GetRandomFloat(0.35f, 0.75f);
                    break;
                case ParticleType.GlassBreakSE:
                    _movement = ParticleMovement.LinearSlowDown;

                    IsoObject.SetAnimation("GLASS");

                    Life = GameHelper.GetRandomInt(40, 60);
                    SpeedZ = GameHelper.GetRandomFloat(-0.25f, 0.25f);
                    // SE and SW pass two negative bounds for X or Y respectively, mirroring NW and
                    // NE.
                    SpeedX = GameHelper.GetRandomFloat(-0.35f, -0.75f);
                    SpeedY = GameHelper.GetRandomFloat(-0.5f, 0.5f);
                    break;
                case ParticleType.GlassBreakSW:
                    _movement = ParticleMovement.LinearSlowDown;

                    IsoObject.SetAnimation("GLASS");

                    Life = GameHelper.GetRandomInt(40, 60);
                    SpeedZ = GameHelper.GetRandomFloat(-0.25f, 0.25f);
                    SpeedX = GameHelper.GetRandomFloat(-0.5f, 0.5f);
                    SpeedY = GameHelper.GetRandomFloat(-0.35f, -0.75f);
                    break;
            }
        }
    }
}
