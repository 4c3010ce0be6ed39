using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Melrivik.Iso
{
    /// <summary>
    /// Animation Types
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// None is 0, the value an unset animation type holds.
        /// </summary>
        None,
        Repeat,
        PingPong,
        Random,
        Once,
        OnceThenDie,
        RandomRepeat,
        OnceThenSwitch
    }

    /// <summary>
    ///  Movement Directions
    /// </summary>
    public enum EntityDirection
    {
        /// <summary>
        /// The four diagonals take 0 to 3 ahead of the straight directions; None is 8, not zero, so
        /// a default value means SouthEast.
        /// </summary>
        SouthEast,
        SouthWest,
        NorthWest,
        NorthEast,
        North,
        East,
        South,
        West,
        None
    }

    /// <summary>
    /// Frame Types
    /// </summary>
    public enum FrameType
    {
        /// <summary>
        /// Base is 0 and is the default FrameType value.
        /// </summary>
        Base,
        Mask,
        Shadow,
        ShadowMask
    }

    /// <summary>
    /// What kind of light render type does this Entity have
    /// </summary>
    public enum LightType
    {
        None, // No Light Rendering
        Repeat, // Round and Repeat
        PingPong, // Round and Repeat and Reverse
        Random // Completely Random, bounded by first and last frames
    }

    /// <summary>
    /// Render Types to assist grouping
    /// </summary>
    public enum RenderTypes
    {
        /// <summary>
        /// NotSet is -1 so it differs from the zero default; a fresh RenderTypes value reads as
        /// None, not NotSet.
        /// </summary>
        NotSet = -1, // undefined
        None = 0, // no group
        Object = 1,
        /// <summary>
        /// Members after Object number on from it: Scenary is 2, Background 3, Default 4.
        /// </summary>
        Scenary,
        Background,
        Default // base world nodes that dont require dynamic sorting
    }

    public interface IEntityManager
    {
        /// <summary>
        /// Number of Entity Definitions
        /// </summary>
        int EntityDefinitionCount { get; }

        /// <summary>
        /// Static Image Cache
        /// </summary>
        Dictionary<string, RenderTarget2D> BaseImageList { get; }

        /// <summary>
        /// Static Mask Cache
        /// </summary>
        Dictionary<string, RenderTarget2D> BaseMaskList { get; }

        /// <summary>
        /// Static Shadow Cache
        /// </summary>
        Dictionary<string, RenderTarget2D> BaseShadowList { get; }

        /// <summary>
        /// Static Shadow Mask Cache
        /// </summary>
        Dictionary<string, RenderTarget2D> BaseShadowMaskList { get; }

        /// <summary>
        /// Static Entity Definition Cache
        /// </summary>
        Dictionary<string, DataDefinition.DefEntityType> EntityDefinitionList { get; }

        /// <summary>
        /// Create a New Entity
        /// </summary>
        Entity CreateEntity(string id, string typeID, int posX, int posY, int posZ);

        /// <summary>
        /// Retrieve a Cached Sprite Frame Run Buffer
        /// </summary>
        RenderTarget2D GetEntityFrame(FrameType frameType, string entityType, int index, bool mandatory, bool forceLoad);

        /// <summary>
        /// Retrieve an Entity Definition
        /// </summary>
        DataDefinition.DefEntityType GetEntityTypeDefinition(string typeID);

        /// <summary>
        /// Set an Animation
        /// </summary>
        bool SetAnimation(Entity entity, string animationID, bool forceRefresh);
    }
}
