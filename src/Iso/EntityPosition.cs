using System;
using Melrivik.Iso.DataDefinition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Melrivik.Iso
{
    /// <summary>
    /// A class to manage position - you can set X,Y,Z in screen space and get back a screen representation.
    /// The class keeps a record of the position in both systems.  This means that the Z axis should also
    /// be updated when the Y axis is updated (if the Z axis was intended to be part of the calculation)
    /// </summary>
    public class EntityPosition
    {
        /// <summary>
        /// X, Y and Z are world coordinates. The screen vector and rectangle are derived from them.
        /// </summary>
        private float _posX;                         // x coordinate in screen space
        private float _posY;                         // y coordinate in screen space
        private float _posZ;                         // z coordinate in screen space
        private Vector2 _screenVector;               // A calculated Vector for the entity
        private Rectangle _screenRectangle;           // A calculated rectangle for the entity based on the current frame.
        private Rectangle _overheadRectangle;         // A calculated overhead surface, what area the entity really is occupying
        /// <summary>
        /// This is public so it can be set before Initialise. The projection subtracts it, so the
        /// hotspot lands on the projected point.
        /// </summary>
        public Vector2 _hotSpot;                     // The "true location" of the entity for sorting and isometric processing, etc.

        /// <summary>
        /// A property to set our x position in screen/image space
        /// </summary>
        /// <value></value>
        public float X
        {
            get => _posX;
            set
            {
                _posX = value;
                // Each setter recomputes everything, so setting X, Y and Z in turn projects three
                // times.
                RefreshScreenProperties();
            }
        }

        /// <summary>
        /// A property to set our y position in screen/image space
        /// </summary>
        /// <value></value>
        public float Y
        {
            get => _posY;
            set
            {
                _posY = value;
                RefreshScreenProperties();
            }
        }

        /// <summary>
        /// A property to set our z position in screen/image space
        /// </summary>
        /// <value></value>
        public float Z
        {
            get => _posZ;
            set
            {
                _posZ = value;
                RefreshScreenProperties();
            }
        }

        /// <summary>
        /// A property to retreive the entities position as a Vector2
        /// </summary>
        /// <value>the entity's current position translated to screen space</value>
        public Vector2 ScreenVector => _screenVector;

        /// <summary>
        /// A property to retreive the entities position as a Rectangle
        /// </summary>
        /// <value>the entity's current position as a Rectangle - used for drawing</value>
        public Rectangle ScreenRectangle => _screenRectangle;

        /// <summary>
        /// A property to retreive the entities virtual radar position as a Rectangle
        /// </summary>
        /// <value></value>
        /// <remarks>
        /// This property could be used, for example, in a mini-map radar image.
        /// </remarks>
        public Rectangle OverheadRectangle => _overheadRectangle;

        /// <summary>
        /// A property to get the Entity's "focal point"
        /// </summary>
        /// <value></value>The origin of the rectangle in 2D screen space
        public Vector2 HotSpot
        {
            get => _hotSpot;
            set => _hotSpot = value;
        }

        /// <summary>
        /// A parameterless constructor - note: truly needs to be passed a position through Initialise for this
        /// passive class to work.  This class is in reality serves as a Data Structure/Array
        /// </summary>
        public EntityPosition()
        {
        }

        /// <summary>
        /// Consumes a new position, sets the values.  Also predefines a rectangle to use for object visibility testing
        /// and a Vector2 to use when doing optimised checks if the x or y changes in the entity.
        /// </summary>
        /// <param name="entity">The parent entity</param>
        /// <param name="position">reference to a Vector3</param>
        public void Initialise(Entity entity, Vector3 position)
        {
            // Fields are written directly, without RefreshScreenProperties, so ScreenVector and
            // the rectangle origin stay at zero until a refresh.
            _posX = position.X;
            _posY = position.Y;
            _posZ = position.Z;
            _screenVector = new Vector2(0, 0);
            // The overhead size is the footprint SizeX by SizeY, not the image size.
            _overheadRectangle = new Rectangle((int)_posX, (int)_posY, entity.SizeX, entity.SizeY);

            if (entity.Visible)
            {
                // Only the size is fixed here. Refreshes later move the rectangle but never resize
                // it.
                _screenRectangle = new Rectangle(0, 0, entity.ImageWidth, entity.ImageHeight);
            }
            else
            {
                // Invisible entities get an empty rectangle.
                _screenRectangle = new Rectangle(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Provides updating for the _screenVector and _screenRectangle it forms part of an
        /// observable coordinate system implementation for maintainance of the item's location on
        /// the screen.  This function also references atttributes of the current scene and so will not calculate
        /// correctly if a scene has not been loaded.  The _overheadRectangle is not a screen rectangle but a virtual
        /// one and so does not need to be refreshed in any way in this function.
        /// </summary>
        /// <remarks>This function should updated before each draw operation to ensure the proper positioning of the object on screen</remarks>
        public void RefreshScreenProperties()
        {
            // Without a scene, the screen vector keeps its last value, but both rectangles are
            // still moved.
            if (IsoEngine.Scene != null)
            {
                // Isometric projection: x counts 2 screen pixels per unit, y counts 1, and z lifts
                // straight up. For example, origin (400,300), position (10,20,5) and hotspot
                // (32,48) give X = 400 - 20 + 40 - 32 = 388 and Y = 300 - 10 - 20 - 5 - 48 = 217.
                _screenVector.X = (int)(IsoEngine.Scene.RenderOrigin.X - _posX * 2.0f + _posY * 2.0f - _hotSpot.X);
                _screenVector.Y = (int)(IsoEngine.Scene.RenderOrigin.Y - _posX - _posY - _posZ - _hotSpot.Y);
            }

            _screenRectangle.X = (int)_screenVector.X;
            _screenRectangle.Y = (int)_screenVector.Y;
            // The overhead rectangle follows the unprojected X and Y, truncated, and ignores Z.
            _overheadRectangle.X = (int)_posX;
            _overheadRectangle.Y = (int)_posY;
        }

        /// <summary>
        /// This overriden functon simply generates a string value based on x, y and z.
        /// </summary>
        /// <returns>a string representation of x, y and z</returns>
        public override string ToString()
        {
            // float.ToString uses the current culture, so a decimal comma can blur the ", "
            // separators.
            return string.Format("{0}, {1}, {2}", X.ToString(), Y.ToString(), Z.ToString());
        }
    }
}
