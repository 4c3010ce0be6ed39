using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Iso;
using Melrivik.Objects;
using Melrivik.Stubs;

namespace Melrivik.Helper
{
    /// <summary>
    /// The screen: video mode, sprite batch, drawing helpers, colours, fonts, effects and shared textures.
    /// Everything is drawn to a 480x270 back buffer that is stretched to the window.
    /// </summary>
    public static class GraphicsManager
    {
        /// <summary>
        /// Text alignment about the x position given to DrawText.
        /// </summary>
        public enum Alignment
        {
            Left,
            Centre,
            Right
        }

        #region Constants

        public const int ScreenWidth = 480;
        public const int ScreenHeight = 270;

        #endregion

        #region Variables

        /// <summary>
        /// The 16 colours: RoomTheme's order (Blank, Blue, Red, Magenta, Green, Cyan, Yellow, White), then their bright variants.
        /// </summary>
        private static readonly Color[] _colours =
        {
            new Color(0, 0, 0), new Color(0, 0, 215), new Color(215, 0, 0), new Color(215, 0, 215),
            new Color(0, 215, 0), new Color(0, 215, 215), new Color(215, 215, 0), new Color(215, 215, 215),
            new Color(0, 0, 0), new Color(0, 0, 255), new Color(255, 0, 0), new Color(255, 0, 255),
            new Color(0, 255, 0), new Color(0, 255, 255), new Color(255, 255, 0), new Color(255, 255, 255)
        };

        private static readonly Dictionary<Font, SpriteFont> _fonts = new Dictionary<Font, SpriteFont>();
        private static Texture2D _pixel;

        #endregion

        #region Properties

        public static GraphicsDevice Graphics { get; private set; }
        public static SpriteBatch MainSpriteBatch { get; private set; }
        public static ContentManager ContentObject { get; private set; }

        /// <summary>
        /// The back buffer's area.
        /// </summary>
        public static Rectangle FlipRectangleSource { get; private set; } = new Rectangle(0, 0, ScreenWidth, ScreenHeight);

        /// <summary>
        /// The window's area that the back buffer is stretched to.
        /// </summary>
        public static Rectangle FlipRectangleDestination { get; private set; } = new Rectangle(0, 0, ScreenWidth * 2, ScreenHeight * 2);

        public static Effect EffectMonochrome { get; private set; }
        public static Effect EffectMonochromeKeepGrey { get; private set; }
        public static Effect EffectBlackOutline { get; private set; }
        public static Effect EffectPaletteSwap { get; private set; }

        public static Texture2D CircleOverlay { get; private set; }
        public static Texture2D ScreenTearLeft { get; private set; }
        public static Texture2D ScreenTearRight { get; private set; }
        public static Texture2D ScreenStipple { get; private set; }
        public static Texture2D Message { get; private set; }
        public static Texture2D BossMode { get; private set; }
        public static Texture2D BossModeCode { get; private set; }

        /// <summary>
        /// 16 colours a row: row 0 the original colours, each further row a palette.
        /// </summary>
        public static Texture2D PaletteLookup { get; private set; }

        #endregion

        #region Initialisation

        /// <summary>
        /// Sizes the window to the largest whole multiple of the back buffer that the display holds, and places it.
        /// </summary>
        public static void InitialiseVideoMode(GraphicsDeviceManager graphics, GameWindow window)
        {
            var display = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode;
            var scale = Math.Max(1, Math.Min((display.Width - 1) / ScreenWidth, (display.Height - 1) / ScreenHeight));

            FlipRectangleDestination = new Rectangle(0, 0, ScreenWidth * scale, ScreenHeight * scale);

            graphics.PreferredBackBufferWidth = FlipRectangleDestination.Width;
            graphics.PreferredBackBufferHeight = FlipRectangleDestination.Height;
            graphics.ApplyChanges();

            window.Title = "Melrivik's Mansion";

            if (ConfigHelper.WindowLeft >= 0 && ConfigHelper.WindowTop >= 0)
                window.Position = new Point(ConfigHelper.WindowLeft, ConfigHelper.WindowTop);
        }

