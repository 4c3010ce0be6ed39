using System;
using System.Text;
using System.Collections.Generic;

namespace Melrivik.Physics2D
{
    /// <summary>
    /// Class defining an entity in the physics engine
    /// </summary>
    public class P2DEntity
    {
        // Unique ID of the entity
        public string ID { get; set; }

        // None solid entities are ignored for collisions
        public bool Solid { get; set; }

        // Will the entity be affected by gravity if gravity is set in the engine
        public bool GravityAware { get; set; }

        // Can entity be collided with someone moving?
        public bool CanBeCollidedWith { get; set; } = true;

        // Current location of entity
        public float X { get; set; }
        public float Y { get; set; }

        // Current size of the entity
        public int SizeX { get; set; }
        /// <summary>
        /// The collision box runs from X,Y to X+SizeX, Y+SizeY, with the far edges outside.
        /// </summary>
        public int SizeY { get; set; }
 
        // Current speed of the entity
        public float SpeedX { get; set; }
        public float SpeedY { get; set; }

        // The steps created to reach a target speed so we can retry a path of axis overshoot
        public float StepMoveX { get; set; }
        public float StepMoveY { get; set; }
        public int StepCount { get; set; }

        // Maximum speed of entity
        public float MaxSpeedX { get; set; }
        public float MaxSpeedY { get; set; }

        // True if entity cannot change direction on a specific axis
        // This is reset each update so an external force is required on each update
        public bool SuppressMoveX { get; set; }
        public bool SuppressMoveY { get; set; }

        public bool OnOtherEntity { get; set; }

        // Fraction of entity's current speed it may move in an axis when causing deceleration each update
        public float DecellerationRate { get; set; }

        // Speed threshold under which entity stops moving when decelerating naturally
        public float StopThreshold { get; set; }

        // Fraction of max speed to reach when accelerating
        public float AccelerationRate { get; set; }

        // True if currently accelerating on an axis
        public bool AcceleratingX { get; set; }
        public bool AcceleratingY { get; set; }

        // True if acceleration is retained between updates.
        // If false then acceleration is reset and must be applied each update
        // NOTE: Warning much smoother without it for controls but for an AI style application you might want to retain it
        public bool AccelerationPersistent { get; set; }

        // Produce debug information if true
        // NOTE: debug! Doesn't do anything right now
        public bool Debug { get; set; }

        // See if we intersect with another entity
        public List<string> IntersectList { get; set; }

        // True if entity can slide off of another object
        public bool CanSlideAround { get; set; }

        // User attached data
        public Dictionary<string, string> UserData { get; set; }

        // True if collided on this axis
        public bool CollidedX { get; set; }
        public bool CollidedY { get; set; }

        // Used to carry out exclusion checks if categories assigned
        public string CollisionCategory { get; set; }

        // The force of this entity being at rest or colliding with a moving entity
        // 0 = no movement, 10 = max movement
        public int Force { get; set; }

        // Set to number of ticks, to override acceleration after another objects pushes it 
        // NOTE: Counts down by one on each tick
        public int Pushed { get; set; }

        // Sets a pause between retains until an object regains control after being pushed
        public int PushPause { get; set; }

        // Generic string you can attach to an entity for whatever purpose you want
        public string Tag { get; set; }

        /// <summary>
        /// Default constructor for an entity
        /// </summary>
        public P2DEntity()
        {
            // Gives an empty ID. AddEntity rejects duplicate IDs, so a second entity left like
            // this cannot be added.
            Initialise("", 0, 0, 0, 0);
        }

        /// <summary>
        /// Constructor for an entity
        /// </summary>
        /// <param name="id">Unique id for entity</param>
        /// <param name="x">Start X location of entity</param>
        /// <param name="y">Start Y location of entity</param>
        /// <param name="width">Size of X box for collision</param>
        /// <param name="height">Size of Y box for collision</param>
        public P2DEntity(string id, float x, float y, int width, int height)
        {
            Initialise(id, x, y, width, height);
        }

        /// <summary>
        /// Initialises an entity
        /// </summary>
        /// <param name="id">Unique id for entity</param>
        /// <param name="x">Start X location of entity</param>
        /// <param name="y">Start Y location of entity</param>
        /// <param name="sizeX">Size of X box for collision</param>
        /// <param name="sizeY">Size of Y box for collision</param>
        public void Initialise(string id, float x, float y, int sizeX, int sizeY)
        {
            ID = id;
            Solid = true;
            GravityAware = true;
            X = x;
            Y = y;
            SizeX = sizeX;
            SizeY = sizeY;
            SpeedX = 0;
            SpeedY = 0;
            // With both max speeds at 0, CanMove is false, so the entity is static until one is
            // set.
            MaxSpeedX = 0;
            MaxSpeedY = 0;
            OnOtherEntity = false;
            StepMoveX = 0;
            StepMoveY = 0;
            SuppressMoveX = false;
            SuppressMoveY = false;
            StepCount = 0;
            // A rate of 0 stops the entity in a single update whenever it is not accelerating.
            DecellerationRate = 0.0f;
            StopThreshold = 1.0f;
            Debug = false;
            AccelerationRate = 1f;
            AcceleratingX = false;
            AcceleratingY = false;
            AccelerationPersistent = false;
            IntersectList = new List<string>();
            CanSlideAround = true;
            UserData = new Dictionary<string, string>();
            CollidedX = false;
            CollidedY = false;
            CollisionCategory = string.Empty;
            Force = 0;
            Pushed = 0;
            PushPause = 0;
        }

