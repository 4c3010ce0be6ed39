using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Physics2D;

namespace Melrivik.Objects
{
    /// <summary>
    /// A closed gate exists as a P2D body and a scene entity, both sharing the gate ID. Opening
    /// removes both, and closing recreates them.
    /// </summary>
    public class Gate
    {
        #region Variables

        /// <summary>
        /// Built from the opposite facing plus the gate type name. For example, NorthEast with
        /// White gives "GateSouthWestWhite". A non-diagonal facing leaves the prefix empty and
        /// OppositeFacing null.
        /// </summary>
        private readonly string _entityType = string.Empty;
        private int _timer;

        #endregion Variables

        #region Properties

        public string ID { get; set; }

        public GateType Type { get; set; }

        public GateStatus Status { get; set; }

        public Point3 Position { get; set; }
        public Size2 Size { get; set; }

        public string OppositeGateRoom { get; set; }
        public int OppositeGateIndex { get; set; }
        public string OppositeFacing { get; set; }

        public bool AlwaysOpen { get; set; }

        #endregion Properties

        #region Constructors

        public Gate(string id, EntityDirection facing, Point3 position, Size2 size, GateType type, GateStatus status)
        {
            // Save parameters
            ID = id;
            // Fresh copies, so later changes to the caller's objects do not move the gate.
            Position = new Point3(position.X, position.Y, position.Z);
            Size = new Size2(size.Width, size.Height);
            Type = type;
            Status = status;
            AlwaysOpen = false;

            // Calculate appropriate entity type
            _entityType = string.Empty;

            switch (facing)
            {
                case EntityDirection.NorthEast:
                    _entityType = "GateSouthWest";
                    OppositeFacing = "SW";
                    break;
                case EntityDirection.NorthWest:
                    _entityType = "GateSouthEast";
                    OppositeFacing = "SE";
                    break;
                case EntityDirection.SouthEast:
                    _entityType = "GateNorthWest";
                    OppositeFacing = "NW";
                    break;
                case EntityDirection.SouthWest:
                    _entityType = "GateNorthEast";
                    OppositeFacing = "NE";
                    break;
            }

            _entityType += type;

            // Randomise timer value to "desync" gates
            ResetTimer();

            // Initialise gate objects (physics, scene entity) if needed
            RefreshGateObjects();
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Only White gates cycle on their own. The timer counts down one per call and toggles the
        /// gate at 0. With neverClose an open gate stays open, but the timer still restarts.
        /// </summary>
        public void Refresh(bool neverClose)
        {
            // Refresh timer for white gates
            if (Type == GateType.White)
            {
                _timer--;

                if (_timer == 0)
                {
                    // Open or close the gate
                    if (Status == GateStatus.Open)
                    {
                        // Close it to do things (if it should do that, lol)
                        if (!neverClose)
                        {
                            Close();
                        }
                    }
                    else
                    {
                        Open(false);
                    }

                    // Reset timer
                    ResetTimer();
                }
            }

            // Refresh
            RefreshGateObjects();
        }

        /// <summary>
        /// Only acts on a Closed gate; Opening and Closing are ignored. force skips the sound and
        /// animation and opens at once.
        /// </summary>
        public void Open(bool force)
        {
            // Check we're not already open
            if (Status == GateStatus.Closed)
            {
                // Opening time
                if (force)
                {
                    Status = GateStatus.Open;

                    // Update
                    RefreshGateObjects();
                }
                else
                {
                    SoundManager.PlaySound(SoundManager.SFX.GateLift);
                    Status = GateStatus.Opening;
                }
            }
        }

        /// <summary>
        /// Only acts on an Open gate. Anything overlapping the gate area blocks closing unless its
        /// category is DOOROBJECTBLOCKER.
        /// </summary>
        public void Close()
        {
            // Check we're not already closed
            if (Status == GateStatus.Open)
            {
                // Check there's nothing in the way
                var blockerFound = false;

                foreach (var e in P2D.World.GetBlockingEntities(ID, Position.X, Position.Y, Size.Width, Size.Height))
                {
                    if (e.CollisionCategory != "DOOROBJECTBLOCKER")
                    {
                        blockerFound = true;
                        break;
                    }
                }

                if (blockerFound == false)
                {
                    // Closing time!
                    SoundManager.PlaySound(SoundManager.SFX.GateDrop);
                    Status = GateStatus.Closing;
                }
                else
                {
                    // When called from Refresh the timer is reset again straight after. This reset
                    // matters for callers outside Refresh.
                    ResetTimer();
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void ResetTimer()
        {
            _timer = GameHelper.GetRandomInt(100, 200);
        }

        private Entity GetIsoObject()
        {
            // See if there's a matching Iso entity
            return IsoEngine.Scene.Entities.GetByUniqueID(ID);
        }

        /// <summary>
        /// State machine. Closed and Closing make sure the body and entity exist. Closing plays
        /// CLOSE until it completes. Opening plays OPEN until the animation flags KillEntity, then
        /// removes both and becomes Open.
        /// </summary>
        private void RefreshGateObjects()
        {
            // Refresh the physics and Iso entity objects as needed
            var isoEntity = GetIsoObject();

            switch (Status)
            {
                case GateStatus.Closed:
                    {
                        // Add physics entity if one doesn't already exist
                        if (P2D.World.EntityList.Exists(ID) == false)
                        {
                            P2D.World.AddEntity(new P2DEntity(ID, Position.X, Position.Y, Size.Width, Size.Height));
                            P2D.World.EntityList.GetByID(ID).CanSlideAround = false;

                            // Add to collection ready for dynamic map loading
                            P2D.World.EntityList.GetByID(ID).UserData.Add("GATE", ((int)Type).ToString());

                            // Add Iso entity
                            IsoEngine.Scene.AddEntity(ID, _entityType, Position.X, Position.Y, Position.Z);
                        }

                        break;
                    }
                case GateStatus.Closing:
                    {
                        // Add physics entity if one doesn't already exist
                        if (P2D.World.EntityList.Exists(ID) == false)
                        {
                            P2D.World.AddEntity(new P2DEntity(ID, Position.X, Position.Y, Size.Width, Size.Height));
                            P2D.World.EntityList.GetByID(ID).CanSlideAround = false;

                            // Add to collection ready for dynamic map loading
                            P2D.World.EntityList.GetByID(ID).UserData.Add("GATE", ((int)Type).ToString());

                            // Add Iso entity
                            isoEntity = IsoEngine.Scene.AddEntity(ID, _entityType, Position.X, Position.Y, Position.Z);
                        }

                        // Check the Iso entity is playing the correct animation
                        if (isoEntity.Anim.ID != "CLOSE")
                        {
                            isoEntity.SetAnimation("CLOSE");
                        }

                        // Update status as needed
                        if (isoEntity.Anim.Complete)
                        {
                            Status = GateStatus.Closed;
                        }

                        break;
                    }
                case GateStatus.Open:
                    {
                        // Destroy the physics entity if one exists
                        if (P2D.World.EntityList.Exists(ID))
                        {
                            P2D.World.EntityList.Remove(P2D.World.EntityList.GetByID(ID));

                            // Destroy the Iso entity
                            isoEntity.Destroy();
                            IsoEngine.Scene.Entities.Remove(isoEntity);
                        }

                        break;
                    }
                case GateStatus.Opening:
                    {
                        // Check the Iso entity is playing the correct animation
                        if (isoEntity.Anim.ID != "OPEN")
                        {
                            GetIsoObject().SetAnimation("OPEN");
                        }

                        if (isoEntity.Anim.KillEntity)
                        {
                            // Destroy the physics entity if one exists
                            P2D.World.EntityList.Remove(P2D.World.EntityList.GetByID(ID));

                            // Destroy the Iso entity
                            isoEntity.Destroy();
                            IsoEngine.Scene.Entities.Remove(isoEntity);

                            // Status
                            Status = GateStatus.Open;
                        }

                        break;
                    }
            }
        }

        #endregion Private Methods
    }
}
