/*
 * Initialise does all the loading in sequence. It first sets up the iso engine, then hands the
 * sorted entity definitions to a new EntityManager. It initialises sound and music before setting
 * their saved volumes, then loads the shared textures. Last, it loads the saved state, and only
 * after that turns on palette recolouring and config saving. The first Update then hands over to
 * Main.StartModule, and Draw only clears the back buffer meanwhile.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Objects;

namespace Melrivik.Modules
{
    /// <summary>
    /// Loads what the game needs once: the iso engine and its entity definitions, the sounds, the music
    /// and the textures the modules draw; then goes on to the start module.
    /// </summary>
    public class Load : ModuleBase
    {
        public override void Initialise()
        {
            var content = GraphicsManager.ContentObject;

            // Iso engine and the entity definitions of Content/Entities
            IsoEngine.Initialise(GraphicsManager.Graphics, content);

            // Only the file names come from the listing: each is stripped to its bare name and
            // passed as "Entities/name", which GetXmlResourceContent turns back into
            // Content/Entities/name.xml. Sorting ordinally gives the same definition order on
            // every file system.
            var definitions = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content", "Entities"), "*.xml")
                .OrderBy(file => file, StringComparer.Ordinal)
                .Select(file => XmlHelper.GetXmlResourceContent("Entities/" + Path.GetFileNameWithoutExtension(file)))
                .ToList();

            IsoEngine.EntityManager = new EntityManager(definitions);

            // Sound and music at the saved volumes
            SoundManager.Initialise(content);
            MusicManager.Initialise(content);
            SoundManager.SoundVolume = ConfigHelper.SoundVolume;
            MusicManager.MusicVolume = ConfigHelper.MusicVolume;

            // The textures the modules share
            MainMenu.BackgroundTop = GraphicsManager.LoadTexture("Graphics/Menus/BackgroundTop");
            // The textures go into static fields of the modules that draw them, so those modules
            // load nothing themselves.
            MainMenu.BackgroundBottom = GraphicsManager.LoadTexture("Graphics/Menus/BackgroundBottom");
            MainMenu.SoundBar = GraphicsManager.LoadTexture("Graphics/Menus/SoundBar");
            MainMenu.Palettes = GraphicsManager.LoadTexture("Graphics/Menus/Palettes");
            GameLoop.Border = GraphicsManager.LoadTexture("Graphics/HUD/Border");
            GameLoop.BorderTopVine = GraphicsManager.LoadTexture("Graphics/HUD/BorderTopVine");
            GameLoop.BorderLeftVine = GraphicsManager.LoadTexture("Graphics/HUD/BorderLeftVine");
            GameLoop.BorderRightVine = GraphicsManager.LoadTexture("Graphics/HUD/BorderRightVine");
            GameLoop.Life = GraphicsManager.LoadTexture("Graphics/HUD/Life");
            GameLoop.HudLeft = GraphicsManager.LoadTexture("Graphics/HUD/HudLeft");
            GameLoop.HudRight = GraphicsManager.LoadTexture("Graphics/HUD/HudRight");
            GameLoop.MainKeyAnimation = GraphicsManager.LoadTexture("Graphics/HUD/MainKeyAnimation");
            GameLoop.PopupBorder = GraphicsManager.LoadTexture("Graphics/HUD/PopupBorder");
            GameLoop.GameOverBorder = GraphicsManager.LoadTexture("Graphics/HUD/GameOverBorder");
            GameLoop.MapMarker = GraphicsManager.LoadTexture("Graphics/HUD/MapMarker");
            GameLoop.Shaft = GraphicsManager.LoadTexture("Graphics/HUD/Shaft");
            GameLoop.CrownStretchV = GraphicsManager.LoadTexture("Graphics/HUD/CrownStretchV");
            GameLoop.WitchHat = GraphicsManager.LoadTexture("Graphics/HUD/WitchHat");
            GameLoop.PocketUsage = GraphicsManager.LoadTexture("Graphics/HUD/PocketUsage");

            // The saved state, and from now on the settings are saved at the end
            GameHelper.LoadState(ConfigHelper.State);
            Main.EnablePaletteRecolour = true;
            Main.CanSaveConfig = true;

            base.Initialise();
        }

        public override ModuleAction Update(GameTime gameTime)
        {
            // Nothing is loaded here; the first Update after Initialise moves straight on.
            TargetModule = Main.StartModule;
            return ModuleAction.Goto;
        }

        public override void Draw(GameTime gameTime)
        {
            ClearBackBuffer();
        }
    }
}