        /// <summary>
        /// Creates the sprite batch and the content loader, and loads the fonts, effects and screen textures.
        /// </summary>
        public static void Initialise(Game game)
        {
            Graphics = game.GraphicsDevice;
            MainSpriteBatch = new SpriteBatch(Graphics);
            ContentObject = new RawContentManager(game.Services, "Content");
            game.Content = ContentObject;

            _pixel = new Texture2D(Graphics, 1, 1);
            _pixel.SetData(new[] { Color.White });

            foreach (Font font in Enum.GetValues(typeof(Font)))
                _fonts[font] = ContentObject.Load<SpriteFont>("Fonts/" + font);

            EffectMonochrome = ContentObject.Load<Effect>("Effects/Monochrome");
            EffectMonochromeKeepGrey = ContentObject.Load<Effect>("Effects/MonochromeKeepGrey");
            EffectBlackOutline = ContentObject.Load<Effect>("Effects/BlackOutline");
            EffectPaletteSwap = ContentObject.Load<Effect>("Effects/PaletteSwap");

            CircleOverlay = LoadTexture("Graphics/Screen/CircleOverlay");
            ScreenTearLeft = LoadTexture("Graphics/Screen/ScreenTearLeft");
            ScreenTearRight = LoadTexture("Graphics/Screen/ScreenTearRight");
            ScreenStipple = LoadTexture("Graphics/Screen/ScreenStipple");
            Message = LoadTexture("Graphics/Screen/Message");
            BossMode = LoadTexture("Graphics/Screen/BossMode");
            BossModeCode = LoadTexture("Graphics/Screen/BossModeCode");
            PaletteLookup = LoadTexture("Graphics/Screen/PaletteLookup");
        }

        public static Texture2D LoadTexture(string name)
        {
            return ContentObject.Load<Texture2D>(name);
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws to the target (null: the window), starting from black.
        /// </summary>
        public static void SetRenderTarget(RenderTarget2D target)
        {
            Graphics.SetRenderTarget(target);
            Graphics.Clear(Color.Black);
        }

        public static void Draw(Texture2D texture, Vector2 position, Color colour)
        {
            MainSpriteBatch.Draw(texture, position, colour);
        }

        public static void Draw(Texture2D texture, Rectangle source, Vector2 position, Color colour)
        {
            MainSpriteBatch.Draw(texture, position, source, colour);
        }

        public static void Draw(Texture2D texture, Rectangle source, Rectangle destination, Color colour)
        {
            MainSpriteBatch.Draw(texture, destination, source, colour);
        }

        public static void DrawRectangle(Rectangle area, Color colour)
        {
            MainSpriteBatch.Draw(_pixel, area, colour);
        }

        /// <summary>
        /// Draws text with its top at y, aligned about x; a shadow above 0 draws a black copy that far below and right.
        /// </summary>
        public static void DrawText(Font font, int x, int y, string text, Alignment alignment, Color colour, int shadow = 0)
        {
            var width = (int)MeasureString(font, text).X;
            var left = alignment == Alignment.Left ? x : alignment == Alignment.Centre ? x - width / 2 : x - width;

            if (shadow > 0)
                MainSpriteBatch.DrawString(_fonts[font], text, new Vector2(left + shadow, y + shadow), Color.Black);

            MainSpriteBatch.DrawString(_fonts[font], text, new Vector2(left, y), colour);
        }

        public static Vector2 MeasureString(Font font, string text)
        {
            return _fonts[font].MeasureString(text);
        }

        #endregion

        #region Colours

        /// <summary>
        /// One of the 16 colours (0-7 RoomTheme's, 8-15 their bright variants).
        /// </summary>
        public static Color GetColour(int index)
        {
            return _colours[index];
        }

        /// <summary>
        /// Recolours an entity's coloured pixels to one of the 16 colours.
        /// </summary>
        public static void SetColourSwap(Entity entity, int colour)
        {
            var value = GetColour(colour);

            entity.ColourSwapIndex = colour;
            entity.ColourSwapR = value.R / 255f;
            entity.ColourSwapG = value.G / 255f;
            entity.ColourSwapB = value.B / 255f;
        }

        public static void SetColourSwap(GameObject gameObject, int colour)
        {
            gameObject.Colour = colour;
            SetColourSwap(gameObject.IsoObject, colour);
        }

        #endregion
    }
}
