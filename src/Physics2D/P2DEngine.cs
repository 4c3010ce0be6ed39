using System;
using System.Collections.Generic;

namespace Melrivik.Physics2D
{
    /// <summary>
    /// Class representing the 2D physics engine
    /// </summary>
    public class P2DEngine
    {
        // List being used by the engine for managing entities
        // NOTE: All entities added to list must have a UniqueID assigned
        public P2DEntityList EntityList
        { 
            get 
            {
                return _entityList;
            } 
        }

        /// <summary>
        /// Zero turns off the gravity pass in Update. It also means gravity-aware entities get
        /// their Y speed decelerated like any other entity.
        /// </summary>
        public float Gravity { get; set; }

        /// <summary>
        /// Initialises the P2DEngine
        /// </summary>
        public void Initialise()
        {
        }

        /// <summary>
        /// Clears all entities from the engine
        /// </summary>
        public void Clear()
        {
            // Replaces the lists rather than emptying them, so a reference taken from EntityList
            // before Clear still holds the old entities. Collision exclusions are dropped too and
            // must be added again.
            _entityList = new P2DEntityList();
            _collisionExclusionList = new List<string>();
            _collisionList = new List<string>();
        }

        /// <summary>
        /// Adds an entity to the physics engine
        /// NOTE: Entities must have a unique id assigned
        /// </summary>
        /// <param name="newEntity">The new entity to add</param>
        public void AddEntity(P2DEntity newEntity)
        {
            // IDs must be unique because collision entries and lookups go by ID. A duplicate
            // throws, and the check is a linear scan.
            if (GetEntityByID(newEntity.ID) == null)
            {
                _entityList.Add(newEntity);
            }
            else
            {
                throw new Exception("Entity '" + newEntity.ID + "' already exists");
            }
        }

        /// <summary>
        /// Adds a collision exclusion pair from two categories
        /// The order of the categories is not important so we add a reversed pair for good measure
        /// </summary>
        /// <param name="category1">First collision category to exclude</param>
        /// <param name="category2">Second collision category to exclude</param>
        public void AddCollisionExclusion(string category1, string category2)
        {
            // Stored in both orders as "a:b" so a lookup needs no ordering; a pair already present
            // is not added twice.
            if (!_collisionExclusionList.Contains(category1 + ":" + category2))
            {
                _collisionExclusionList.Add(category1 + ":" + category2);
            }
            if (!_collisionExclusionList.Contains(category2 + ":" + category1))
            {
                _collisionExclusionList.Add(category2 + ":" + category1);
            }
        }

        /// <summary>
        /// Determines if a specific area has any entities within it
        /// </summary>
        /// <param name="x">The top left x location of the area</param>
        /// <param name="y">The top left y location of the area</param>
        /// <param name="width">The width of the area</param>
        /// <param name="height">The height of the area</param>
        /// <returns>True if the area is blocked</returns>
        public bool IsAreaBlocked(int x, int y, int width, int height)
        {
            // An empty ID skips no entity, and an empty category is never excluded, so every solid
            // entity can block.
            return IsAreaBlocked(string.Empty, string.Empty, x, y, width, height);
        }

        /// <summary>
        /// Determines if a specific area has any entities within it
        /// </summary>
        /// <param name="currentEntityID">
        /// The entity ID to ignore in an area block calculation, useful if this is the current entity
        /// Can be string empty to ignore
        /// </param>
        /// <param name="collisionCategory">The collision category of the area</param>
        /// <param name="x">The top left x location of the area</param>
        /// <param name="y">The top left y location of the area</param>
        /// <param name="width">The width of the area</param>
        /// <param name="height">The height of the area</param>
        /// <returns>True if the area is blocked</returns>
        public bool IsAreaBlocked(string currentEntityID, string collisionCategory, int x, int y, int width, int height)
        {
            bool blocked = false;
            foreach (var entity in _entityList)
            {
                if (currentEntityID == string.Empty || entity.ID != currentEntityID)
                {
                    // Only solid entities block; non-solid overlaps are ignored here.
                    if (!CollisionExcluded(entity.CollisionCategory, collisionCategory))
                    {
                        // Positions are truncated to whole pixels and edges that only touch do not
                        // count. For example, an entity at X 9.9 and width 1 spans pixel 9 only.
                        if (entity.Solid && new P2DRectangle((int)entity.X, (int)entity.Y, entity.SizeX, entity.SizeY).IntersectsWith(new P2DRectangle(x, y, width, height)))
                        {
                            blocked = true;
                            break;
                        }
                    }
                }
            }
            return blocked;
        }

