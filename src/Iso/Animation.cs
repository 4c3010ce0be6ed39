using Melrivik.Iso.DataDefinition;

namespace Melrivik.Iso
{
    /// <summary>
    /// Playback state for one entity. CurrentFrame is always a FrameSet entry plus FacingMultiplier
    /// times the numeric Facing, so each facing reads its own block of frames.
    /// </summary>
    public class Animation
    {

        /// <summary>
        /// Unique ID within an entity, not its entity type ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Default state is 0, this variable will say which frame of animation is current
        /// </summary>
        public int CurrentFrame { get; set; }

        /// <summary>
        /// Default state is 0, points to current CurrentFrame but is dynamic during play
        /// </summary>
        public int FrameIndex { get; private set; }

        /// <summary>
        /// Default state is 0, number of cycles between frames
        /// </summary>
        public int Speed { get; set; }

        /// <summary>
        /// When animation finishes this will be the ID of the animation it should switch to
        /// </summary>
        public string SwitchID { get; set; } = string.Empty;

        /// <summary>
        /// This is the list of frame images
        /// </summary>
        public int[] FrameSet { get; set; }

        /// <summary>
        /// The facing of the animation when mirrored
        /// </summary>
        public int FacingMultiplier { get; set; }

        /// <summary>
        /// The type of animation
        /// </summary>
        public AnimationType Type { get; set; }

        /// <summary>
        /// Flag used when the animation only gets played once then auto-deletes the entity
        /// </summary>
        public bool KillEntity { get; set; }

        /// <summary>
        /// Flag for when a non-repeating animation has finished normally (normally = not aborted)
        /// </summary>
        public bool Complete { get; set; }

        /// <summary>
        /// For tweaking randamiser of animation dormancy
        /// </summary>
        public int DormantMin { get; set; }

        /// <summary>
        /// For tweaking randamiser of animation dormancy
        /// </summary>
        public int DormantMax { get; set; }

        /// <summary>
        /// Counter used for timing of animation dormancy cycle
        /// </summary>
        public int DormantCounter { get; private set; }

        /// <summary>
        /// Counts up, resets and reacts when the speed is reached
        /// </summary>
        public int FrameCounter { get; private set; }

        /// <summary>
        /// Step direction for PingPong, either +1 or -1. It flips at either end of the set and
        /// nothing else resets it.
        /// </summary>
        private int _changeDir = 1;

        public Animation()
        {
            ID = string.Empty;      // not required for non-switchable animations
            CurrentFrame = 0;       // defaults to this in case an animation is mismatched
            FrameIndex = 0;         // also defaults to this
            FrameSet = null;        // shouldn't be used in this state but the option is there
            Type = AnimationType.None;
            Speed = 0;              // will be calculated or set by the type
            FacingMultiplier = 0;   // will remain oriented South (rooted for bots)
            KillEntity = false;
            Complete = false;       // used in conjunction with Once and OnceThenDie animation types
            DormantMin = 0;         // how quickly a RandomRepeat can restart its random cycle
            DormantMax = 0;         // how long a RandomRepeat can take to restart its random cycle
            DormantCounter = 0;     // used to reset a RandomRepeat cycle
            SwitchID = string.Empty;
            FrameCounter = Speed;      // will always be this for most animations but up to it for users to do odd things with
        }

        public Animation(DefAnimation definition, Entity entity)
        {
            ID = definition.ID;     // required if this is a switchable animation
            FrameIndex = 0;         // animations always start at their beginning
            FrameSet = definition.Frames;
            Type = definition.Type;
            Speed = definition.Speed;
            FacingMultiplier = definition.FacingMultiplier;
            // FrameSet must hold at least one frame or this throws. Example: Frames[0] = 10,
            // FacingMultiplier = 8 and a facing that casts to 2 give frame 26.
            CurrentFrame = FrameSet[0] + FacingMultiplier * (int)entity.Facing;
            DormantMin = definition.DormantMin;
            DormantMax = definition.DormantMax;
            // Each instance starts its first dormant spell at a different point.
            DormantCounter = (int)IsoEngine.GetRandom(0, definition.DormantStart);          // makes sure different sprites don't blink in sync
            SwitchID = definition.SwitchID;
            FrameCounter = 0;
        }

        public override string ToString()
        {
            return "ID: " + ID + "\n" +
                    $"CurrentFrame: {CurrentFrame}\n" +
                    $"FrameCounter: {FrameCounter}\n" +
                    $"FrameIndex: {FrameIndex}\n";
        }

