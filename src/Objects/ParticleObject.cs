/*
 * Holds the settings for one object to be placed later: its type, animation index, position,
 * colour and solidity, plus a Delay in updates. Update counts Delay down and stops at 0, the value
 * that ParticleObjectList.GetReadyItems treats as ready.
 */
namespace Melrivik.Objects
{
    public class ParticleObject
    {
        public int Delay { get; set; }
        public string ObjectType { get; set; }
        public int AnimationIndex { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public string Colour { get; set; }
        public bool Solid { get; set; }

        public ParticleObject(int delay, string objectType, int animationIndex, int x, int y, int z, string colour, bool solid)
        {
            this.Delay = delay;
            this.ObjectType = objectType;
            this.AnimationIndex = animationIndex;
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.Colour = colour;
            this.Solid = solid;
        }

        public void Update()
        {
            if (Delay > 0) Delay--;
        }
    }
}
