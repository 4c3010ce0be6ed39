using System.Collections.Generic;
using System.Xml;
using Melrivik.Iso.DataDefinition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Melrivik.Iso
{
    /// <summary>
    ///  A central class for functions relating to entities, Holds lists of frames and definitions for entities.
    /// </summary>
    public class EntityManager : IEntityManager
    {
        /// <summary>
        /// Category names in first-seen order, each listed once even when several files share it.
        /// </summary>
        private readonly List<string> _entityCategories; // list of categories - eg EntityTypes from the game_dat.xml file in the Data folder
        private readonly List<string> _entityTypes; // list of entity type string definitions retrieved from the data file.
        /// <summary>
        /// Keyed by the bare entity ID with no category prefix, so an ID must be unique across
        /// every file and category.
        /// </summary>
        private readonly Dictionary<string, DefEntityType> _entityDefinitionList; // entity type definitions retrieved from the data file, keyed by ID.
        /// <summary>
        /// These four dictionaries share keys of the form "&lt;type ID&gt;_&lt;n&gt;", where n
        /// counts registered frames from 0. A key present in one shadow dictionary is present in
        /// the other.
        /// </summary>
        private readonly Dictionary<string, RenderTarget2D> _baseImageList; // List of frame images.
        private readonly Dictionary<string, RenderTarget2D> _baseMaskList; // List of associated frame masks.
        private readonly Dictionary<string, RenderTarget2D> _baseShadowList; // List of associated frame shadows.
        private readonly Dictionary<string, RenderTarget2D> _baseShadowMaskList; // List of associated frame shadow masks.

        /// <summary>
        ///  A function returning the number of entity definitions registered.
        /// </summary>
        /// <returns>the number of registered definitions</returns>
        public int EntityDefinitionCount => _entityDefinitionList.Count;

        /// <summary>
        /// A reference to the EntityCategories list
        /// </summary>
        /// <returns>the list of Entity Categories like EntityTypes from the game_dat.xml file in the Data folder</returns>
        public List<string> EntityCategories => _entityCategories;

        /// <summary>
        ///  A reference to the EntityTypes list
        /// </summary>
        /// <returns>the list of valid string definitions for entities</returns>
        public List<string> EntityTypes => _entityTypes;

        /// <summary>
        ///  A reference to the EntityDefinitionList
        /// </summary>
        /// <returns>the list of registered Entity Definitions</returns>
        public Dictionary<string, DefEntityType> EntityDefinitionList => _entityDefinitionList;

        /// <summary>
        ///  A reference to the BaseImageList
        /// </summary>
        /// <returns>the list of registered entity type images</returns>
        public Dictionary<string, RenderTarget2D> BaseImageList => _baseImageList;

        /// <summary>
        ///  A reference to the BaseMaskList
        /// </summary>
        /// <returns>the list of registered entity type masks</returns>
        public Dictionary<string, RenderTarget2D> BaseMaskList => _baseMaskList;

        /// <summary>
        ///  A reference to the BaseShadowList
        /// </summary>
        /// <returns>the list of registered entity type shadow sprites</returns>
        /// <remarks>
        /// Shadow images were added as a separate concern for future optimisation of drawing. It's fairly safe to
        /// assume all types of sprite can have the same shadow.
        /// </remarks>
        public Dictionary<string, RenderTarget2D> BaseShadowList => _baseShadowList;

        /// <summary>
        ///  A reference to the BaseShadowMaskList
        /// </summary>
        /// <returns>the list of registered entity type masks for the shadows</returns>
        public Dictionary<string, RenderTarget2D> BaseShadowMaskList => _baseShadowMaskList;

        /// <summary>
        ///  Constructor.  The parameter xmlFiles holds a collection of xml documents to be consumed.
        ///  Also initialises the core variables
        /// </summary>
        /// <param name="xmlFiles">References a List containing the xml representations of all the .def xml files</param>
        public EntityManager(List<XmlDocument> xmlFiles)
        {
            _entityCategories = new List<string>();
            _entityTypes = new List<string>();
            _entityDefinitionList = new Dictionary<string, DefEntityType>();

            foreach (XmlDocument currentDefFile in xmlFiles)
            {
                // Every file must have an EntityTypes node with a Category attribute, or this line
                // throws a NullReferenceException.
                string entityCategory = currentDefFile.SelectSingleNode("//EntityTypes").Attributes["Category"].InnerText;
                if (!_entityCategories.Contains(entityCategory))
                {
                    _entityCategories.Add(entityCategory);
                }

                XmlNodeList entities = currentDefFile.SelectNodes("//EntityType");
                foreach (XmlNode entityNode in entities)
                {
                    // The definition receives the dictionary as filled so far, so it can only see
                    // types from earlier nodes and earlier files.
                    DefEntityType entity = new DefEntityType(entityNode, currentDefFile, _entityDefinitionList);
                    // Dictionary.Add throws ArgumentException on a duplicate ID, which stops the
                    // whole load.
                    _entityDefinitionList.Add(entity.ID, entity);
                    // This list holds "Category:ID" strings, while the definition dictionary is
                    // keyed by ID alone.
                    _entityTypes.Add($"{entityCategory}:{entity.ID}");
                }
            }

            // Create references
            _baseImageList = new Dictionary<string, RenderTarget2D>();
            // Frame dictionaries start empty and are filled per type by RegisterFrames.
            _baseMaskList = new Dictionary<string, RenderTarget2D>();
            _baseShadowList = new Dictionary<string, RenderTarget2D>();
            _baseShadowMaskList = new Dictionary<string, RenderTarget2D>();
        }

        /// <summary>
        /// A semi-concrete destructor (used to free resources before application termination)
        /// </summary>
        public void Terminate()
        {
            // Null values are skipped. The dictionaries keep their entries after disposal.
            foreach (KeyValuePair<string, RenderTarget2D> pair in _baseImageList)
            {
                pair.Value?.Dispose();
            }

            foreach (KeyValuePair<string, RenderTarget2D> pair in _baseMaskList)
            {
                pair.Value?.Dispose();
            }

            foreach (KeyValuePair<string, RenderTarget2D> pair in _baseShadowList)
            {
                pair.Value?.Dispose();
            }

            foreach (KeyValuePair<string, RenderTarget2D> pair in _baseShadowMaskList)
            {
                pair.Value?.Dispose();
            }
        }

        /// <summary>
        /// A convenience function for retreiving a frame for a given type, EntityType - text string name for the frame
        /// from the Defintion file, index - the index of the frame and entity index.
        /// When the frame is not mandatory and not found, null is returned as a notification to the caller.
        /// The boolean flag forceLoad determines if an attempt is made to load the entity type under which the requested
        /// entity (eg frame) is referenced under.  If the entity is still not found then an exception is thrown.
        /// </summary>
        /// <param name="frameType"></param>
        /// <param name="entityType"></param>
        /// <param name="index"></param>
        /// <param name="mandatory"></param>
        /// <param name="forceLoad"></param>
        /// <returns></returns>
        public RenderTarget2D GetEntityFrame(FrameType frameType, string entityType, int index, bool mandatory, bool forceLoad)
        {
            RenderTarget2D target = null;
            // The index is the frame's position within the type's FrameRange, not its cell on the
            // sheet. With range 2..5, sheet cell 3 is "_1".
            string entityRef = entityType + "_" + index;

            // A FrameType not listed here leaves target null.
            switch (frameType)
            {
                case FrameType.Base:
                    if (_baseImageList.ContainsKey(entityRef))
                    {
                        target = _baseImageList[entityRef];
                    }

                    break;
                case FrameType.Mask:
                    if (_baseMaskList.ContainsKey(entityRef))
                    {
                        target = _baseMaskList[entityRef];
                    }

                    break;
                case FrameType.Shadow:
                    if (_baseShadowList.ContainsKey(entityRef))
                    {
                        target = _baseShadowList[entityRef];
                    }

                    break;
                case FrameType.ShadowMask:
                    if (_baseShadowMaskList.ContainsKey(entityRef))
                    {
                        target = _baseShadowMaskList[entityRef];
                    }

                    break;
            }

            // A non-mandatory miss returns null without trying to load anything.
            if (mandatory && target == null)
            {
                if (forceLoad)
                {
                    // Building a throwaway entity runs RegisterFrames for the type. An
                    // unregistered type throws "not found" here before the frame error below.
                    Entity temp = CreateEntity("TEMP", entityType, 0, 0, 0);
                    DefEntityType definition = GetEntityTypeDefinition(entityType);
                    // After CreateEntity has run, this call adds nothing, because the "_0" key
                    // check in RegisterFrames already passes.
                    RegisterFrames(temp, definition);
                    temp.Destroy();
                    // The retry passes forceLoad false, so there is at most one load attempt
                    // before the exception.
                    return GetEntityFrame(frameType, entityType, index, mandatory, false);
                }

                throw new Exception($"Frame type {frameType.ToString()} not found for entity type {entityType}, index {index.ToString()}");
            }

            return target;
        }

        /// <summary>
        /// Retrieves a frame without loading its entity type first.
        /// </summary>
        public RenderTarget2D GetEntityFrame(FrameType frameType, string entityType, int index, bool mandatory)
        {
            return GetEntityFrame(frameType, entityType, index, mandatory, false);
        }

        /// <summary>
        /// Set the animation to use for the entity.
        /// </summary>
        /// <param name="entity">The entity to apply the animation to.</param>
        /// <param name="animationID">The ID of the animation to apply.</param>
        /// <param name="forceRefresh">Whether to force a refresh/reload of the animation.</param>
        /// <returns>Whether any changes were applied.</returns>
        public bool SetAnimation(Entity entity, string animationID, bool forceRefresh)
        {
            bool changedApplied = false;

            // '|' binds tighter than '||', so this reads: no animation, or (different ID |
            // forceRefresh). The null check short-circuits before Anim.ID is read.
            if (entity.Anim == null || entity.Anim.ID != animationID | forceRefresh)
            {
                DefAnimation definition = null;
                // Throws if the entity's TypeID is not registered.
                List<DefAnimation> animations = GetEntityTypeDefinition(entity.TypeID).Animations;

                if (animations != null)
                {
                    // The first animation with a matching ID wins.
                    foreach (DefAnimation currAnim in animations)
                    {
                        if (currAnim.ID == animationID)
                        {
                            definition = currAnim;
                            break;
                        }
                    }
                }

                if (definition != null)
                {
                    entity.Anim = new Animation(definition, entity);
                }
                else if (animationID == "DEFAULT")
                {
                    entity.Anim = new Animation();
                }

                // For an unknown non-DEFAULT ID this is false and entity.Anim is left as it was.
                changedApplied = definition != null || animationID == "DEFAULT";
            }

            return changedApplied;
        }

        /// <summary>
        /// This lookup function fetches entity type defintions based in the string id given.
        /// </summary>
        /// <param name="typeID">The type indentifier, in the format <TypeCategory>:<UserDefinedName>, eg StreetSet::BRICK1</param>
        /// <returns></returns>
        /// <remarks>
        /// It needs to be noted the the uniqueness of the type we are looking for - it has to be registered to this EntityManager
        /// for it to be retrieved.  The reason for this is simple - this class serves as the definitive manager of entity types
        /// registered in the XML data files.  The function will throw an exception if the entity type requested wasn't found in
        /// the loaded files.
        /// </remarks>
        public DefEntityType GetEntityTypeDefinition(string typeID)
        {
            DefEntityType result;

            if (_entityDefinitionList.ContainsKey(typeID))
            {
                result = _entityDefinitionList[typeID];
            }
            else
            {
                throw new Exception("Entity type '" + typeID + "' not found");
            }

            return result;
        }

        /// <summary>
        /// The entity factory function, create a new item, and register its frames appropriately.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="typeID"></param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="posZ"></param>
        /// <remarks>
        /// For those unfamiliar with this term it means a function that provides a new object of the required type.
        /// </remarks>
        public Entity CreateEntity(string id, string typeID, int posX, int posY, int posZ)
        {
            // Throws before anything is created if typeID is unknown.
            DefEntityType definition = GetEntityTypeDefinition(typeID);

            // Create the entity
            var entity = new Entity
            {
                RenderType = definition.DefaultRenderType,
                ID = id,
                TypeID = typeID
            };

            // A new entity has no Anim, so this always applies DEFAULT.
            SetAnimation(entity, "DEFAULT", false);

            // Render types not listed keep the Entity defaults for Visible and the mask/shadow
            // flags. With OptimisedDraw, backgrounds lose masking and shadows entirely, scenery
            // keeps only receiving shadows, and objects are unaffected.
            switch (entity.RenderType)
            {
                case RenderTypes.Background:
                    entity.Visible = true;
                    entity.IsMaskable = !IsoEngine.OptimisedDraw;
                    entity.CanCastShadows = !IsoEngine.OptimisedDraw;
                    entity.CanReceiveShadows = !IsoEngine.OptimisedDraw;
                    break;
                case RenderTypes.Scenary:
                    entity.Visible = true;
                    entity.IsMaskable = !IsoEngine.OptimisedDraw;
                    entity.CanCastShadows = !IsoEngine.OptimisedDraw;
                    entity.CanReceiveShadows = true;
                    break;
                case RenderTypes.Object:
                    entity.Visible = true;
                    entity.IsMaskable = true;
                    entity.CanCastShadows = true;
                    entity.CanReceiveShadows = true;
                    break;
            }

            entity.SizeX = definition.Size.SizeX;
            entity.SizeY = definition.Size.SizeY;
            entity.SizeZ = definition.Size.SizeZ;

            // Must run before Initialise and the live targets below, because it sets
            // ImageWidth/ImageHeight from the frame size. It only does so when the type has a
            // content image.
            RegisterFrames(entity, definition);

            // HotSpot is set before Initialise. The screen vector stays (0,0) until a coordinate
            // is set or RefreshScreenProperties is called.
            entity.Position = new EntityPosition { HotSpot = new Vector2(definition.HotSpot.X, definition.HotSpot.Y) };
            entity.Position.Initialise(entity, new Vector3(posX, posY, posZ));

            if (entity.Visible)
            {
                // Each visible entity owns four targets, each sized to one frame, separate from
                // the shared base frames.
                entity.LiveImage = IsoEngine.CreateRenderTarget(entity.ImageWidth, entity.ImageHeight);
                entity.LiveMask = IsoEngine.CreateRenderTarget(entity.ImageWidth, entity.ImageHeight);
                entity.LiveShadow = IsoEngine.CreateRenderTarget(entity.ImageWidth, entity.ImageHeight);
                entity.WorkingShadow = IsoEngine.CreateRenderTarget(entity.ImageWidth, entity.ImageHeight);
                entity.MaskList = new List<Entity>();
                entity.LastMaskKey = string.Empty;
                entity.ShadowList = new List<Entity>();
                entity.LastShadowKey = string.Empty;
            }
            else
            {
                entity.LiveImage = null;
                entity.LiveMask = null;
                entity.LiveShadow = null;
                entity.WorkingShadow = null;
                entity.MaskList = null;
                entity.LastMaskKey = string.Empty;
                entity.ShadowList = null;
                entity.LastShadowKey = string.Empty;
            }

            // The shadow area hotspot is raised by the entity height. For example, hotspot (32,48)
            // with SizeZ 16 gives (32,32).
            entity.ShadowAreaHotSpot = new Vector2(entity.Position.HotSpot.X, entity.Position.HotSpot.Y - entity.SizeZ);
            entity.IsOutOfView = false;
            entity.Facing = EntityDirection.None;

            return entity;
        }

        /// <summary>
        ///  Retrieve frames and masks and register them into the managed dictionaries
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="type"></param>
        public void RegisterFrames(Entity entity, DefEntityType type)
        {
            int frameWidth = type.FrameSize.Width;
            int frameHeight = type.FrameSize.Height;

            // entity may be null, as when only the shared frames are wanted. Sizes are copied only
            // for types with a content image.
            if (type.ContentImage != string.Empty && entity != null)
            {
                entity.ImageWidth = frameWidth;
                entity.ImageHeight = frameHeight;
            }

            // Frames are built once per type and shared by every entity of it. A repeat call finds
            // "_0" and does nothing, including the shadow work below.
            if (type.ContentImage != string.Empty && !_baseImageList.ContainsKey(type.ID + "_0"))
            {
                var spriteEffect = type.ContentImageFlip ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                var baseImage = IsoEngine.ContentInstance.Load<Texture2D>(type.ContentImage);
                int itemCount;

                if (type.ShadowIncluded)
                {
                    // With ShadowIncluded, each sheet row is three frames tall: the frame, then
                    // the shadow mask, then the shadow. For example, a 256x192 sheet with 64x64
                    // frames gives 4 * (64 / 64) = 4 frames, or 4 * 3 = 12 without shadows.
                    // Integer division drops partial cells.
                    itemCount = (baseImage.Width / type.FrameSize.Width) * ((baseImage.Height / 3) / type.FrameSize.Height);
                }
                else
                {
                    itemCount = (baseImage.Width / type.FrameSize.Width) * (baseImage.Height / type.FrameSize.Height);
                }

                // A Min above -1 marks an explicit range. For example, 2..5 gives FrameCount 4.
                if (type.FrameRange.Min > -1)
                {
                    type.FrameCount = type.FrameRange.Max - type.FrameRange.Min + 1;
                }
                else
                {
                    type.FrameCount = itemCount;
                    // The range is written back onto the shared definition, so it covers all
                    // frames 0..itemCount-1 from then on.
                    type.FrameRange = new Range(0, itemCount - 1, string.Empty);
                }

                // This is a source cursor in sheet pixels, moving left to right and then down one
                // row.
                int indexX = 0;
                int indexY = 0;
                int indexCount = 0;

                // Every cell is visited so the cursor keeps advancing, but only cells inside the
                // range are stored. Their keys are renumbered from 0.
                for (int frame = 0; frame < itemCount; frame++)
                {
                    if (frame >= type.FrameRange.Min && frame <= type.FrameRange.Max)
                    {
                        var key = type.ID + "_" + indexCount;
                        var newImage = IsoEngine.CreateRenderTarget(frameWidth, frameHeight);
                        var newMask = IsoEngine.CreateRenderTarget(frameWidth, frameHeight);
                        using SpriteBatch renderBatch = new SpriteBatch(IsoEngine.Graphics);

                        // The flip is applied within the cell, so the cell's place on the sheet is
                        // unchanged.
                        IsoEngine.Graphics.SetRenderTarget(newImage);
                        IsoEngine.Graphics.Clear(Color.Transparent);

                        renderBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                        renderBatch.Draw(
                            baseImage,
                            new Rectangle(0, 0, frameWidth, frameHeight),
                            new Rectangle(indexX, indexY, frameWidth, frameHeight),
                            Color.White, 0, Vector2.Zero, spriteEffect, 0);
                        renderBatch.End();

                        // newImage must no longer be the bound target before it is sampled for the
                        // mask below.
                        IsoEngine.Graphics.SetRenderTarget(null);
                        IsoEngine.Graphics.SetRenderTarget(newMask);
                        IsoEngine.Graphics.Clear(Color.Transparent);

                        // The mask is derived from the finished frame through the MaskCreate
                        // effect, so it must follow the image pass.
                        renderBatch.Begin(
                            SpriteSortMode.Immediate,
                            BlendState.AlphaBlend,
                            null,
                            null,
                            null,
                            IsoEngine.MaskCreate);
                        renderBatch.Draw(newImage, new Vector2(0, 0), Color.White);
                        renderBatch.End();

                        IsoEngine.Graphics.SetRenderTarget(null);

                        // Add throws on a duplicate key. The "_0" guard keeps a type from being
                        // registered twice.
                        _baseImageList.Add(key, newImage);
                        _baseMaskList.Add(key, newMask);

                        indexCount++;
                    }

                    // Wrapping at the sheet width moves the cursor down by a full row. A row is
                    // three frames tall when shadows are included.
                    indexX += frameWidth;
                    if (indexX >= baseImage.Width)
                    {
                        indexX = 0;

                        if (type.ShadowIncluded)
                        {
                            indexY += (frameHeight * 3);
                        }
                        else
                        {
                            indexY += frameHeight;
                        }
                    }
                }

                // The second pass walks the same cells again, so shadow keys line up with the
                // frame keys.
                indexX = indexY = 0;

                if (type.ShadowIncluded)
                {
                    indexCount = 0;

                    for (int frame = 0; frame < itemCount; frame++)
                    {
                        if (frame >= type.FrameRange.Min && frame <= type.FrameRange.Max)
                        {
                            var key = type.ID + "_" + indexCount;
                            var newImage = IsoEngine.CreateRenderTarget(type.FrameSize.Width, type.FrameSize.Height);
                            var newMask = IsoEngine.CreateRenderTarget(type.FrameSize.Width, type.FrameSize.Height);
                            using SpriteBatch renderBatch = new SpriteBatch(IsoEngine.Graphics);

                            // The mask is cleared to white and taken from the middle strip of the
                            // row.
                            IsoEngine.Graphics.SetRenderTarget(newMask);
                            IsoEngine.Graphics.Clear(Color.White);

                            renderBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                            renderBatch.Draw(
                                baseImage,
                                new Rectangle(0, 0, frameWidth, frameHeight),
                                new Rectangle(indexX, indexY + type.FrameSize.Height, frameWidth, frameHeight),
                                Color.White, 0, Vector2.Zero, spriteEffect, 0);
                            renderBatch.End();

                            IsoEngine.Graphics.SetRenderTarget(null);
                            IsoEngine.Graphics.SetRenderTarget(newImage);
                            IsoEngine.Graphics.Clear(Color.Transparent);

                            renderBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                            // The shadow comes from the bottom strip. The Color.Blue tint
                            // multiplies red and green by zero.
                            renderBatch.Draw(
                                baseImage,
                                new Rectangle(0, 0, frameWidth, frameHeight),
                                new Rectangle(indexX, indexY + (type.FrameSize.Height * 2), frameWidth, frameHeight),
                                Color.Blue, 0, Vector2.Zero, spriteEffect, 0);
                            renderBatch.End();

                            IsoEngine.Graphics.SetRenderTarget(null);

                            _baseShadowList.Add(key, newImage);
                            _baseShadowMaskList.Add(key, newMask);

                            indexCount++;
                        }

                        indexX += frameWidth;
                        if (indexX >= baseImage.Width)
                        {
                            indexX = 0;

                            if (type.ShadowIncluded)
                            {
                                indexY += (frameHeight * 3);
                            }
                            else
                            {
                                indexY += frameHeight;
                            }
                        }
                    }
                }

                // One shadow sheet serves every frame: the mask is at (0,0) and the shadow one
                // frame lower. If ShadowIncluded is also set, the keys already exist and these Add
                // calls throw.
                if (type.ShadowImage != string.Empty)
                {
                    var shadowImage = IsoEngine.ContentInstance.Load<Texture2D>(type.ShadowImage);

                    // FrameCount comes from the range set above, so keys match
                    // "_0".."_<FrameCount-1>".
                    for (int frame = 0; frame < type.FrameCount; frame++)
                    {
                        var key = type.ID + "_" + frame;
                        var newImage = IsoEngine.CreateRenderTarget(type.FrameSize.Width, type.FrameSize.Height);
                        var newMask = IsoEngine.CreateRenderTarget(type.FrameSize.Width, type.FrameSize.Height);
                        using SpriteBatch renderBatch = new SpriteBatch(IsoEngine.Graphics);

                        IsoEngine.Graphics.SetRenderTarget(newMask);
                        IsoEngine.Graphics.Clear(Color.White);

                        renderBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                        renderBatch.Draw(
                            shadowImage,
                            new Rectangle(0, 0, frameWidth, frameHeight),
                            new Rectangle(0, 0, frameWidth, frameHeight),
                            Color.White, 0, Vector2.Zero, spriteEffect, 0);
                        renderBatch.End();

                        IsoEngine.Graphics.SetRenderTarget(null);
                        IsoEngine.Graphics.SetRenderTarget(newImage);
                        IsoEngine.Graphics.Clear(Color.Transparent);

                        renderBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, null);
                        renderBatch.Draw(
                            shadowImage,
                            new Rectangle(0, 0, frameWidth, frameHeight),
                            new Rectangle(0, frameHeight, frameWidth, frameHeight),
                            Color.Blue, 0, Vector2.Zero, spriteEffect, 0);
                        renderBatch.End();

                        IsoEngine.Graphics.SetRenderTarget(null);

                        _baseShadowList.Add(key, newImage);
                        _baseShadowMaskList.Add(key, newMask);
                    }
                }
            }
        }
    }
}
