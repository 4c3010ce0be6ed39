/*
 * Holds a texture, the rectangle of it to draw and the point to draw it at; the constructor sets
 * all three together, and each can be changed later through its property.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melrivik.Objects
{
    public class PaletteIndependentTexture
    {
        public Texture2D Texture { get; set; }
        public Rectangle SourceRectangle { get; set; }
        public Vector2 Destination { get; set; }

        /// <summary>
        /// Initialises a new instance of the palette independent texture.
        /// </summary>
        public PaletteIndependentTexture(Texture2D texture, Rectangle sourceRectangle, Vector2 destination)
        {
            Texture = texture;
            SourceRectangle = sourceRectangle;
            Destination = destination;
        }
    }
}
