// STAND-IN for MonoGame's content pipeline (the dotnet-mgcb content builder and its .xnb files).
// That builder can't run on this machine (its texture importer needs an x64-only FreeImage, its
// effect compiler Wine and Windows' shader compiler), so this ContentManager reads the raw files of
// the Content folder instead: PNG textures, PNG glyph sheets as fonts, WAV sounds, OGG songs and
// GLSL pixel shaders, which it packs into MonoGame's effect format (see MgfxWriter).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Melrivik.Stubs
{
    public class RawContentManager : ContentManager
    {
        /// <summary>
        /// A glyph sheet holds the characters from space to '~' in 16 columns and 6 rows of equal cells.
        /// </summary>
        private const int GlyphColumns = 16;
        private const int GlyphRows = 6;

        private readonly Dictionary<string, object> _assets = new Dictionary<string, object>();

        public RawContentManager(IServiceProvider services, string rootDirectory) : base(services, rootDirectory)
        {
        }

        private GraphicsDevice Device => ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;

        /// <summary>
        /// Loads an asset once and hands out the same instance afterwards.
        /// </summary>
        public override T Load<T>(string assetName)
        {
            if (!_assets.TryGetValue(assetName, out var asset))
            {
                asset = Read(typeof(T), assetName);
                _assets[assetName] = asset;
            }

            return (T)asset;
        }

        private string PathOf(string assetName, string extension)
        {
            var path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName + extension);

            if (!File.Exists(path))
                throw new ContentLoadException($"Content file {path} not found");

            return path;
        }

        private object Read(Type type, string assetName)
        {
            if (type == typeof(Texture2D))
                return ReadTexture(PathOf(assetName, ".png"));

            if (type == typeof(SpriteFont))
                return ReadFont(PathOf(assetName, ".png"));

            if (type == typeof(SoundEffect))
                return SoundEffect.FromFile(PathOf(assetName, ".wav"));

            if (type == typeof(Song))
                return Song.FromUri(assetName, new Uri(PathOf(assetName, ".ogg")));

            if (type == typeof(Effect))
                return new Effect(Device, MgfxWriter.Pack(File.ReadAllText(PathOf(assetName, ".glsl"))));

            throw new ContentLoadException($"Content type {type.Name} is not supported ({assetName})");
        }

        /// <summary>
        /// A PNG with its colours premultiplied by alpha, as the content builder would have stored it.
        /// </summary>
        private Texture2D ReadTexture(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var texture = Texture2D.FromStream(Device, stream);
                var pixels = new Color[texture.Width * texture.Height];
                texture.GetData(pixels);

                for (var i = 0; i < pixels.Length; i++)
                    pixels[i] = Color.FromNonPremultiplied(pixels[i].R, pixels[i].G, pixels[i].B, pixels[i].A);

                texture.SetData(pixels);
                return texture;
            }
        }

        private SpriteFont ReadFont(string path)
        {
            var texture = ReadTexture(path);
            var width = texture.Width / GlyphColumns;
            var height = texture.Height / GlyphRows;

            var bounds = new List<Rectangle>();
            var cropping = new List<Rectangle>();
            var characters = new List<char>();
            var kerning = new List<Vector3>();

            for (var c = ' '; c <= '~'; c++)
            {
                var index = c - ' ';
                bounds.Add(new Rectangle(index % GlyphColumns * width, index / GlyphColumns * height, width, height));
                cropping.Add(new Rectangle(0, 0, width, height));
                characters.Add(c);
                kerning.Add(new Vector3(0, width, 0));
            }

            return new SpriteFont(texture, bounds, cropping, characters, height, 0, kerning, '?');
        }
    }
}
