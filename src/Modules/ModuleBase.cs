#region File Description
//-----------------------------------------------------------------------------
// ModuleBase.cs
//
// This is the base class for all modules. A module defines a distinguishable
// section of the game; i.e. games loop, menu screen etc.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

#region Module Base
//-----------------------------------------------------------------------------
// ModuleBase																	
// Base functionality for game modules. A module defines a seperate piece of 
// game play; i.e. Menu, gameplay or credits. Normally a game runs within a 
// single module, but there may be times when more than one module is running.
//-----------------------------------------------------------------------------
namespace Melrivik.Modules
{
    public abstract class ModuleBase
    {
        // Defines the modules that make up the game

        // All modules have number greater than 4 so that they can not have the same
        // value as the MusicMode enumeration. This is so that they can be used
        // in the ChangeSettings method of the ModuleManager class.
        public enum Modules { Load = 5, MainMenu, GameLoop, ByeBye, GameOver, Completed, SubmitScore, Intro, };

        // Defines the timing (frame rate mode). Accurate is slowed to 60fps if its running too fast,
        // fast runs as fast as possible, and smooth runs as fast as possible with refreshing locked to vertical refresh
        // of the monitor.
        public enum TimingMode { Accurate = 0, Fast, Smooth };

        // The different actions that can be returned from a update.
        public enum ModuleAction { Continue = 0, Goto, Exit, };

        /// <summary>
        /// Called once per frame. When it returns Goto, TargetModule must already hold the
        /// destination.
        /// </summary>
        public abstract ModuleAction Update(GameTime gameTime);
        public abstract void Draw(GameTime gameTime);

        /// <summary>
        /// This is a reference to the XNA game base class and allows
        /// access to certain core engine objects.
        /// </summary>
        public Game GameBase { get; set; }

        /// <summary>
        /// This buffer is used as the default render target by the screen.
        /// </summary>
        public RenderTarget2D BackBuffer { get; set; }

        /// <summary>
        /// This is the module that we will change to when we move from the
        /// current module.
        /// </summary>
        public ModuleBase.Modules TargetModule { get; set; }

        /// <summary>
        /// This flags the next module change to use the transition effect.
        /// </summary>
        public bool UseTransitionEffect { get; set; }

        /// <summary>
        /// This is a reference to the XNA graphics manager object
        /// that the game is using.
        /// </summary>
        public GraphicsDeviceManager Graphics { get; set; }

        /// <summary>
        /// Defines the XNA frame rate mode accurate is slowed to 60fps if its running
        /// too fast, fast runs as fast as possible, and smooth runs as fast as possible
        /// with refreshing locked to vertical refresh of the monitor.
        /// </summary>
        public TimingMode TimeMode { get; set; }

        /// <summary>
        /// This is called when the module moves in, it should load resources, setup variables and load settings.
        /// </summary>
        public virtual void Initialise()
        {
            // Sized to the current screen dimensions. RefreshBackBuffer must be called when they
            // change. Overrides must call this, or BackBuffer stays null and the other back-buffer
            // methods fail.
            BackBuffer = new RenderTarget2D(Helper.GraphicsManager.Graphics, Helper.GraphicsManager.ScreenWidth, Helper.GraphicsManager.ScreenHeight);
        }

        /// <summary>
        /// Used to refresh the backbuffer when the screen size changes.
        /// </summary>
        public void RefreshBackBuffer()
        {
            // Requires Initialise to have run first. The old target is disposed before its
            // replacement is created, so only one exists at a time.
            BackBuffer.Dispose();
            BackBuffer = null;
            BackBuffer = new RenderTarget2D(Helper.GraphicsManager.Graphics, Helper.GraphicsManager.ScreenWidth, Helper.GraphicsManager.ScreenHeight);
        }

        /// <summary>
        /// Clear the back buffer. Must be called before the start of any new scene draw.
        /// </summary>
        public void ClearBackBuffer()
        {
            Helper.GraphicsManager.SetRenderTarget(BackBuffer);

            // Immediate sorting with point sampling. The fill is drawn through the sprite batch,
            // so Begin and End must stay paired.
            Helper.GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);

            // The fill covers FlipRectangleSource's size, not ScreenWidth/ScreenHeight, so the two
            // must agree for the whole buffer to be cleared.
            Helper.GraphicsManager.DrawRectangle(new Rectangle(0, 0, Helper.GraphicsManager.FlipRectangleSource.Width, Helper.GraphicsManager.FlipRectangleSource.Height), Color.Black);

            Helper.GraphicsManager.MainSpriteBatch.End();

            // Restores the null target so later drawing does not land in the back buffer.
            Helper.GraphicsManager.SetRenderTarget(null);
        }

        /// <summary>
        /// This sets the frame rate mode of the game.
        /// </summary>
        public void SetTimeMode(TimingMode newMode)
        {
            // GameBase and Graphics must be set before calling. An unlisted value leaves both
            // settings unchanged.
            switch (newMode)
            {
                case TimingMode.Accurate:

                    // Fix the update cycle so that it waits between updates
                    GameBase.IsFixedTimeStep = true;
                    // Fixed step with vsync off caps updates at the game's target rate without
                    // tying them to the monitor.
                    Graphics.SynchronizeWithVerticalRetrace = false;
                    break;

                case TimingMode.Fast:

                    // Make the update run as fast as possible
                    GameBase.IsFixedTimeStep = false;
                    Graphics.SynchronizeWithVerticalRetrace = false;
                    break;

                case TimingMode.Smooth:

                    // Make the update synchronise with the monitors vertical refresh rate
                    GameBase.IsFixedTimeStep = false;
                    Graphics.SynchronizeWithVerticalRetrace = true;
                    break;
            }
        }

        /// <summary>
        /// This is called when the module moves out, dispose objects and save settings.
        /// </summary>
        public virtual void Terminate()
        {
            // The null check allows Terminate on a module whose Initialise never ran. The disposed
            // buffer is not cleared to null.
            if (BackBuffer != null) { BackBuffer.Dispose();}
        }
    }
}
#endregion