        /// <summary>
        /// Produces a string describing debug info on an entity
        /// </summary>
        /// <returns>Debug string for entity</returns>
        public override string ToString()
        {
            StringBuilder debug = new StringBuilder();
            debug.AppendLine(string.Format("Position: {0}, {1}", X, Y));
            debug.AppendLine(string.Format("Speed: {0}, {1}", SpeedX, SpeedY));
            debug.AppendLine(string.Format("On entity: {0}", OnOtherEntity.ToString()));
            debug.AppendLine(string.Format("Steps: {0}", StepCount.ToString()));
            debug.AppendLine(string.Format("Step moves: {0}, {1}, {2}", StepCount.ToString(), StepMoveX.ToString(), StepMoveY.ToString()));
            debug.AppendLine(string.Format("AcceleratingX: {0}", AcceleratingX.ToString()));
            string intersectList = "";
            foreach (var i in IntersectList)
            {
                intersectList = intersectList + i + ", ";
            }
            if (intersectList.Length > 0)
            {
                // Drops the trailing ", " after the last ID.
                intersectList = intersectList.Substring(0, intersectList.Length - 2);
            }
            debug.AppendLine(string.Format("Interesect: {0}", intersectList));
            return debug.ToString();
        }

        /// <summary>
        /// Accelerate entity on an axis if allowed
        /// </summary>
        /// <param name="increaseX">Amount of X to increase by, this will be the same as a setting speed in zero time</param>
        /// <param name="increaseY">Amount of Y to increase by, this will be the same as a setting speed in zero time</param>
        public void Accelerate(float increaseX, float increaseY)
        {
            // Increasing the speed or X?
            if (increaseX != 0f)
            {
                // A suppressed axis swallows one call: the flag is cleared and no speed is added,
                // so the following call works.
                if (SuppressMoveX)
                {
                    SuppressMoveX = false;
                    AcceleratingX = false;
                }
                else
                {
                    // Accelerate towards target speed to avoid a wall
                    SpeedX += increaseX;
                    AcceleratingX = true;
                    // Ensure we do not exceed limit
                    if (SpeedX > MaxSpeedX)
                    {
                        // Clamps to MaxSpeedX; for example, max 3 with speed 2.5 plus 1 gives 3. A
                        // MaxSpeedX of 0 forces the speed back to 0.
                        SpeedX = MaxSpeedX;
                    }
                    // Provide negative speeds too
                    if (SpeedX < -MaxSpeedX)
                    {
                        SpeedX = -MaxSpeedX;
                    }
                }
            }
            else
            {
                // A zero request clears acceleration, so the next Update decelerates this axis.
                AcceleratingX = false;
            }

            // Increasing the speed or Y?
            if (increaseY != 0f)
            {
                if (SuppressMoveY)
                {
                    SuppressMoveY = false;
                    AcceleratingY = false;
                }
                else
                {
                    // Accelerate towards target speed to avoid a wall
                    SpeedY += increaseY;
                    AcceleratingY = true;
                    // Ensure we do not exceed limit
                    if (SpeedY > MaxSpeedY)
                    {
                        SpeedY = MaxSpeedY;
                    }
                    // Provide negative speeds too
                    if (SpeedY < -MaxSpeedY)
                    {
                        SpeedY = -MaxSpeedY;
                    }
                }
            }
            else
            {
                AcceleratingY = false;
            }
        }

        /// <summary>
        /// Applies gravity to the entity
        /// </summary>
        /// <param name="gravity">The amount of gravity</param>
        public void ApplyGravity(float gravity)
        {
            SpeedY += gravity;
            // Only downward speed is capped here; upward speed is left as it is.
            if (SpeedY > MaxSpeedY)
            {
                SpeedY = MaxSpeedY;
            }
        }

        /// <summary>
        /// Determines if an entity should be moving or not
        /// Method entity to base its choice on
        /// </summary>
        /// <returns>True if entity is allowed to move</returns>
        public bool CanMove()
        {
            // Static exactly when both max speeds are 0; static entities are skipped by the
            // movement pass.
            return (MaxSpeedX != 0 || MaxSpeedY != 0);
        }

        /// <summary>
        /// Appends a list of unique intersect ids to another list
        /// </summary>
        /// <param name="entityIDList">List to append intersect ids too not including duplicates</param>
        public void AppendIntersections(List<string> entityIDList)
        {
            foreach (var id in entityIDList)
            {
                // IDs already in the list are skipped.
                if (!IntersectList.Contains(id))
                {
                    IntersectList.Add(id);
                }
            }
        }
    }
}