        /// <summary>
        /// Gets a list of entities within an area
        /// </summary>
        /// <param name="currentEntityID">
        /// The entity ID to ignore in an area block calculation, useful if this is the current entity
        /// Can be string empty to ignore
        /// </param>
        /// <param name="x">The top left x location of the area</param>
        /// <param name="y">The top left y location of the area</param>
        /// <param name="width">The width of the area</param>
        /// <param name="height">The height of the area</param>
        /// <returns>A list of entities</returns>
        public P2DEntityList GetBlockingEntities(string currentEntityID, int x, int y, int width, int height)
        {
            P2DEntityList entities = new P2DEntityList();
            foreach (var entity in _entityList)
            {
                if (currentEntityID == string.Empty || entity.ID != currentEntityID)
                {
                    // Unlike IsAreaBlocked, this also returns non-solid entities and ignores
                    // collision categories.
                    if (new P2DRectangle((int)entity.X, (int)entity.Y, entity.SizeX, entity.SizeY).IntersectsWith(new P2DRectangle(x, y, width, height)))
                    {
                        entities.Add(entity);
                    }
                }
            }
            return entities;
        }

        /// <summary>
        /// Determines if a specific area is the result of an entity having a specified user data key
        /// </summary>
        /// <param name="userDataKey">The user data key to look for</param>
        /// <param name="x">The top left x location of the area</param>
        /// <param name="y">The top left y location of the area</param>
        /// <param name="width">The width of the area</param>
        /// <param name="height">The height of the area</param>
        /// <returns>The id of the first matching entity, or an empty string</returns>
        public string GetAreaBlockEntityByKey(string userDataKey, int x, int y, int width, int height)
        {
            string entity = string.Empty;
            foreach (var e in _entityList)
            {
                // The first match in list order wins, Solid is not checked, and an empty string
                // means no match.
                if (e.UserData.ContainsKey(userDataKey))
                {
                    if (new P2DRectangle((int)e.X, (int)e.Y, e.SizeX, e.SizeY).IntersectsWith(new P2DRectangle(x, y, width, height)))
                    {
                        // Found it so stop
                        entity = e.ID;
                        break;
                    }
                }
            }
            return entity;
        }

