/*
 * Keeps the renderer's shared state in static members, so every module reaches the same device,
 * content manager, scene and effects. Initialise must run once a graphics device exists. It loads
 * all seven effects and builds both render targets from the view size at that moment, so changing
 * ViewWidth or ViewHeight later does not resize them. GetFacing and GetFacingVector are inverses:
 * each vector GetFacingVector returns comes back as the same facing from GetFacing with eight
 * directions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Melrivik.Iso
{
    /// <summary>
    /// The isometric renderer's shared state: device, content, scene, buffers, switches and effects.
    /// </summary>
    public static class IsoEngine
    {
        #region Constants

        /// <summary>
        /// Effect parameters are looked up by name, so these strings must match the sampler names
        /// declared in the effect sources.
        /// </summary>
        public const string EffectParam_MaskTexture = "mask";
        public const string EffectParam_ShadowTexture = "shadow";

        #endregion

        #region Variables

        private static readonly Random _random = new Random();

        #endregion

        #region Properties

        public static GraphicsDevice Graphics { get; set; }
        public static ContentManager ContentInstance { get; set; }
        public static EntityManager EntityManager { get; set; }
        public static Scene Scene { get; set; }

        /// <summary>
        /// The rendered scene.
        /// </summary>
        public static RenderTarget2D Surface { get; set; }

        /// <summary>
        /// The background layer, rendered once per scene when drawing is optimised.
        /// </summary>
        public static RenderTarget2D BackgroundBuffer { get; set; }

        /// <summary>
        /// Initialise sizes Surface and BackgroundBuffer from these values, so set them before it
        /// runs.
        /// </summary>
        public static int ViewWidth { get; set; } = 480;
        public static int ViewHeight { get; set; } = 270;
        public static Color SceneBackgroundColour { get; set; } = Color.Black;

        public static bool OptimisedDraw { get; set; } = true;
        public static bool DrawBackground { get; set; } = true;
        public static bool DrawScenary { get; set; } = true;
        public static bool DrawObjects { get; set; } = true;
        public static bool DrawLayerHighlights { get; set; } = false;
        public static int DrawFrameSkip { get; set; } = 0;
        public static bool EnableShadows { get; set; } = true;

        public static Effect ColourSwap { get; private set; }
        public static Effect MonochromeRender { get; private set; }
        public static Effect WhiteOutRender { get; private set; }
        public static Effect MaskCreate { get; private set; }
        public static Effect ShadowRender { get; private set; }
        public static Effect EntityRender { get; private set; }
        public static Effect EntityRenderNoShadow { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets up the device, content, render effects, buffers and an empty scene.
        /// </summary>
        public static void Initialise(GraphicsDevice graphics, ContentManager content)
        {
            // Graphics has to be set first because CreateRenderTarget below builds its targets on
            // it.
            Graphics = graphics;
            ContentInstance = content;

            ColourSwap = content.Load<Effect>("Effects/ColourSwap");
            MonochromeRender = content.Load<Effect>("Effects/Monochrome");
            WhiteOutRender = content.Load<Effect>("Effects/WhiteOut");
            MaskCreate = content.Load<Effect>("Effects/MaskCreate");
            ShadowRender = content.Load<Effect>("Effects/ShadowRender");
            EntityRender = content.Load<Effect>("Effects/EntityRender");
            EntityRenderNoShadow = content.Load<Effect>("Effects/EntityRenderNoShadow");

            Surface = CreateRenderTarget(ViewWidth, ViewHeight);
            BackgroundBuffer = CreateRenderTarget(ViewWidth, ViewHeight);
            Scene = new Scene();
        }

        public static RenderTarget2D CreateRenderTarget(int width, int height)
        {
            // Math.Max keeps each side at least 1, so a requested 0 by 270 target becomes 1 by 270
            // instead of failing.
            return new RenderTarget2D(Graphics, Math.Max(width, 1), Math.Max(height, 1));
        }

        /// <summary>
        /// A number from min up to (not including) max.
        /// </summary>
        public static float GetRandom(float min, float max)
        {
            // NextDouble lies in [0, 1), so GetRandom(2, 6) with 0.5 gives 2 + 0.5 × 4 = 4 and
            // never returns 6. If min is above max, the range is reversed.
            return min + (float)_random.NextDouble() * (max - min);
        }

        /// <summary>
        /// The facing for a movement in world space: +X is north west, +Y north east on screen.
        /// With 4 directions only the diagonals are used; no movement keeps the current facing.
        /// </summary>
        public static EntityDirection GetFacing(float speedX, float speedY, EntityDirection current, int directionCount)
        {
            // This check comes first so that a standing entity keeps its facing rather than taking
            // the Atan2 result for (0, 0).
            if (speedX == 0 && speedY == 0)
                return current;

            if (directionCount == 4)
            {
                // Ties go to the X axis, so (2, -2) gives NorthWest, not SouthWest.
                if (Math.Abs(speedX) >= Math.Abs(speedY))
                    return speedX > 0 ? EntityDirection.NorthWest : EntityDirection.SouthEast;

                return speedY > 0 ? EntityDirection.NorthEast : EntityDirection.SouthWest;
            }

            // Eight sectors of 45 degrees, starting at +X
            var sector = (int)Math.Round(Math.Atan2(speedY, speedX) / (Math.PI / 4));

            // Atan2 lies in -π..π, so sector runs from -4 to 4. Adding 8 maps the negative sectors
            // onto 4..7, and both -4 and 4 map onto SouthEast. For example, (0, -1) gives sector
            // -2 and case 6, SouthWest, while (-1, 1) gives 3π/4, sector 3, East.
            switch ((sector + 8) % 8)
            {
                case 0: return EntityDirection.NorthWest;
                case 1: return EntityDirection.North;
                case 2: return EntityDirection.NorthEast;
                case 3: return EntityDirection.East;
                case 4: return EntityDirection.SouthEast;
                case 5: return EntityDirection.South;
                case 6: return EntityDirection.SouthWest;
                default: return EntityDirection.West;
            }
        }

        /// <summary>
        /// The world space movement that a facing points along (not normalised).
        /// </summary>
        public static Vector2 GetFacingVector(EntityDirection facing)
        {
            // Diagonal facings such as North (1, 1) have a length of about 1.41, against 1 for
            // NorthWest (1, 0).
            switch (facing)
            {
                case EntityDirection.NorthWest: return new Vector2(1, 0);
                case EntityDirection.North: return new Vector2(1, 1);
                case EntityDirection.NorthEast: return new Vector2(0, 1);
                case EntityDirection.East: return new Vector2(-1, 1);
                case EntityDirection.SouthEast: return new Vector2(-1, 0);
                case EntityDirection.South: return new Vector2(-1, -1);
                case EntityDirection.SouthWest: return new Vector2(0, -1);
                case EntityDirection.West: return new Vector2(1, -1);
                default: return Vector2.Zero;
            }
        }

        #endregion
    }
}
