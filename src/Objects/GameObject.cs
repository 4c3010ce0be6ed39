/*
 * Couples a scene entity, added to IsoEngine.Scene at construction, with an optional P2DEntity
 * physics body. The constructor applies a colour swap and decides whether a body is needed. When
 * there is a body, its X and Y drive the scene position through RefreshIso. RefreshIso,
 * SetDirection and GetDirectionVector all read Body, so they need an object that was given
 * physics.
 */
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Physics2D;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class GameObject
    {
        #region Properties

        public string ID { get; set; }

        public Entity IsoObject { get; set; }
        public P2DEntity Body { get; set; }

        public bool Collectable { get; set; }

        public float AccelerateX { get; set; }
        public float AccelerateY { get; set; }

        public bool IsDead { get; set; }

        public Dictionary<string, string> UserData { get; set; }

        public int Life { get; set; }

        public string LinkedEntityID { get; set; }

        public Movement MovementHandler { get; set; }

        public int DefaultFrame { get; set; }

        public string Tag { get; set; }

        public int ShimmerTimer { get; set; }

        public float ShimmerSavedZ { get; set; }

        public int Colour { get; set; }

        #endregion Properties

        #region Constructors

        public GameObject(string id, string typeID, int posX, int posY, int posZ, MapEntityPhysics physics, bool collectable, string colour)
        {
            // Create a new Iso entity
            ID = id;
            // The scene entity exists as soon as this constructor runs.
            IsoObject = IsoEngine.Scene.AddEntity(id, typeID, posX, posY, posZ);

            // Initialise other properties
            IsDead = false;
            UserData = new Dictionary<string, string>();
            Life = -1;
            MovementHandler = null;

            // The dictionary indexer throws if the entity's type has no definition.
            DefaultFrame = IsoEngine.EntityManager.EntityDefinitionList[IsoObject.TypeID].DefaultFrame;
            Tag = string.Empty;
            ShimmerTimer = 0;
            ShimmerSavedZ = 0.0f;

            // Apply colour swapping?
            if (colour == "THEME")
            {
                // Use currernt theme
                GraphicsManager.SetColourSwap(this, (int)MapManager.CurrentRoom.Theme);
            }
            else if (colour == "THEMEB")
            {
                // Use currernt theme - Variation B
                GraphicsManager.SetColourSwap(this, (int)MapManager.CurrentRoom.Theme + 8);
            }
            else if (colour == "THEMERB")
            {
                // Randomly choose between the theme or it's Theme B
                GraphicsManager.SetColourSwap(this, (int)MapManager.CurrentRoom.Theme + (GameHelper.GetRandomInt(0, 1) * 8));
            }
            else
            {
                // Explicit colour
                if (colour != string.Empty)
                {
                    // Numeric text is used as the swap index directly, and int.Parse throws on any
                    // other text. THEME uses the room theme number. THEMEB adds 8, so theme 3
                    // gives 11. THEMERB picks one of the two using GetRandomInt(0, 1) times 8.
                    GraphicsManager.SetColourSwap(this, int.Parse(colour));
                }
            }

            // Add a corresponding physics object if needed
            var actualPhysics = false;

            // Default gives a body only to entities whose RenderType is Object. Any value outside
            // the three cases leaves no body.
            switch (physics)
            {
                case MapEntityPhysics.Default:
                    {
                        // Add physics for all objects
                        actualPhysics = IsoObject.RenderType == RenderTypes.Object;

                        break;
                    }
                case MapEntityPhysics.Enabled:
                    {
                        // Force physics object
                        actualPhysics = true;

                        break;
                    }
                case MapEntityPhysics.Disabled:
                    {
                        // No physics object
                        actualPhysics = false;

                        break;
                    }
            }

            if (actualPhysics)
            {
                // The body starts at the given X and Y, with the scene entity's SizeX by SizeY
                // footprint.
                Body = new P2DEntity(id, posX, posY, IsoObject.SizeX, IsoObject.SizeY)
                {
                    Tag = typeID
                };

                // Is it collectable?
                if (collectable)
                {
                    // Collectables are capped at 1 per axis and cannot slide around.
                    Body.MaxSpeedX = 1.0f;
                    Body.MaxSpeedY = 1.0f;
                    Body.CanSlideAround = false;
                }
            }
            else
            {
                // Null marks an object without physics; callers check Body before using it.
                Body = null;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Z is not touched; only X and Y come from the body.
        /// </summary>
        public void RefreshIso()
        {
            // Update Iso position of object using the P2D position
            IsoObject.Position.X = Body.X;
            IsoObject.Position.Y = Body.Y;
        }

        /// <summary>
        /// Dictionary.Add throws if a key is already present in UserData.
        /// </summary>
        public void CloneUserData(Dictionary<string, string> data)
        {
            foreach (var pair in data)
            {
                UserData.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// The per-axis maximum speeds are set so the combined maximum equals speed. Example:
        /// direction (0.6, 0.8) and speed 2 give maxima 1.2 and 1.6. Facing is then taken from the
        /// body's speeds after Accelerate, using directionCount.
        /// </summary>
        public void SetDirection(float targetX, float targetY, float speed, int directionCount)
        {
            // Calculate unit vector from the object's position to the target coordinates
            var directionX = targetX - Body.X;
            var directionY = targetY - Body.Y;
            var direction = new Vector2(directionX, directionY);
            direction.Normalize();

            // Update P2D component speeds and maximum speeds
            Body.MaxSpeedX = Math.Abs(direction.X * speed);
            Body.MaxSpeedY = Math.Abs(direction.Y * speed);
            Body.Accelerate(direction.X, direction.Y);

            // Refacing Iso object to match the new direction
            IsoObject.Facing = IsoEngine.GetFacing(Body.SpeedX, Body.SpeedY, IsoObject.Facing, directionCount);
        }

        /// <summary>
        /// Same unit vector as SetDirection, but the body is left unchanged.
        /// </summary>
        public Vector2 GetDirectionVector(float targetX, float targetY)
        {
            // Calculate unit vector from the object's position to the target coordinates
            var directionX = targetX - Body.X;
            var directionY = targetY - Body.Y;
            var direction = new Vector2(directionX, directionY);
            direction.Normalize();

            return direction;
        }

        #endregion Methods
    }
}