        /// <summary>
        /// Returns geometric distance between entity centres
        /// </summary>
        public float GetDistanceBetweenEntities(P2DEntity e1, P2DEntity e2)
        {
            // Compares centres, not corners. For example, X 0 and 20 with widths of 10 give
            // centres 5 and 25, so the distance is 20.
            float x = (e1.X + (e1.SizeX / 2f)) - (e2.X + (e2.SizeX / 2f));
            float y = (e1.Y + (e1.SizeY / 2f)) - (e2.Y + (e2.SizeY / 2f));
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Returns the collision list as a series of lines
        /// NOTE: For debug purposes
        /// </summary>
        public string GetCollisionList()
        {
            string collisionList = string.Empty;
            foreach (var c in _collisionList)
            {
                // Every entry ends with a newline, including the last.
                collisionList += c + '\n';
            }
            return collisionList;
        }

        /// <summary>
        /// Tests two entities to see if they are touching
        /// NOTE: Requires the engine to carry out update to produce collision list
        /// </summary>
        /// <param name="entityID1">Id of first entity</param>
        /// <param name="entityID2">Id of second entity</param>
        /// <returns>True if entities are touching</returns>
        public bool CheckCollision(string entityID1, string entityID2)
        {
            // Entities may be the wrong way round in the generated collision list
            return _collisionList.Contains(":" + entityID1 + ":" + entityID2 + ":")
                || _collisionList.Contains(":" + entityID2 + ":" + entityID1 + ":"); ;
        }

        /// <summary>
        /// Returns a list of all entities that are touching a specific entity
        /// NOTE: Requires the engine to carry out update to produce collision list
        /// </summary>
        /// <param name="entityID">Id of entity to check</param>
        /// <returns>A list of all touching entities</returns>
        public List<string> GetCollisionsForEntity(string entityID)
        {
            List<string> entityCollisions = new List<string>();
            foreach (var c in _collisionList)
            {
                // Entries have the form ":a:b:". Removing ":a:" and then every remaining ':'
                // leaves "b"; removing ":b:" leaves "a".
                if (c.Contains(":" + entityID + ":"))
                {
                    // Extract the other entityID
                    string otherEntity = c.Replace(":" + entityID + ":", string.Empty).Replace(":", string.Empty);
                    // One pair can be recorded many times in an update, once per step and per
                    // probe, so repeated partners are dropped.
                    if (!entityCollisions.Contains(otherEntity))
                    {
                        entityCollisions.Add(otherEntity);
                    }
                }
            }
            return entityCollisions;
        }

        /// <summary>
        /// Returns a list of all collisions against a wildcard ID
        /// NOTE: Only checks second entity ID
        /// </summary>
        /// <param name="wildcardID">Id of entity prefix to check</param>
        /// <returns>A list of all collisions</returns>
        public List<string> GetCollisionsForIDWildcard(string wildcardID)
        {
            List<string> entityCollisions = new List<string>();
            foreach (var c in _collisionList)
            {
                // Whole entries are returned, not IDs. Every ID in an entry follows a ':', so any
                // ID that starts with wildcardID matches.
                if (c.Contains(":" + wildcardID))
                {
                    entityCollisions.Add(c);
                }
            }
            return entityCollisions;
        }

        /// <summary>
        /// Gets the distances in pixels between two points
        /// </summary>
        /// <param name="x1">Source x</param>
        /// <param name="y1">Source y</param>
        /// <param name="x2">Destination x</param>
        /// <param name="y2">Destination y</param>
        /// <returns>The pixel distance between</returns>
        public float GetDistanceBetweenPoints(float x1, float y1, float x2, float y2)
        {
            // Straight-line distance; for example (0,0) to (3,4) gives 5.
            float x = x2 - x1;
            float y = y2 - y1;
            return (float)Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Gets an angle between two points
        /// </summary>
        public static float GetAngleBetweenPoints(float x1, float y1, float x2, float y2)
        {
            // Radians from -π to π, with 0 along +X.
            return (float)Math.Atan2(y2 - y1, x2 - x1);
        }

        /// <summary>
        /// Gets an angle between two objects
        /// </summary>
        public static float GetAngleBetweenBodies(P2DEntity body1, P2DEntity body2)
        {
            // Uses top-left corners, not centres as GetDistanceBetweenEntities does.
            return (float)Math.Atan2(body2.Y - body1.Y, body2.X - body1.X);
        }

        /// <summary>
        /// Gets the angle direction between two objects
        /// </summary>
        public static int GetAngleDirectionBetweenBodies(P2DEntity body1, P2DEntity body2)
        {
            // Splits the circle into eight sectors of about π/4 with bounds near odd multiples of
            // π/8 (±0.39, ±1.17, ±1.96, ±2.74). For example, an angle of 0.5 gives 6. Both ends of
            // the circle near ±π map to 2.
            float angle = GetAngleBetweenBodies(body1, body2);
            int dir;
            if (angle >= 2.74)
            {
                dir = 2;
            }
            else if (angle >= 1.96)
            {
                dir = 7;
            }
            else if (angle >= 1.17)
            {
                dir = 1;
            }
            else if (angle >= 0.39)
            {
                dir = 6;
            }
            else if (angle >= -0.39)
            {
                dir = 0;
            }
            else if (angle >= -1.17)
            {
                dir = 5;
            }
            else if (angle >= -1.96)
            {
                dir = 3;
            }
            else if (angle >= -2.74)
            {
                dir = 4;
            }
            else
            {
                dir = 2;
            }
            return dir;
        }

        /// <summary>
        /// Determine if one point is within a square area
        /// </summary>
        /// <param name="x">The x co-ordinate</param>
        /// <param name="y">The y co-ordinate</param>
        /// <param name="rx">X bounds of the area</param>
        /// <param name="ry">Y bounds of the area</param>
        /// <param name="rw">Width bounds of the area</param>
        /// <param name="rh">Height bounds of the area</param>
        /// <returns>True if point is within the area</returns>
        private static bool PointInRectangle(float x, float y, float rx, float ry, float rw, float rh)
        {
            // Half-open: the left and top edges are inside, the right and bottom edges are not.
            // With rx 0 and rw 10, x 10 is outside.
            return (x >= rx && x < rx + rw && y >= ry && y < ry + rh);
        }

        /// <summary>
        /// Determines if two line segments intersect at all
        /// </summary>
        /// <param name="x1">The x location of line 1 start</param>
        /// <param name="y1">The y location of line 1 start</param>
        /// <param name="x2">The x location of line 1 end</param>
        /// <param name="y2">The y location of line 1 end</param>
        /// <param name="x3">The x location of line 2 start</param>
        /// <param name="y3">The y location of line 2 start</param>
        /// <param name="x4">The x location of line 2 end</param>
        /// <param name="y4">The y location of line 2 end</param>
        /// <returns>True if lines intersect</returns>
        public static bool LinesIntersect(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            bool result = false;
            // ua and ub are positions along each segment, 0 at the start and 1 at the end. For
            // parallel or collinear segments the denominator is 0, giving infinity or NaN, and
            // every comparison below fails.
            float ua = ((x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3)) / ((y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1));
            float ub = ((x2 - x1) * (y1 - y3) - (y2 - y1) * (x1 - x3)) / ((y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1));
            // Inclusive bounds, so segments that meet only at an endpoint count as intersecting.
            if (ua >= 0.0f && ua <= 1.0f && ub >= 0.0f && ub <= 1.0f)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Determines if a line intersects a rectangle or is contained within it
        /// </summary>
        /// <param name="x1">The x location of the start point of the line</param>
        /// <param name="y1">The y location of the start point of the line</param>
        /// <param name="x2">The x location of the end point of the line</param>
        /// <param name="y2">The y location of the end point of the line</param>
        /// <param name="rx">The x location of the top left of the bounds rectangle</param>
        /// <param name="ry">The y location of the top left of the bounds rectangle</param>
        /// <param name="rw">The width of the rectangle</param>
        /// <param name="rh">The height fo the rectangle</param>
        /// <returns>True if the line interects the area</returns>
        public static bool LineIntersectsRectangle(float x1, float y1, float x2, float y2, float rx, float ry, float rw, float rh)
        {
            // The endpoint tests cover a line lying wholly inside, which crosses no edge.
            bool hit = false;
            
            // Test first point is within the rectangle
            bool p1 = PointInRectangle(x1, y1, rx, ry, rw, rh);

            // Test second point is within the rectangle
            bool p2 = PointInRectangle(x2, y2, rx, ry, rw, rh);

            // If either is in we can safely assume it intersects
            if (p1 || p2)
            {
                hit = true;
            }

            // Test the 4 line segments of the rectangle against the main line
            if (LinesIntersect(x1, y1, x2, y2, rx, ry, rx, ry + rh) ||
                LinesIntersect(x1, y1, x2, y2, rx + rw, ry, rx + rw, ry + rh) ||
                LinesIntersect(x1, y1, x2, y2, rx, ry, rx + rw, ry) ||
                LinesIntersect(x1, y1, x2, y2, rx, ry + rh, rx + rw, ry + rh))
            {
                hit = true;
            }

            return hit;
        }

        /// <summary>
        /// Updates the 2D physics engine
        /// </summary>
        public void Update()
        {
            // Apply gravity if we have it
            if (Gravity != 0)
            {
                // Gravity is added before the movement pass. Gravity-aware entities then skip Y
                // deceleration, so the fall keeps building.
                foreach (var entity in _entityList)
                {
                    if (entity.CanMove())
                    {
                        entity.ApplyGravity(Gravity);
                    }
                    else
                    {
                        // Static entities have their speed zeroed, but only while gravity is on.
                        entity.SpeedX = 0;
                        entity.SpeedY = 0;
                    }
                }
            }

            // Take into account explicit pushes on an entity that may block acceleration, which is reset on each update
            foreach (var entity in _entityList)
            {
                // For PushPause updates after a push, acceleration flags are cleared each update,
                // so the pushed speed decelerates and cannot set off a slide. For example,
                // PushPause 3 lasts three updates.
                if (entity.Pushed > 0)
                {
                    entity.AcceleratingX = false;
                    entity.AcceleratingY = false;
                    entity.Pushed--;
                }
            }

            // Remove stale collisions
            _collisionList = new List<string>();

            // Step 0: Check for entities that can move only to process collisions on them
            foreach (var entity in _entityList)
            {
                // Entities that cannot move are never stepped. They act only as obstacles and
                // produce no collision entries of their own.
                if (entity.CanMove())
                {
                    // Reset collision flags
                    entity.CollidedX = false;
                    // Collision flags describe this update only.
                    entity.CollidedY = false;

                    // Reset intersections list
                    entity.IntersectList = new List<string>();

                    // Step 1: Check if entity is accelerating in some way
                    if (!entity.AcceleratingX)
                    {
                        // Decelerate X
                        entity.SpeedX *= entity.DecellerationRate;
                        // Speed has just been scaled; for example, rate 0.9 takes 2 to 1.8. Once
                        // below StopThreshold (default 1) it snaps to 0. The default rate of 0
                        // stops the entity in one update.
                        if (Math.Abs(entity.SpeedX) < entity.StopThreshold)
                        {
                            entity.SpeedX = 0;
                        }
                    }
                    if (!entity.AcceleratingY)
                    {
                        // With gravity on, gravity-aware entities keep their vertical speed.
                        if (Gravity == 0 || !entity.GravityAware)
                        {
                            // Decelerate Y
                            entity.SpeedY *= entity.DecellerationRate;
                            if (Math.Abs(entity.SpeedY) < entity.StopThreshold)
                            {
                                entity.SpeedY = 0;
                            }
                        }
                    }

                    // Step 2: Clamp to maximum movement if needed
                    if (entity.MaxSpeedX != 0)
                    {
                        // A MaxSpeedX of 0 skips this clamp rather than forcing zero speed.
                        if (entity.SpeedX > entity.MaxSpeedX)
                        {
                            entity.SpeedX = entity.MaxSpeedX;
                        }
                        if (entity.SpeedX < -entity.MaxSpeedX)
                        {
                            entity.SpeedX = -entity.MaxSpeedX;
                        }
                    }
                    if (entity.MaxSpeedY != 0)
                    {
                        if (entity.SpeedY > entity.MaxSpeedY)
                        {
                            entity.SpeedY = entity.MaxSpeedY;
                        }
                        if (entity.SpeedY < -entity.MaxSpeedY)
                        {
                            entity.SpeedY = -entity.MaxSpeedY;
                        }
                    }

                    // Step 3: Calculate step move needed
                    if (entity.SpeedX != 0 || entity.SpeedY != 0)
                    {
                        // Vector normalisation for each axis move ratio
                        Microsoft.Xna.Framework.Vector2 normal = new Microsoft.Xna.Framework.Vector2(entity.SpeedX, entity.SpeedY);
                        // Safe only inside this branch; normalising a zero vector would produce
                        // NaN.
                        normal.Normalize();

                        // Correct speed for each axis using calculated normal for scale
                        var speedX = entity.SpeedX * (Math.Abs(normal.X));
                        // Each axis is scaled by its share of the direction, which shortens
                        // diagonal moves. For example, speed (3,4) with normal (0.6,0.8) becomes
                        // (1.8,3.2).
                        var speedY = entity.SpeedY * (Math.Abs(normal.Y));

                        // Calculate step count based on largest speed axis
                        if (Math.Abs(speedX) > Math.Abs(speedY))
                        {
                            // Rounding the larger axis up keeps each step at one pixel or less on
                            // both axes. For example, 3.2 gives 4 steps of 0.8.
                            entity.StepCount = (int)Math.Ceiling(Math.Abs(speedX));
                        }
                        else
                        {
                            entity.StepCount = (int)Math.Ceiling(Math.Abs(speedY));
                        }

                        // Calculate step move distance for each axis
                        entity.StepMoveX = speedX / entity.StepCount;
                        entity.StepMoveY = speedY / entity.StepCount;
                    }
                    else
                    {
                        entity.StepCount = 0;
                        entity.StepMoveX = 0;
                        entity.StepMoveY = 0;
                    }

                    // Step 4: Carry out move as one pixel at a time, checking for hits at each step point
                    for (int i = 0; i < entity.StepCount; i++)
                    {
                        entity.X += entity.StepMoveX;
                        entity.Y += entity.StepMoveY;

                        // Besides overlap at the new position, one-pixel probes in each direction
                        // of travel catch contacts where edges only touch.
                        var hits = IntersectingEntities(true, entity);

                        if (entity.SpeedX > 0)
                        {
                            hits.AddRange(IntersectingEntities(true, entity, 1, 0));
                        }
                        if (entity.SpeedX < 0)
                        {
                            hits.AddRange(IntersectingEntities(true, entity, -1, 0));
                        }
                        if (entity.SpeedY > 0)
                        {
                            hits.AddRange(IntersectingEntities(true, entity, 0, 1));
                        }
                        if (entity.SpeedY < 0)
                        {
                            hits.AddRange(IntersectingEntities(true, entity, 0, -1));
                        }

                        // The same pair may be recorded on several steps and probes in one update.
                        if (hits.Count > 0)
                        {
                            // Add to regular collision list
                            foreach (var hit in hits)
                            {
                                // The ":mover:other:" form is what CheckCollision and
                                // GetCollisionsForEntity parse, so IDs should not contain ':'.
                                _collisionList.Add(":" + entity.ID + ":" + hit.ID + ":");
                            }

                            // Hit test individually so we know the direction hit, try Y axis first
                            entity.X -= entity.StepMoveX;
                            // Step back to the last clear position, then probe each axis on its
                            // own.
                            entity.Y -= entity.StepMoveY;

                            // Check Y direction most important for standard topdown games so handle accurately
                            if (entity.SpeedY > 0)
                            {
                                // Y is resolved before X, so a Y block zeroes SpeedY before the X
                                // probes run.
                                P2DEntityList entityHit = IntersectingEntities(true, entity, 0, 1);
                                if (entityHit.Count > 0)
                                {
                                    entity.CollidedY = true;
                                    foreach (var e in entityHit)
                                    {
                                        if (e.CanMove())
                                        {
                                            // Only a solid mover pushes. It hands its speed to a
                                            // movable entity that has less Force or is still on
                                            // this axis. Pushed then holds the pushed entity's own
                                            // acceleration off.
                                            if (entity.Force > e.Force || e.SpeedY == 0)
                                            {
                                                if (entity.Solid)
                                                {
                                                    e.SpeedY = entity.SpeedY;
                                                    e.AcceleratingY = true;
                                                    e.Pushed = e.PushPause;
                                                }
                                            }
                                        }
                                    }

                                    // Obstruct velocity
                                    entity.SpeedY = 0;
                                    // Zeroing StepMoveY lets the remaining steps continue on X
                                    // only. If the entity keeps pushing against obstacles that are
                                    // all static and CanSlideAround, and has no X speed, it is
                                    // given _slideSpeed sideways, with the right side tried first.
                                    entity.StepMoveY = 0;

                                    // If entity is still accelerating in the obstructed direction then we need to continue to slide...
                                    if (entity.AcceleratingY && CanSlideAroundIntersects(entityHit) && entity.SpeedX == 0)
                                    {
                                        // Check to see if to the right is clear otherwise left
                                        if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X + entity.SizeX, (int)entity.Y, 1, entity.SizeY + 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedX = _slideSpeed;
                                        }
                                        else if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X - 1, (int)entity.Y, 1, entity.SizeY + 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedX = -_slideSpeed;
                                        }
                                    }
                                }
                            }
                            if (entity.SpeedY < 0)
                            {
                                // Mirrors the downward case, with the slide test strips one pixel
                                // higher.
                                P2DEntityList entityHit = IntersectingEntities(true, entity, 0, -1);
                                if (entityHit.Count > 0)
                                {
                                    entity.CollidedY = true;
                                    foreach (var e in entityHit)
                                    {
                                        if (e.CanMove())
                                        {
                                            if (entity.Force > e.Force || e.SpeedY == 0)
                                            {
                                                if (entity.Solid)
                                                {
                                                    e.SpeedY = entity.SpeedY;
                                                    e.AcceleratingY = true;
                                                    e.Pushed = e.PushPause;
                                                }
                                            }
                                        }
                                    }

                                    // Obstruct velocity
                                    entity.SpeedY = 0;
                                    entity.StepMoveY = 0;

                                    // If entity is still accelerating in the obstructed direction then we need to continue to slide...
                                    if (entity.AcceleratingY && CanSlideAroundIntersects(entityHit) && entity.SpeedX == 0)
                                    {
                                        // Check to see if to the right is clear otherwise left
                                        if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X + entity.SizeX, (int)entity.Y - 1, 1, entity.SizeY + 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedX = _slideSpeed;
                                        }
                                        else if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X - 1, (int)entity.Y - 1, 1, entity.SizeY + 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedX = -_slideSpeed;
                                        }
                                    }
                                }
                            }
                            if (entity.SpeedX > 0)
                            {
                                // Runs after the Y checks, so an X slide speed set there is probed
                                // in this same step.
                                P2DEntityList entityHit = IntersectingEntities(true, entity, 1, 0);
                                if (entityHit.Count > 0)
                                {
                                    entity.CollidedX = true;
                                    foreach (var e in entityHit)
                                    {
                                        if (e.CanMove())
                                        {
                                            if (entity.Force > e.Force || e.SpeedX == 0)
                                            {
                                                if (entity.Solid)
                                                {
                                                    e.SpeedX = entity.SpeedX;
                                                    e.AcceleratingX = true;
                                                    e.Pushed = e.PushPause;
                                                }
                                            }
                                        }
                                    }

                                    // Obstruct velocity
                                    entity.SpeedX = 0;
                                    entity.StepMoveX = 0;

                                    // If entity is still accelerating in the obstructed direction then we need to continue to slide...
                                    if (entity.AcceleratingX && CanSlideAroundIntersects(entityHit) && entity.SpeedY == 0)
                                    {
                                        // Check to see if to the bottom is clear otherwise top
                                        if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X, (int)entity.Y + entity.SizeY, entity.SizeX + 1, 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedY = _slideSpeed;
                                        }
                                        else if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X, (int)entity.Y - 1, entity.SizeX + 1, 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedY = -_slideSpeed;
                                        }
                                    }
                                }
                            }
                            if (entity.SpeedX < 0)
                            {
                                P2DEntityList entityHit = IntersectingEntities(true, entity, -1, 0);
                                if (entityHit.Count > 0)
                                {
                                    entity.CollidedX = true;
                                    foreach (var e in entityHit)
                                    {
                                        if (e.CanMove())
                                        {
                                            if (entity.Force > e.Force || e.SpeedX == 0)
                                            {
                                                if (entity.Solid)
                                                {
                                                    e.SpeedX = entity.SpeedX;
                                                    e.AcceleratingX = true;
                                                    e.Pushed = e.PushPause;
                                                }
                                            }
                                        }
                                    }

                                    // Obstruct velocity
                                    entity.SpeedX = 0;
                                    entity.StepMoveX = 0;

                                    // If entity is still accelerating in the obstructed direction then we need to continue to slide...
                                    if (entity.AcceleratingX && CanSlideAroundIntersects(entityHit) && entity.SpeedY == 0)
                                    {
                                        // Check to see if to the bottom is clear otherwise top
                                        if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X - 1, (int)entity.Y + entity.SizeY, entity.SizeX + 1, 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedY = _slideSpeed;
                                        }
                                        else if (!IsAreaBlocked(string.Empty, entity.CollisionCategory, (int)entity.X - 1, (int)entity.Y - 1, entity.SizeX + 1, 1))
                                        {
                                            // Set a separate slide speed not tied to the speed of an entity
                                            entity.SpeedY = -_slideSpeed;
                                        } 
                                    }
                                }
                            }

                            // Reapplies the step with any blocked axis zeroed so the entity moves
                            // along the obstacle. Slide speeds change only SpeedX and SpeedY, so a
                            // slide takes effect from the next update.
                            entity.X += entity.StepMoveX;
                            entity.Y += entity.StepMoveY;

                            // Fix up pixel overlaps that occured from the retreat above for X and Y
                            if (IntersectingEntities(true, entity, 0, 0).Count > 0)
                            {
                                // Still overlapping, so undo the step, stop both axes and truncate
                                // to whole pixels to match the int positions used in intersection
                                // tests. SuppressMoveY makes the next Y acceleration be ignored
                                // once.
                                entity.X -= entity.StepMoveX;
                                entity.Y -= entity.StepMoveY;
                                entity.SpeedX = 0;
                                entity.StepMoveX = 0;
                                entity.X = (int)entity.X;
                                entity.SpeedY = 0;
                                entity.StepMoveY = 0;
                                entity.Y = (int)entity.Y;
                                entity.SuppressMoveY = true;
                            }
                        }
                    }

