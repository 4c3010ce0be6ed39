/*
 * Holds one actor's game state and steers its GameObject. SetDirection forwards the actor's Speed,
 * cut when movement is slowed. SetPlayerDeadDirection walks the body to a spot near a corner of
 * the current room, then idles there. GameObject is null after construction, so it must be
 * assigned before either method is called.
 */
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Physics2D;

namespace Melrivik.Objects
{
    public class Actor
    {
        public string ID { get; set; }
        public GameObject GameObject { get; set; }
        public ActorType Type { get; set; }
        public ActorState State { get; set; }
        public int StateCounter { get; set; }
        public int FollowDoorX { get; set; }
        public int FollowDoorY { get; set; }
        public int FollowDelay { get; set; }
        public string LastRoom { get; set; }
        public int LastRoomX { get; set; }
        public int LastRoomY { get; set; }
        public float Speed { get; set; }
        public int DestinationX { get; set; }
        public int DestinationY { get; set; }

        /// <summary>
        /// Constructor for hero object
        /// </summary>
        /// <param name="ID">Maps to the hero name to allow loading and saving</param>
        /// <param name="type">Type of object</param>
        public Actor(string ID, ActorType type)
        {
            this.ID = ID;
            this.GameObject = null;
            this.Type = type;
            State = ActorState.Disabled;
            StateCounter = 0;
            FollowDoorX = 0;
            FollowDoorY = 0;
            FollowDelay = 0;
            LastRoom = string.Empty;
            LastRoomX = 0;
            LastRoomY = 0;
            Speed = 1;
            DestinationX = 0;
            DestinationY = 0;
        }

        public void SetDirection(float targetX, float targetY, bool movementSlowed, int directionCount)
        {
            // When slowed, the actor moves at a quarter of its Speed; the default Speed of 1
            // becomes 0.25.
            GameObject.SetDirection(targetX, targetY, movementSlowed ? Speed * 0.25f : Speed, directionCount);
        }

        public void SetPlayerDeadDirection(int directionCount)
        {
            // The target is chosen per axis by which half the body is in. For a room 200 wide, X =
            // 50 gives 10 and X = 150 gives 185 (200 - 15).
            int deadSpotX = GameObject.Body.X < MapManager.CurrentRoom.Size.SizeX / 2 ? 10 : MapManager.CurrentRoom.Size.SizeX - 15;
            int deadSpotY = GameObject.Body.Y < MapManager.CurrentRoom.Size.SizeY / 2 ? 10 : MapManager.CurrentRoom.Size.SizeY - 15;
            // Within 4 units of the spot, this branch stops steering and sets the idle animation,
            // facing south-east.
            if (P2D.World.GetDistanceBetweenPoints(deadSpotX, deadSpotY, GameObject.Body.X, GameObject.Body.Y) > 4.0f)
            {
                GameObject.SetDirection(deadSpotX, deadSpotY, Speed, directionCount);
                GameObject.IsoObject.SetAnimation("WALK");
            }
            else
            {
                GameObject.IsoObject.SetAnimation("DEFAULT");
                GameObject.IsoObject.Facing = EntityDirection.SouthEast;
            }
        }
    }
}
