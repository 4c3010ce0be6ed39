/*
 * Holds one global physics engine, and Initialise replaces it with a new engine using the given
 * gravity.
 */
namespace Melrivik.Physics2D
{
    public static class P2D
    {
        public static P2DEngine World { get; set; }

        public static void Initialise(float gravity)
        {
            World = new P2DEngine
            {
                Gravity = gravity
            };
        }
    }
}