                    // Reset acceleration direction if not marked as persistent
                    if (!entity.AccelerationPersistent)
                    {
                        // Non-persistent entities must call Accelerate every update; otherwise
                        // they decelerate on the next one.
                        entity.AcceleratingX = false;
                        entity.AcceleratingY = false;
                    }
                }
            }
        }

        /// <summary>
        /// Determines if two entities intersect at all
        /// </summary>
        /// <param name="e1">The first entity</param>
        /// <param name="e2">The second entity</param>
        /// <returns>True if the entities are touching</returns>
        public bool EntitiesIntersect(P2DEntity e1, P2DEntity e2)
        {
            bool touching = false;

            // Cast to ints to truncate values which can be floating point
            var rect1 = new P2DRectangle((int)e1.X, (int)e1.Y, e1.SizeX, e1.SizeY);
            // Casting to int truncates toward zero, so X -0.5 becomes 0, the same as 0.9.
            var rect2 = new P2DRectangle((int)e2.X, (int)e2.Y, e2.SizeX, e2.SizeY);

            // Edges that only touch do not intersect, which is why Update also probes one pixel
            // ahead.
            if (rect1.IntersectsWith(rect2))
            {
                touching = true;
            }
            return touching;
        }

        /// <summary>
        /// Gets a reference to an entity with the specified ID
        /// </summary>
        /// <param name="id">The id to search on</param>
        /// <returns>A reference to the entity</returns>
        private P2DEntity GetEntityByID(string id)
        {
            // Linear scan; null when no entity has the ID.
            P2DEntity e = null;
            foreach (var entity in _entityList)
            {
                if (entity.ID == id)
                {
                    e = entity;
                    break;
                }
            }
            return e;
        }

        /// <summary>
        /// Gets any entities the parameter entity is intersecting with
        /// There is currently no test to see if the intersecting entity is in the list already
        /// So never feed this mediated lists as the result
        /// </summary>
        /// <param name="solid">True for only solid objects, False for only none solid objects</param>
        /// <param name="e">The entity to check against</param>
        /// <returns>A list of all intersections</returns>
        private P2DEntityList IntersectingEntities(bool? solid, P2DEntity e)
        {
            P2DEntityList intersects = new P2DEntityList();
            foreach (var entity in _entityList)
            {
                if (entity != e)
                {
                    bool excluded = CollisionExcluded(e.CollisionCategory, entity.CollisionCategory);
                    // A null solid returns every overlap, excluded categories included. A false
                    // solid returns only non-solid entities that are not excluded.
                    if (!solid.HasValue || (entity.Solid == solid.Value && !excluded))
                    {
                        if (EntitiesIntersect(e, entity))
                        {
                            intersects.Add(entity);
                        }
                    }
                }
            }
            return intersects;
        }

        /// <summary>
        /// Gets any entities the parameter entity is intersecting with
        /// Allows check to be carried out in a offset area from the current entity
        /// </summary>
        /// <param name="solid">True for only solid objects, False for only none solid objects</param>
        /// <param name="e">The entity to check against</param>
        /// <param name="offsetX">Offset for x</param>
        /// <param name="offsetY">Offset for y</param>
        /// <returns>A list of all intersections</returns>
        private P2DEntityList IntersectingEntities(bool? solid, P2DEntity e, int offsetX, int offsetY)
        {
            P2DEntityList intersects = new P2DEntityList();

            // Copy original origin of main entity and move it to offset position
            float originalX = e.X;
            float originalY = e.Y;
            // The offset is in whole pixels. e is moved in place and put back before returning.
            e.X += offsetX;
            e.Y += offsetY;

            // Check all entities for an intersection or not against main entity
            foreach (var entity in _entityList)
            {
                if (entity != e)
                {
                    // Only solid candidates are considered whatever solid is, so passing false
                    // returns an empty list.
                    if (entity.Solid)
                    {
                        bool excluded = CollisionExcluded(e.CollisionCategory, entity.CollisionCategory);
                        if (!solid.HasValue || (entity.Solid == solid.Value && !excluded))
                        {
                            if (EntitiesIntersect(e, entity))
                            {
                                intersects.Add(entity);
                            }
                        }
                    }
                }
            }

            // Restore original position
            e.X = originalX;
            e.Y = originalY;

            return intersects;
        }

        /// <summary>
        /// Determines if two collision categories have been excluded from collision checks
        /// </summary>
        /// <param name="collisionCategory1">First collision category to check</param>
        /// <param name="collisionCategory2">Second collision category to check</param>
        /// <returns>True if collision checks are excluded for these categories</returns>
        private bool CollisionExcluded(string collisionCategory1, string collisionCategory2)
        {
            bool excluded = false;
            // An empty category on either side is never excluded.
            if (collisionCategory1 != string.Empty && collisionCategory2 != string.Empty)
            {
                excluded = _collisionExclusionList.Contains(collisionCategory1 + ":" + collisionCategory2) || 
                    _collisionExclusionList.Contains(collisionCategory2 + ":" + collisionCategory1);
            }
            return excluded;
        }

        /// <summary>
        /// True only if there is at least one hit and every hit is static and has CanSlideAround;
        /// an empty list gives false.
        /// </summary>
        private bool CanSlideAroundIntersects(P2DEntityList intersects)
        {
            bool foundNonMove = false;
            if (intersects.Count > 0)
            {
                foundNonMove = true;
                foreach (var o in intersects)
                {
                    if (!o.CanSlideAround ||
                        o.CanMove())
                    {
                        foundNonMove = false;
                        break;
                    }
                }
            }
            return foundNonMove;
        }

        // The list of entities
        private P2DEntityList _entityList = new P2DEntityList();

        // A list of collision category paring where we do not want to do collision checks
        private List<string> _collisionExclusionList = new List<string>();

        // Slide speed when an object gets blocked on all sides by static objects
        private readonly float _slideSpeed = 0.5f;

        // Collisions found during the last update
        List<string> _collisionList = new List<string>();
    }
}