        /// <summary>
        /// Call once per tick. Nothing happens while Type is None, and FrameCounter is frozen too.
        /// A Speed of 0 or 1 steps on every call because the counter is raised before the
        /// comparison.
        /// </summary>
        public void Update(Entity entity)
        {
            if (Type != AnimationType.None)
            {
                FrameCounter++;
                // Example: with Speed 3 the frame changes on every third call.
                if (FrameCounter >= Speed)
                {   // animation counter at speed, change frame
                    FrameCounter = 0;
                    switch (Type)
                    {
                        case AnimationType.Repeat: // round and round we go
                            {
                                FrameIndex++;
                                if (FrameIndex == FrameSet.Length) { FrameIndex = 0; }
                                CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                break;
                            }
                        case AnimationType.PingPong: // reverse direction at either end
                            {
                                FrameIndex += _changeDir;
                                // The end frames are shown once per sweep. Example with 3 frames:
                                // 0, 1, 2 (flip), 1, 0 (flip), 1.
                                if (FrameIndex == FrameSet.Length - 1 || FrameIndex == 0) { _changeDir = -_changeDir; }
                                CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                break;
                            }
                        case AnimationType.Random: // random frame from the set every time
                            {
                                FrameIndex = (int)IsoEngine.GetRandom(0, FrameSet.Length);
                                CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                break;
                            }
                        case AnimationType.Once: // play once then hold last frame
                            {
                                FrameIndex++;
                                if (FrameIndex == FrameSet.Length)
                                {
                                    FrameIndex--;              // reset to last animation frame, can be used to stop and hold
                                    // Complete is raised only on this path, so a Once animation
                                    // ends holding its last frame.
                                    Type = AnimationType.None; // must be AnimationType.None so it doesn't keep repeating
                                    Complete = true;           // flag for updating parent entity
                                }
                                CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                break;
                            }
                        case AnimationType.OnceThenDie: // play once then remove the entity
                            {
                                FrameIndex++;
                                if (FrameIndex == FrameSet.Length)
                                {
                                    FrameIndex--;               // reset to last animation frame, can be used to stop and hold
                                    // Type stays OnceThenDie, so each later step adds one and
                                    // takes it back again. The last frame stays shown and
                                    // KillEntity stays true until the entity is removed.
                                    KillEntity = true; // this is checked in the engine update and handled there
                                }
                                CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                break;
                            }
                        case AnimationType.RandomRepeat: // hold on a frame for a bit then play through and repeat
                            {
                                // The dormant counter drops once per frame step, not once per
                                // tick. Example: a counter of 5 at Speed 4 holds for 20 ticks.
                                if (DormantCounter > 0)
                                { // bedtime
                                    DormantCounter--;
                                }
                                else
                                { // go! go! go!
                                    FrameIndex++;
                                    if (FrameIndex == FrameSet.Length)
                                    {
                                        FrameIndex = 0;
                                        // The cycle wraps to frame 0 first, so frame 0 is the
                                        // frame held during dormancy.
                                        DormantCounter = (int)IsoEngine.GetRandom(DormantMin, DormantMax);
                                    }
                                    CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                }
                                break;
                            }
                        case AnimationType.OnceThenSwitch: // play through then switch to this new animation type as this one ends
                            {
                                FrameIndex++;
                                if (FrameIndex == FrameSet.Length)
                                {
                                    // On the last step this instance hands over to SwitchID
                                    // without updating CurrentFrame, and FrameIndex is left one
                                    // past the end.
                                    entity.SetAnimation(SwitchID);
                                }
                                else
                                {
                                    CurrentFrame = FrameSet[FrameIndex] + FacingMultiplier * (int)entity.Facing;
                                }
                                break;
                            }
                        default: // do nothing, used to hold an animation
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// I think I added this for use in UI lists to randomise animation
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="newIndex"></param>
        public void SetCurrentFrameIndex(Entity entity, int newIndex)
        {
            // newIndex must lie within FrameSet. Resetting the counter holds the chosen frame for
            // a full Speed period.
            FrameCounter = 0;
            FrameIndex = newIndex;
            CurrentFrame = FrameSet[FrameIndex] + (FacingMultiplier * (int)entity.Facing);
        }

        /// <summary>
        /// Added this for use in UI lists so you can have a once off animation when you reveal a new item
        /// </summary>
        /// <param name="entity"></param>
        public void ForceEnd(Entity entity)
        {
            // This leaves the same state as a finished Once animation. With Type set to None,
            // Update no longer moves the frame.
            FrameIndex = FrameSet.Length - 1;
            Type = AnimationType.None;
            Complete = true;
            CurrentFrame = FrameSet[FrameIndex] + (FacingMultiplier * (int)entity.Facing);
        }

        /// <summary>
        /// Returns the frame for the facing reflected across an axis. Orientation 1 mirrors
        /// horizontally and any other value mirrors vertically. It is built from the base frame at
        /// FrameIndex, not from CurrentFrame.
        /// </summary>
        public int GetMirrorFrame(Entity entity, int orientation)
        {
            int frame = FrameSet[FrameIndex];
            // A facing outside the eight listed, such as None, falls back to East.
            EntityDirection dir = EntityDirection.East;

            if (orientation == 1)
            { // horizontal mirror  
                switch (entity.Facing)
                {
                    case EntityDirection.North: dir = EntityDirection.South; break;
                    case EntityDirection.NorthEast: dir = EntityDirection.NorthEast; break;
                    case EntityDirection.East: dir = EntityDirection.East; break;
                    case EntityDirection.SouthEast: dir = EntityDirection.NorthWest; break;
                    case EntityDirection.South: dir = EntityDirection.North; break;
                    case EntityDirection.SouthWest: dir = EntityDirection.SouthWest; break;
                    case EntityDirection.West: dir = EntityDirection.West; break;
                    case EntityDirection.NorthWest: dir = EntityDirection.SouthEast; break;
                }
            }
            else
            { // vertical mirror
                switch (entity.Facing)
                {
                    case EntityDirection.North: dir = EntityDirection.North; break;
                    case EntityDirection.NorthEast: dir = EntityDirection.SouthWest; break;
                    case EntityDirection.East: dir = EntityDirection.West; break;
                    case EntityDirection.SouthEast: dir = EntityDirection.SouthEast; break;
                    case EntityDirection.South: dir = EntityDirection.South; break;
                    case EntityDirection.SouthWest: dir = EntityDirection.NorthEast; break;
                    case EntityDirection.West: dir = EntityDirection.East; break;
                    case EntityDirection.NorthWest: dir = EntityDirection.NorthWest; break;
                }
            }

            // Example: base frame 10, FacingMultiplier 8 and a mirrored facing that casts to 3
            // give frame 34.
            frame += FacingMultiplier * (int)dir;
            return frame;
        }
    }
}
