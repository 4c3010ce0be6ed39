/*
 * Runs the game loop and keeps one active module at a time. LoadContent starts the Load module.
 * Each Update runs the current module and acts on the action it returns: continue, switch to the
 * module's TargetModule, or exit. Each Draw calls the module's Draw, then layers the transition,
 * circle overlay, palette shader, screen shake, palette-independent textures and scanlines while
 * copying the module's BackBuffer to the window. After every switch, ten settle frames show a
 * black screen and skip the module. Static properties are shared switches that other code sets to
 * change this final composite.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Melrivik.Helper;
using Melrivik.Modules;
using Melrivik.Objects;

namespace Melrivik
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Main : Game
    {
        /// <summary>
        /// Created in the constructor, passed to GraphicsManager.InitialiseVideoMode, and handed to
        /// every new module in SwitchModule.
        /// </summary>
        private readonly GraphicsDeviceManager _graphics;
        
        /// <summary>
        /// Frames still to wait before the current module is updated or drawn. SwitchModule resets
        /// it to 10, and Draw paints black until it reaches 0.
        /// </summary>
        private int _moduleSettleDelay = 10;
        private ModuleBase _currentModule;

        /// <summary>
        /// Frame index of the screen-tear transition, or -1 when none is running. SwitchModule sets
        /// it to 0 and Draw advances it once per drawn frame.
        /// </summary>
        private int _transitionEffect = -1;

        public static Modules.ModuleBase.Modules StartModule { get; set; } = Modules.ModuleBase.Modules.Intro;
        public static string StartRoom { get; set; } = "001";

        public static List<PaletteIndependentTexture> PaletteIndependentTextures { get; set; } = new List<PaletteIndependentTexture>();

        /// <summary>
        /// 999 means the overlay is off. Draw also skips the overlay for any value below -140.
        /// </summary>
        public static float CircleOverlayOffset { get; set; } = 999F;
        public static bool EnablePaletteRecolour { get; set; } = false;
        public static bool CanSaveConfig { get; set; } = false;

        /// <summary>
        /// Toggled on every shaken frame so the offset swings left and right alternately.
        /// </summary>
        private bool _shakeFlip = false;

        public static bool DrawOldMovie { get; set; }
        /// <summary>
        /// Frames of screen shake left. Draw uses the count as the upper bound of the random offset
        /// and lowers it by one per frame.
        /// </summary>
        public static int DrawShake { get; set; }
        public static int UpTime { get; set; }
        /// <summary>
        /// Slow frames counted after the grace period below has run out.
        /// </summary>
        public static int FrameDropCount { get; set; }
        /// <summary>
        /// Static and never reset by SwitchModule, so the 100-frame grace period applies only to
        /// the first settled frames of the run.
        /// </summary>
        private static int _frameDropCountDelay = 100;

        public Main()
        {
            _graphics = new GraphicsDeviceManager(this);
        }

        /// <summary>
        /// -141 is below the -140 threshold Draw checks, so the overlay is not drawn at all.
        /// </summary>
        public static void SetCircleOverlayMaxOut()
        {
            CircleOverlayOffset = -141;
        }

        /// <summary>
        /// At 135 the left bar covers x 0 to 240 and the right bar starts at 375 - 135 = 240 with
        /// width 240, so the two bars black out the whole area.
        /// </summary>
        public static void SetCircleOverlayMaxIn()
        {
            CircleOverlayOffset = 135;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            ConfigHelper.Initialise();
            GraphicsManager.InitialiseVideoMode(_graphics, Window);
            GameVariation.Initialise();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            GraphicsManager.Initialise(this);
            // _currentModule is still null here, so SwitchModule stops no music and terminates
            // nothing.
            SwitchModule(Modules.ModuleBase.Modules.Load);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Nothing is written unless other code has set CanSaveConfig to true.
            if (!CanSaveConfig)
                return;

            ConfigHelper.WindowLeft = Window.Position.X;
            ConfigHelper.WindowTop = Window.Position.Y;
            ConfigHelper.SoundVolume = SoundManager.SoundVolume;
            ConfigHelper.MusicVolume = MusicManager.MusicVolume;
            ConfigHelper.State = GameHelper.SaveState();
            
            ConfigHelper.SaveSettings();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // While settling, the module is not updated and its action is not read, but UpTime
            // still advances.
            if (_moduleSettleDelay > 0)
            {
                _moduleSettleDelay--;
            }
            else
            {
                if (_frameDropCountDelay > 0)
                {
                    _frameDropCountDelay--;
                }

                // A slow frame resets the elapsed time and skips the module entirely. Draw also
                // skips slow frames, so the game neither updates nor draws it.
                if (gameTime.IsRunningSlowly)
                {
                    ResetElapsedTime();

                    if (_frameDropCountDelay == 0)
                        FrameDropCount++;
                }
                else
                {
                    // The module updates before the sounds are refreshed, and the action it
                    // returns decides what follows.
                    var moduleAction = _currentModule.Update(gameTime);

                    SoundManager.Refresh();
            
                    switch (moduleAction)
                    {
                        case ModuleBase.ModuleAction.Continue:
                            // base.Update runs only on Continue, so components are not updated on
                            // a frame that switches modules or exits.
                            base.Update(gameTime);
                            break;
                        case ModuleBase.ModuleAction.Goto:
                            // TargetModule and UseTransitionEffect are read from the outgoing
                            // module before SwitchModule terminates it.
                            SwitchModule(_currentModule.TargetModule, _currentModule.UseTransitionEffect);
                            break;
                        case ModuleBase.ModuleAction.Exit:
                            Exit();
                            break;
                    }
                }
            }

            UpTime++;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // During the settle delay, draw a black window-sized rectangle straight to the back
            // buffer and return before the module is touched.
            if (_moduleSettleDelay > 0)
            {
                GraphicsManager.SetRenderTarget(null);
                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);
                GraphicsManager.DrawRectangle(new Rectangle(0, 0, GraphicsManager.FlipRectangleDestination.Width, GraphicsManager.FlipRectangleDestination.Height), Color.Black);
                GraphicsManager.MainSpriteBatch.End();
                return;
            }

            if (gameTime.IsRunningSlowly)
                return;

            _currentModule.Draw(gameTime);

            var smoothing = SamplerState.PointClamp;
            if (ConfigHelper.DrawSmooth)
                smoothing = SamplerState.LinearWrap;

            // The tear halves are drawn before the render target is reset, so they go to whatever
            // target the module's Draw left active. Each frame they move 12 px further out: on
            // frame 0 they sit at x 0 and 230, on frame 19 at -228 and 458. After 20 frames the
            // index returns to -1.
            if (_transitionEffect > -1)
            {
                GraphicsManager.MainSpriteBatch.Begin();
                GraphicsManager.Draw(GraphicsManager.ScreenTearLeft, new Vector2(-_transitionEffect * 12, 0), Color.White);
                GraphicsManager.Draw(GraphicsManager.ScreenTearRight, new Vector2(230 + _transitionEffect * 12, 0), Color.White);
                GraphicsManager.MainSpriteBatch.End();

                _transitionEffect++;
                if (_transitionEffect == 20)
                    _transitionEffect = -1;
            }

            // The overlay frames a square of side 270 - 2 * offset at (105 + offset, offset) with
            // black bars. For offset 50 the side bars are 155 wide and the top and bottom bars are
            // 170 wide and 50 high. That leaves a 170-pixel square at (155, 50) for the circle
            // texture.
            if (CircleOverlayOffset != 999F && CircleOverlayOffset >= -140F)
            {
                GraphicsManager.MainSpriteBatch.Begin();

                // Below -105 the side bars would have negative width. Between -140 and -105 only
                // the circle is drawn, spreading past the edges.
                if (CircleOverlayOffset >= -105)
                {
                    GraphicsManager.DrawRectangle(new Rectangle(0, 0, 105 + (int)CircleOverlayOffset, 270), Color.Black);
                    GraphicsManager.DrawRectangle(new Rectangle(375 - (int)CircleOverlayOffset, 0, 105 + (int)CircleOverlayOffset, 270), Color.Black);
                }

                // The top and bottom bars are only needed once the square is shorter than the full
                // 270 height.
                if (CircleOverlayOffset >= 0)
                {
                    GraphicsManager.DrawRectangle(new Rectangle(105 + (int)CircleOverlayOffset, 0, 270 - (int)CircleOverlayOffset * 2, (int)CircleOverlayOffset), Color.Black);
                    GraphicsManager.DrawRectangle(new Rectangle(105 + (int)CircleOverlayOffset, 270 - (int)CircleOverlayOffset, 270 - (int)CircleOverlayOffset * 2, (int)CircleOverlayOffset), Color.Black);
                }

                GraphicsManager.Draw(GraphicsManager.CircleOverlay, new Rectangle(0, 0, 270, 270), new Rectangle(105 + (int)CircleOverlayOffset, (int)CircleOverlayOffset, 270 - (int)CircleOverlayOffset * 2, 270 - (int)CircleOverlayOffset * 2), Color.White);
                GraphicsManager.MainSpriteBatch.End();
            }

            GraphicsManager.SetRenderTarget(null);

            // The plain batch is used when the Original palette is chosen, no lookup texture is
            // loaded, or recolouring is switched off. Otherwise the palette-swap effect is applied
            // while the BackBuffer is copied.
            if (ConfigHelper.Palette == ConfigHelper.TilePaletteType.Original || 
                GraphicsManager.PaletteLookup == null ||
                !EnablePaletteRecolour)
            {
                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, smoothing, DepthStencilState.Default, RasterizerState.CullNone);
            }
            else
            {
                GraphicsManager.EffectPaletteSwap.Parameters["palette"].SetValue(GraphicsManager.PaletteLookup);
                // palette_count is the lookup texture's height, and palette_index is the numeric
                // value of the chosen palette setting.
                GraphicsManager.EffectPaletteSwap.Parameters["palette_count"].SetValue(GraphicsManager.PaletteLookup.Height);
                GraphicsManager.EffectPaletteSwap.Parameters["palette_index"].SetValue((int)ConfigHelper.Palette);

                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, smoothing, DepthStencilState.Default, RasterizerState.CullNone, GraphicsManager.EffectPaletteSwap);
            }

            // With more than 10 frames left, the offset is 10 plus a random value between 10 and
            // the count. For example, at 15 it is 10 plus a value drawn between 10 and 15. Below
            // that, the random value is drawn between 0 and the count.
            if (DrawShake > 0)
            {
                var deltaX = 0;
                if (DrawShake > 10)
                    deltaX = 10 + GameHelper.GetRandomInt(10, DrawShake);
                else
                    deltaX = GameHelper.GetRandomInt(0, DrawShake);

                _shakeFlip = !_shakeFlip;

                var offsetX = deltaX;

                if (_shakeFlip)
                    offsetX = -offsetX;

                var shakeRectangle = new Rectangle(offsetX, 0, GraphicsManager.FlipRectangleDestination.Width, GraphicsManager.FlipRectangleDestination.Height);
                // Only the horizontal position moves. The count drops after use, so a value of N
                // shakes for N frames.
                GraphicsManager.MainSpriteBatch.Draw(_currentModule.BackBuffer, shakeRectangle, GraphicsManager.FlipRectangleSource, Color.White);
                DrawShake--;
            }
            else
            {
                GraphicsManager.MainSpriteBatch.Draw(_currentModule.BackBuffer, GraphicsManager.FlipRectangleDestination, GraphicsManager.FlipRectangleSource, Color.White);
            }

            GraphicsManager.MainSpriteBatch.End();

            // These are drawn in their own batches after the palette batch has ended, so the
            // palette effect never applies to them. Their coordinates are scaled from screen size
            // to window size: a 480-wide screen shown 1440 wide gives scaleX 3, so x 10 becomes
            // 30.
            if (PaletteIndependentTextures.Count > 0)
            {
                var scaleX = (float)GraphicsManager.FlipRectangleDestination.Width / GraphicsManager.ScreenWidth;
                var scaleY = (float)GraphicsManager.FlipRectangleDestination.Height / GraphicsManager.ScreenHeight;

                foreach (var piTexture in PaletteIndependentTextures)
                {
                    GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, smoothing, DepthStencilState.Default, RasterizerState.CullNone);
                    GraphicsManager.Draw(MainMenu.Palettes, piTexture.SourceRectangle, new Rectangle((int)(piTexture.Destination.X * scaleX), (int)(piTexture.Destination.Y * scaleY), (int)(piTexture.SourceRectangle.Width * scaleX), (int)(piTexture.SourceRectangle.Height * scaleY)), Color.White);
                    GraphicsManager.MainSpriteBatch.End();
                }
            }

            // Drawn last over everything. At 1080 or more, each 4-row group darkens rows 0 and 2
            // by 0.2 and row 3 by 0.5. At exactly 810, each 3-row group darkens row 0 by 0.2 and
            // row 2 by 0.4. Any other height darkens every second row by 0.2.
            if (ConfigHelper.DrawScanlines)
            {
                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

                if (GraphicsManager.FlipRectangleDestination.Height >= 1080)
                {
                    for (var i = 0; i < GraphicsManager.FlipRectangleDestination.Height; i += 4)
                    {
                        GraphicsManager.DrawRectangle(new Rectangle(0, i, GraphicsManager.FlipRectangleDestination.Width, 1), Color.Black * 0.2f);
                        GraphicsManager.DrawRectangle(new Rectangle(0, i + 2, GraphicsManager.FlipRectangleDestination.Width, 1), Color.Black * 0.2f);
                        GraphicsManager.DrawRectangle(new Rectangle(0, i + 3, GraphicsManager.FlipRectangleDestination.Width, 1), Color.Black * 0.5f);
                    }
                }
                else if (GraphicsManager.FlipRectangleDestination.Height == 810)
                {
                    for (var i = 0; i < GraphicsManager.FlipRectangleDestination.Height; i += 3)
                    {
                        GraphicsManager.DrawRectangle(new Rectangle(0, i, GraphicsManager.FlipRectangleDestination.Width, 1), Color.Black * 0.2f);
                        GraphicsManager.DrawRectangle(new Rectangle(0, i + 2, GraphicsManager.FlipRectangleDestination.Width, 1), Color.Black * 0.4f);
                    }
                }
                else
                {
                    for (var i = 0; i < GraphicsManager.FlipRectangleDestination.Height; i += 2)
                    {
                        GraphicsManager.DrawRectangle(new Rectangle(0, i, GraphicsManager.FlipRectangleDestination.Width, 1), Color.Black * 0.2f);
                    }
                }

                GraphicsManager.MainSpriteBatch.End();
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// The outgoing module's music and sounds are stopped and reset before it is terminated, so
        /// nothing carries over into the new module.
        /// </summary>
        private void SwitchModule(Modules.ModuleBase.Modules newModule, bool transitionEffect = false)
        {
            if (_currentModule != null)
            {
                MusicManager.StopSong();
                SoundManager.ResetSounds();

                _currentModule.Terminate();
            }

            switch (newModule)
            {
                case Modules.ModuleBase.Modules.Load:
                    _currentModule = new Load();
                    break;
                case Modules.ModuleBase.Modules.MainMenu:
                    _currentModule = new MainMenu();
                    break;
                case Modules.ModuleBase.Modules.GameLoop:
                    _currentModule = new GameLoop();
                    break;
                case Modules.ModuleBase.Modules.ByeBye:
                    _currentModule = new ByeBye();
                    break;
                case Modules.ModuleBase.Modules.GameOver:
                    _currentModule = new GameOver();
                    break;
                case Modules.ModuleBase.Modules.Completed:
                    _currentModule = new Completed();
                    break;
                case Modules.ModuleBase.Modules.SubmitScore:
                    _currentModule = new SubmitScore();
                    break;
                case Modules.ModuleBase.Modules.Intro:
                    _currentModule = new Intro();
                    break;
            }

            if (transitionEffect)
                _transitionEffect = 0;

            // Every new module starts with the circle overlay hidden. Any module that wants it
            // must set the offset itself.
            SetCircleOverlayMaxOut();
            
            // Initialise is called last, so the new module already has the device manager, the
            // game reference and Accurate timing when it runs.
            _moduleSettleDelay = 10;
            _currentModule.Graphics = _graphics;
            _currentModule.GameBase = this;
            _currentModule.SetTimeMode(ModuleBase.TimingMode.Accurate);
            _currentModule.Initialise();
        }
    }
}
