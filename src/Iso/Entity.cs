/*
 * Represents one object in an isometric scene and prepares the textures it is drawn with. Each
 * frame, PrepareMask gathers the other entities that cover it on screen into LiveMask, and
 * PrepareShadow projects the casters above it into WorkingShadow and then LiveShadow.
 * PrepareLiveImage then feeds both textures to a shader while drawing the current base frame into
 * LiveImage, so it should run after the other two. Cache keys built from IDs, frames and relative
 * offsets let the mask and shadow passes skip redrawing when nothing has changed. It also provides
 * facing rotation, the opposite facing, and export as C# statements.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Melrivik.Iso
{
    public class Entity
    {
        #region Properties
        public string ID { get; set; }
        public string TypeID { get; set; }
        public EntityPosition Position { get; set; }
        public RenderTypes RenderType { get; set; }
        /// <summary>
        /// Per-entity render targets. Destroy disposes them, and the Prepare methods draw into
        /// them, so all four must exist before any Prepare call.
        /// </summary>
        public RenderTarget2D LiveImage { get; set; }
        public RenderTarget2D LiveMask { get; set; }
        public RenderTarget2D LiveShadow { get; set; }
        public RenderTarget2D WorkingShadow { get; set; }
        public int ImageWidth { get; set; }
        public int ImageHeight { get; set; }
        /// <summary>
        /// Rebuilt from scratch on each visible PrepareMask call; it must be non-null because it is
        /// cleared before use.
        /// </summary>
        public List<Entity> MaskList { get; set; }
        /// <summary>
        /// The previous mask key; the mask texture is redrawn only when the newly built key differs
        /// from this.
        /// </summary>
        public string LastMaskKey { get; set; }
        /// <summary>
        /// Rebuilt on each PrepareShadow call for a visible receiver; like MaskList it must be
        /// non-null beforehand.
        /// </summary>
        public List<Entity> ShadowList { get; set; }
        public string LastShadowKey { get; set; }
        public bool CanCastShadows { get; set; }
        public bool CanReceiveShadows { get; set; }
        /// <summary>
        /// Extents in world units; IsForemost treats X + SizeX - 1 as the far edge, and
        /// IsOverlapping treats Z..Z + SizeZ - 1 as the altitude range.
        /// </summary>
        public int SizeX { get; set; }
        public int SizeY { get; set; }
        public int SizeZ { get; set; }
        public EntityDirection Facing { get; set; }
        public Animation Anim { get; set; }
        public Light LightSequence { get; set; }
        // shadows are stored larger than the entity in a scrap pad, the hotspot is the zero pixel of the shadow relative to the top left of the entity
        public Vector2 ShadowAreaHotSpot { get; set; }
        public bool Visible { get; set; }
        public bool IsOutOfView { get; set; }
        public bool IsMaskable { get; set; }
        /// <summary>
        /// When two entities overlap in footprint and altitude, the other one is still used for
        /// masking or shadowing only if its MaskPriority is strictly higher.
        /// </summary>
        public int MaskPriority { get; set; }

        /// <summary>
        /// Worked out on each read; it is None when Facing is not one of the eight compass values.
        /// </summary>
        public EntityDirection FacingOpposite => GetFacingOpposite();

        // pseudo paint job
        public float MonochromeR { get; set; } = -1;
        public float MonochromeG { get; set; } = -1;
        public float MonochromeB { get; set; } = -1;
        /// <summary>
        /// A value of -1 means unset; ToInstanceString writes the colour swap values only when this
        /// is above -1.
        /// </summary>
        public float ColourSwapIndex { get; set; } = -1;
        public float ColourSwapR { get; set; } = -1;
        public float ColourSwapG { get; set; } = -1;
        public float ColourSwapB { get; set; } = -1;
        public bool WhiteOut { get; set; }

        #endregion

        public Entity()
        {
        }

        /// <summary>
        /// Produces C# source that recreates this entity through IsoEngine.Scene.AddEntity under
        /// the name "Entity{index}" rather than its current ID. For example, index 3 yields the
        /// variable e3. Invariant formatting keeps '.' as the decimal separator, so the added 'f'
        /// forms valid float literals.
        /// </summary>
        public string ToInstanceString(int index)
        {
            string result = string.Empty;
            result += $"Entity e{index} = IsoEngine.Scene.AddEntity(\"Entity{index}\", \"{TypeID}\", 0, 0, 0);\n";
            result += FormattableString.Invariant($"e{index}.Position.X = {Position.X}f;\n");
            result += FormattableString.Invariant($"e{index}.Position.Y = {Position.Y}f;\n");
            result += FormattableString.Invariant($"e{index}.Position.Z = {Position.Z}f;\n");
            result += $"e{index}.Anim.CurrentFrame = {Anim.CurrentFrame};\n";
            result += $"e{index}.RenderType = RenderTypes.{RenderType.ToString()};\n";
            result += $"e{index}.Facing = EntityDirection.{Facing.ToString()};\n";
            if (ColourSwapIndex > -1)
            {
                result += FormattableString.Invariant($"e{index}.ColourSwapIndex = {ColourSwapIndex};\n");
                result += FormattableString.Invariant($"e{index}.ColourSwapR = {ColourSwapR}f;\n");
                result += FormattableString.Invariant($"e{index}.ColourSwapG = {ColourSwapG}f;\n");
                result += FormattableString.Invariant($"e{index}.ColourSwapB = {ColourSwapB}f;\n");
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the mask texture was actually redrawn. Entities are compared only
        /// with others in the same maskable group as processingMaskable, so the caller can run one
        /// pass per group.
        /// </summary>
        public bool PrepareMask(SpriteBatch batch, List<Entity> otherEntities, bool processingMaskable)
        {
            bool maskPrepared = false;
            if (IsMaskable == processingMaskable && Visible && IsOutOfView == false)
            {
                MaskList.Clear();
                string newMaskKey = "MASK";
                foreach (Entity otherEntity in otherEntities)
                {
                    // The other entity's render category must currently be enabled in the engine,
                    // or it cannot mask anything.
                    if ((otherEntity.RenderType == RenderTypes.Background && IsoEngine.DrawBackground)
                        || (otherEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary)
                        || (otherEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects))
                    {
                        if (otherEntity != this && otherEntity.IsMaskable == processingMaskable && otherEntity.IsOutOfView == false && otherEntity.Visible)
                        {
                            if (Position.ScreenRectangle.Intersects(otherEntity.Position.ScreenRectangle))
                            {
                                // An entity that shares both footprint and altitude with this one
                                // is skipped unless it has the higher MaskPriority, so that
                                // neighbours at the same level do not mask each other.
                                if (IsOverlapping(otherEntity) == false || otherEntity.MaskPriority > MaskPriority)
                                {
                                    // IsForemost returns false when this entity's far corner
                                    // reaches the other's origin and its base lies below the
                                    // other's top, so only such entities go into the mask.
                                    if (IsForemost(otherEntity) == false)
                                    {
                                        float relativeX = otherEntity.Position.ScreenRectangle.X - Position.ScreenRectangle.X;
                                        float relativeY = otherEntity.Position.ScreenRectangle.Y - Position.ScreenRectangle.Y;
                                        // The key records the ID, frame and screen offset of each
                                        // masker, in list order. For example, a masker at screen X
                                        // 120 drawn over this entity at X 100 adds relativeX 20,
                                        // and any move or frame change alters the key.
                                        newMaskKey += "_" + otherEntity.ID + ":" + otherEntity.Anim.CurrentFrame + ":" + relativeX + ":" + relativeY;
                                        MaskList.Add(otherEntity);
                                    }
                                }
                            }
                        }
                    }
                }
                // LastMaskKey starts out empty or null, which never equals a key starting with
                // "MASK", so the first visible call always draws.
                if (newMaskKey != LastMaskKey)
                {
                    LastMaskKey = newMaskKey;
                    IsoEngine.Graphics.SetRenderTarget(LiveMask);
                    IsoEngine.Graphics.Clear(Color.Black);                      // blank canvas
                    batch.Begin(); // to allow over-range of textures
                    foreach (Entity entity in MaskList)
                    {
                        float relativeX = entity.Position.ScreenRectangle.X - Position.ScreenRectangle.X;
                        float relativeY = entity.Position.ScreenRectangle.Y - Position.ScreenRectangle.Y;
                        // Offsets relative to this entity's top-left place each masker's mask
                        // frame in this entity's local space; anything beyond the target's bounds
                        // is clipped.
                        batch.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Mask, entity.TypeID, entity.Anim.CurrentFrame, true, false), new Vector2(relativeX, relativeY), Color.White);
                    }
                    batch.End();
                    // Switching back to the back buffer is needed before later passes bind these
                    // targets as textures.
                    IsoEngine.Graphics.SetRenderTarget(null);
                    maskPrepared = true;
                }
            }
            return maskPrepared;
        }

        /// <summary>
        /// Builds this entity's shadow in two passes: casters are drawn onto WorkingShadow, then
        /// that is run through ShadowRender with this entity's own shadow-mask frame into
        /// LiveShadow. Entities that cannot receive shadows, are hidden or are out of view get a
        /// blank LiveShadow instead.
        /// </summary>
        public void PrepareShadow(SpriteBatch batch, List<Entity> otherEntities)
        {
            if (CanReceiveShadows && Visible && IsOutOfView == false)
            {
                ShadowList.Clear();
                string newShadowKey = "SHADOW";
                foreach (Entity otherEntity in otherEntities)
                {
                    if ((otherEntity.RenderType == RenderTypes.Background && IsoEngine.DrawBackground)
                        || (otherEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary)
                        || (otherEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects))
                    {
                        // Unlike masking, casters are not filtered by IsMaskable or IsOutOfView,
                        // so an entity off screen can still shade one in view.
                        if (otherEntity != this && otherEntity.Visible && otherEntity.CanCastShadows)
                        {
                            if (Position.OverheadRectangle.Intersects(otherEntity.Position.OverheadRectangle))
                            {
                                if (IsOverlapping(otherEntity) == false || otherEntity.MaskPriority > MaskPriority)
                                {
                                    // A caster is skipped when this entity's base is at or above
                                    // the caster's top, because nothing above a caster is shaded
                                    // by it.
                                    if (IsHighest(otherEntity) == false)
                                    {
                                        float relativeX = otherEntity.Position.OverheadRectangle.X - Position.OverheadRectangle.X;
                                        float relativeY = otherEntity.Position.OverheadRectangle.Y - Position.OverheadRectangle.Y;
                                        // The caster's frame is part of the key, so an animating
                                        // caster redraws the shadow map even when it stays in
                                        // place.
                                        newShadowKey += "_" + otherEntity.ID + ":" + relativeX + ":" + relativeY + ":" + otherEntity.Anim.CurrentFrame;
                                        ShadowList.Add(otherEntity);
                                    }
                                }
                            }
                        }
                    }
                }
                if (newShadowKey != LastShadowKey)
                {
                    LastShadowKey = newShadowKey;

                    IsoEngine.Graphics.SetRenderTarget(WorkingShadow);
                    // White is the unshadowed background that casters' shadow frames are drawn
                    // onto.
                    IsoEngine.Graphics.Clear(Color.White);                                  // blank canvas
                    batch.Begin(); // to allow over-range of textures
                    foreach (Entity otherEntity in ShadowList)
                    {
                        float diffX = Position.OverheadRectangle.X - otherEntity.Position.OverheadRectangle.X;
                        float diffY = otherEntity.Position.OverheadRectangle.Y - Position.OverheadRectangle.Y;
                        diffX = -diffX; // counter fix for the fact the shadow is drawn back towards origin on x ie a shift to the right is drawn to the left

                        // Shadows of entities whose animation frames differ in offset would otherwise land in different parts of the shadow map,
                        // so the shadows are moved by twice their x (ie that that is minus) and twice their y

                        float drawOnShadowMapX = ShadowAreaHotSpot.X - diffX * 2 + diffY * 2 - otherEntity.Position.HotSpot.X;
                        // With diffX and diffY both equal to caster minus receiver in overhead
                        // coordinates, the caster's shadow frame is positioned around
                        // ShadowAreaHotSpot. For example, hotspot (64,32), diffX 10, diffY 4 and
                        // caster hotspot (16,8) give X = 64 - 20 + 8 - 16 = 36 and Y = 32 - 10 - 4
                        // - 8 = 10.
                        float drawOnShadowMapY = ShadowAreaHotSpot.Y - diffX - diffY - otherEntity.Position.HotSpot.Y;
                        RenderTarget2D shadowSource = IsoEngine.EntityManager.GetEntityFrame(FrameType.Shadow, otherEntity.TypeID, otherEntity.Anim.CurrentFrame, false, false);

                        // A caster type may have no shadow frame; it still counts in the key but
                        // draws nothing.
                        if (shadowSource != null)
                        {
                            batch.Draw(shadowSource, new Vector2(drawOnShadowMapX, drawOnShadowMapY), Color.White);
                        }
                    }
                    batch.End();
                    IsoEngine.Graphics.SetRenderTarget(null);

                    // The mask texture comes from this entity's own current frame, so the second
                    // pass depends on the receiver's animation as well as on the casters.
                    IsoEngine.ShadowRender.Parameters[IsoEngine.EffectParam_MaskTexture].SetValue(IsoEngine.EntityManager.GetEntityFrame(FrameType.ShadowMask, TypeID, Anim.CurrentFrame, false, false));
                    IsoEngine.Graphics.SetRenderTarget(LiveShadow);
                    IsoEngine.Graphics.Clear(Color.White);                      // blank canvas
                    // Immediate sorting with ShadowRender applies the effect, and the parameter
                    // set above, to this single draw of WorkingShadow.
                    batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.ShadowRender);
                    batch.Draw(WorkingShadow, new Vector2(0, 0), Color.Red);
                    batch.End();
                    IsoEngine.Graphics.SetRenderTarget(null);
                }
            }
            else
            {
                LastShadowKey = string.Empty;                               // wiped below, so drawn afresh when shown
                // Clearing LiveShadow to white leaves PrepareLiveImage with an unshadowed texture
                // for this entity.
                IsoEngine.Graphics.SetRenderTarget(LiveShadow);
                IsoEngine.Graphics.Clear(Color.White);                      // blank canvas
                IsoEngine.Graphics.SetRenderTarget(null);
            }
        }
        /// <summary>
        /// Animation.Update calls this with SwitchID when a OnceThenSwitch sequence runs out; the
        /// work and the return value come from EntityManager.SetAnimation.
        /// </summary>
        public bool SetAnimation(string animationID)
        {
            return SetAnimation(animationID, false);
        }

        public bool SetAnimation(string animationID, bool forceRefresh)
        {
            return IsoEngine.EntityManager.SetAnimation(this, animationID, forceRefresh);
        }


        /// <summary>
        /// Does nothing for hidden or out-of-view entities, leaving LiveImage as it was. Otherwise
        /// it clears LiveImage to transparent and draws the base frame at the origin through a
        /// shader that reads LiveMask, plus LiveShadow when shadows are on. Those textures keep
        /// their last contents if the Prepare passes did not run first.
        /// </summary>
        public void PrepareLiveImage(SpriteBatch batch)
        {
            if (Visible && IsOutOfView == false)
            {
                if (IsoEngine.EnableShadows)
                {
                    IsoEngine.EntityRender.Parameters[IsoEngine.EffectParam_MaskTexture].SetValue(LiveMask);
                    IsoEngine.EntityRender.Parameters[IsoEngine.EffectParam_ShadowTexture].SetValue(LiveShadow);
                    IsoEngine.Graphics.SetRenderTarget(LiveImage);
                    IsoEngine.Graphics.Clear(Color.Transparent);                          // blank canvas
                    batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.EntityRender);
                    batch.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, TypeID, Anim.CurrentFrame, true, false), new Vector2(0, 0), Color.White);
                    batch.End();
                    IsoEngine.Graphics.SetRenderTarget(null);
                }
                else
                {
                    IsoEngine.EntityRenderNoShadow.Parameters[IsoEngine.EffectParam_MaskTexture].SetValue(LiveMask);
                    IsoEngine.Graphics.SetRenderTarget(LiveImage);
                    IsoEngine.Graphics.Clear(Color.Transparent);                          // blank canvas
                    batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.EntityRenderNoShadow);
                    batch.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, TypeID, Anim.CurrentFrame, true, false), new Vector2(0, 0), Color.White);
                    batch.End();
                    IsoEngine.Graphics.SetRenderTarget(null);
                }
            }
        }

        /// <summary>
        /// For example, with this entity at X 2, Y 3, Z 0 and size 2 by 1, checkX is 3 and checkY
        /// is 3. Against another entity at X 3, Y 1, Z 0 with SizeZ 2, all three tests hold, so the
        /// result is false.
        /// </summary>
        public bool IsForemost(Entity otherEntity)
        {
            // determines if the otherEntity is in front of or behind this entity
            // (could this be made more efficient? the vertical tiles are so prevalent that they stack alot)
            float checkX = Position.X + SizeX - 1;
            float checkY = Position.Y + SizeY - 1;
            float entityBaseZ = Position.Z;
            bool result;
            if (checkX >= otherEntity.Position.X && checkY >= otherEntity.Position.Y && entityBaseZ < otherEntity.Position.Z + otherEntity.SizeZ)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// For example, a caster at Z 2 with SizeZ 3 has its top at 5, so this entity counts as
        /// highest only when its Z is 5 or more.
        /// </summary>
        public bool IsHighest(Entity otherEntity)
        {
            bool result = false;
            if (Position.Z >= otherEntity.Position.Z + otherEntity.SizeZ)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Frees the render targets; the entity must not be prepared or drawn after this.
        /// </summary>
        public void Destroy()
        {
            LiveImage.Dispose();
            LiveMask.Dispose();
            LiveShadow.Dispose();
            WorkingShadow.Dispose();
        }

        /// <summary>
        /// Steps Facing 45 degrees through the eight compass directions; any other value, such as
        /// None, is left unchanged.
        /// </summary>
        public void Rotate8(bool clockwise)
        {
            if (clockwise)
            {
                switch (Facing)
                {
                    case EntityDirection.North: Facing = EntityDirection.NorthEast; break;
                    case EntityDirection.NorthEast: Facing = EntityDirection.East; break;
                    case EntityDirection.East: Facing = EntityDirection.SouthEast; break;
                    case EntityDirection.SouthEast: Facing = EntityDirection.South; break;
                    case EntityDirection.South: Facing = EntityDirection.SouthWest; break;
                    case EntityDirection.SouthWest: Facing = EntityDirection.West; break;
                    case EntityDirection.West: Facing = EntityDirection.NorthWest; break;
                    case EntityDirection.NorthWest: Facing = EntityDirection.North; break;
                }
            }
            else
            {
                switch (Facing)
                {
                    case EntityDirection.North: Facing = EntityDirection.NorthWest; break;
                    case EntityDirection.NorthEast: Facing = EntityDirection.North; break;
                    case EntityDirection.East: Facing = EntityDirection.NorthEast; break;
                    case EntityDirection.SouthEast: Facing = EntityDirection.East; break;
                    case EntityDirection.South: Facing = EntityDirection.SouthEast; break;
                    case EntityDirection.SouthWest: Facing = EntityDirection.South; break;
                    case EntityDirection.West: Facing = EntityDirection.SouthWest; break;
                    case EntityDirection.NorthWest: Facing = EntityDirection.West; break;
                }
            }
        }

        /// <summary>
        /// Steps only diagonal facings, by 90 degrees: NorthEast clockwise becomes SouthEast.
        /// Cardinal facings and None are left unchanged.
        /// </summary>
        public void Rotate4(bool clockwise)
        {
            if (clockwise)
            {
                switch (Facing)
                {
                    case EntityDirection.NorthEast: Facing = EntityDirection.SouthEast; break;
                    case EntityDirection.SouthEast: Facing = EntityDirection.SouthWest; break;
                    case EntityDirection.SouthWest: Facing = EntityDirection.NorthWest; break;
                    case EntityDirection.NorthWest: Facing = EntityDirection.NorthEast; break;
                }
            }
            else
            {
                switch (Facing)
                {
                    case EntityDirection.NorthEast: Facing = EntityDirection.NorthWest; break;
                    case EntityDirection.SouthEast: Facing = EntityDirection.NorthEast; break;
                    case EntityDirection.SouthWest: Facing = EntityDirection.SouthEast; break;
                    case EntityDirection.NorthWest: Facing = EntityDirection.SouthWest; break;
                }
            }
        }

        /// <summary>
        /// Altitude ranges are inclusive, running from Z truncated to int through Z + SizeZ - 1.
        /// For example, this entity at Z 2 with SizeZ 3 spans 2..4; another at Z 4 with SizeZ 1
        /// spans 4..4, so this entity's upper end falls inside it.
        /// </summary>
        private bool IsOverlapping(Entity otherEntity)
        {
            // Overlap Rules
            // 1. If characters are not in the overhead rectangle then there is no overlap (obviously)
            // 2. If characters are in the overhead rectangle:
            //    a. If the otherEntity's altitude range falls within entity's altitude range, then the otherEntity is an overlap
            //    b. If the entity's altitude range falls within otherEntity's altitude range, then the otherEntity is an overlap
            //    c. Otherwise the otherEntity is not an overlap (they are altitude stacked in the overhead rectangle)

            int thisAltitude = (int)Position.Z;
            bool isOverlapping = Position.OverheadRectangle.Intersects(otherEntity.Position.OverheadRectangle);
            if (isOverlapping)
            {
                isOverlapping = false;
                int thisAltitudeLower = thisAltitude;
                int thisAltitudeUpper = thisAltitude + SizeZ - 1;
                if ((thisAltitudeLower >= (int)otherEntity.Position.Z && thisAltitudeLower < (int)otherEntity.Position.Z + otherEntity.SizeZ)
                    || (thisAltitudeUpper >= (int)otherEntity.Position.Z && thisAltitudeUpper < (int)otherEntity.Position.Z + otherEntity.SizeZ))
                {
                    isOverlapping = true;
                }
                // The second test catches the other range lying wholly inside this one, where
                // neither of this entity's ends falls within it. For example, this entity spans
                // 0..9 and the other spans 3..4.
                if (isOverlapping == false)
                {
                    int otherAltitudeLower = (int)otherEntity.Position.Z;
                    int otherAltitudeUpper = (int)otherEntity.Position.Z + otherEntity.SizeZ - 1;
                    if ((otherAltitudeLower >= thisAltitude && otherAltitudeLower < thisAltitude + SizeZ)
                        || (otherAltitudeUpper >= thisAltitude && otherAltitudeUpper < thisAltitude + SizeZ))
                    {
                        isOverlapping = true;
                    }
                }
            }
            return isOverlapping;
        }

        private EntityDirection GetFacingOpposite()
        {
            EntityDirection opposite = EntityDirection.None;
            switch (Facing)
            {
                case EntityDirection.North: opposite = EntityDirection.South; break;
                case EntityDirection.NorthEast: opposite = EntityDirection.SouthWest; break;
                case EntityDirection.East: opposite = EntityDirection.West; break;
                case EntityDirection.SouthEast: opposite = EntityDirection.NorthWest; break;
                case EntityDirection.South: opposite = EntityDirection.North; break;
                case EntityDirection.SouthWest: opposite = EntityDirection.NorthEast; break;
                case EntityDirection.West: opposite = EntityDirection.East; break;
                case EntityDirection.NorthWest: opposite = EntityDirection.SouthEast; break;
            }
            return opposite;
        }
    }


}
