/*
 * Holds the entities of one isometric scene and draws them through the shared IsoEngine graphics
 * device, buffers and effect shaders. Update calls each entity's Anim.Update and marks Object
 * entities that lie off screen. Render draws on one call in every DrawFrameSkip + 1 and picks one
 * of two renderers. The optimised renderer fills BackgroundBuffer once via RenderBackground, which
 * then retypes background entities to None; each frame after that it prepares scenery and objects,
 * copies the buffer onto Surface, and draws scenery then objects, with shader passes for effect
 * entities. The simple renderer prepares and draws every layer each frame in one batch.
 */
using System;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Melrivik.Iso {
    public class Scene {
        /// <summary>
        /// Set by whichever renderer runs first and never reset in this class, so RenderOptimised
        /// calls RenderBackground at most once.
        /// </summary>
        private bool _backgroundRendered = false;
        private Color _highlightColourObject = new Color(0, 255, 0);
        private Color _highlightColourScenary = new Color(255, 0, 255);
        private Color _highlightColourBackground = new Color(100, 100, 255);
        /// <summary>
        /// Counts the Render calls still to skip before the next draw.
        /// </summary>
        private int _frameSkipCounter = 0;

        public Vector2 RenderOrigin { get; set; }
        public EntityList Entities { get; set; }
        /// <summary>
        /// Reports true once either renderer has run.
        /// </summary>
        public bool BackgroundRendered { get => _backgroundRendered; }

        public Scene() {
            this.Entities = new EntityList();
            RenderOrigin = new Vector2(240, 235);
        }

        /// <summary>
        /// Calls Destroy on each entity, then clears both BackgroundBuffer and Surface to the scene
        /// background colour, leaving Surface as the render target.
        /// </summary>
        public void Clear() {
            foreach (Entity curEntity in this.Entities) {
                curEntity.Destroy();
            }

            IsoEngine.Graphics.SetRenderTarget(IsoEngine.BackgroundBuffer);
            IsoEngine.Graphics.Clear(IsoEngine.SceneBackgroundColour);
            IsoEngine.Graphics.SetRenderTarget(IsoEngine.Surface);
            IsoEngine.Graphics.Clear(IsoEngine.SceneBackgroundColour);
        }

        /// <summary>
        /// Places a repeatX by repeatY grid of entities of one type, all with the same id, stepping
        /// by the type's footprint. A type with SizeX 2 and SizeY 3, repeated 2 by 2 from (10,10),
        /// gives positions (10,10), (10,13), (12,10) and (12,13), added in that order. A repeat of
        /// zero adds nothing.
        /// </summary>
        public void AddEntity(string id, string typeID, int posX, int posY, int posZ, int repeatX, int repeatY) {
            DataDefinition.DefEntityType curType = IsoEngine.EntityManager.GetEntityTypeDefinition(typeID);
            int sizeX = curType.Size.SizeX;
            int sizeY = curType.Size.SizeY;
            
            for (int x = 0; x < repeatX; x++) {
                for (int y = 0; y < repeatY; y++) {
                    Entity curEntity = IsoEngine.EntityManager.CreateEntity(id, typeID, posX + (x * sizeX), posY + (y * sizeY), posZ);
                    this.Entities.Add(curEntity);
                }
            }

        }
        /// <summary>
        /// Creates one entity at the given position, adds it to Entities and returns it so the
        /// caller can adjust it.
        /// </summary>
        public Entity AddEntity(string id, string typeID, int posX, int posY, int posZ) {
            Entity res = IsoEngine.EntityManager.CreateEntity(id, typeID, posX, posY, posZ);
            this.Entities.Add(res);
            return res;
        }

        /// <summary>
        /// Only Object entities get IsOutOfView set here. The test uses ScreenVector as last
        /// refreshed during rendering, since Update does not refresh it.
        /// </summary>
        public void Update() {
            foreach (Entity curEntity in this.Entities) {
                // Animate
                curEntity.Anim.Update(curEntity);

                // Cull off screen objects
                if (curEntity.RenderType == RenderTypes.Object) {
                    // An entity is out of view when it lies wholly above or left of the view, or
                    // starts past its bottom or right edge. With ViewWidth 800, an image at X 801
                    // is culled, while one at X -10 with width 20 is kept.
                    curEntity.IsOutOfView = ((curEntity.Position.ScreenVector.Y + curEntity.ImageHeight < 0) ||
                                              (curEntity.Position.ScreenVector.X + curEntity.ImageWidth < 0) ||
                                              (curEntity.Position.ScreenVector.Y > IsoEngine.ViewHeight) ||
                                              (curEntity.Position.ScreenVector.X > IsoEngine.ViewWidth));
                }
            }
        }

        /// <summary>
        /// Draws Background entities into BackgroundBuffer, then retypes them to None so later
        /// passes in either render mode skip them. Scenery entities are prepared alongside them.
        /// </summary>
        public void RenderBackground() {
            // A local batch is created here and disposed at the end, separate from the one Render
            // receives.
            SpriteBatch spriteBatch = new SpriteBatch(IsoEngine.Graphics);
            bool colourSwap = false;

            // First render all scenary into image
            foreach (Entity curEntity in Entities) {
                // Unlike the per-frame renderers, this preparation pass skips invisible entities
                // and ignores the Draw flags.
                if (curEntity.Visible) {
                    if ((curEntity.RenderType == RenderTypes.Background) || (curEntity.RenderType == RenderTypes.Scenary)) {
                        curEntity.Position.RefreshScreenProperties();
                        curEntity.PrepareMask(spriteBatch, this.Entities, false);
                        curEntity.PrepareShadow(spriteBatch, this.Entities);
                        curEntity.PrepareLiveImage(spriteBatch);
                    }
                }
            }

            // Render background top stream
            IsoEngine.Graphics.SetRenderTarget(IsoEngine.BackgroundBuffer);
            IsoEngine.Graphics.Clear(IsoEngine.SceneBackgroundColour);

            // Standard background entities
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
            foreach (Entity curEntity in this.Entities) {
                if (curEntity.Visible) {
                    if (curEntity.RenderType == RenderTypes.Background) {
                        // Colour-swapped backgrounds are left out of this batch and drawn
                        // afterwards in the shader pass, so they end up over the plain backgrounds
                        // regardless of list order.
                        if (curEntity.ColourSwapR > -1) {
                            colourSwap = true;
                        } else {
                            spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                        }
                    }
                }
            }
            spriteBatch.End();

            // Effect shaders
            if (colourSwap) {
                foreach (Entity curEntity in Entities) {
                    if (curEntity.Visible) {
                        if (curEntity.RenderType == RenderTypes.Background) {
                            if (curEntity.ColourSwapR > -1) {
                                IsoEngine.ColourSwap.Parameters["r"].SetValue(curEntity.ColourSwapR);
                                IsoEngine.ColourSwap.Parameters["g"].SetValue(curEntity.ColourSwapG);
                                IsoEngine.ColourSwap.Parameters["b"].SetValue(curEntity.ColourSwapB);

                                // Each swapped entity gets its own Immediate batch so that the r,
                                // g and b values set just above apply to its draw. In one Deferred
                                // batch, every draw would use whatever values were set last.
                                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.ColourSwap);
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                                spriteBatch.End();
                            }
                        }
                    }
                }
            }

            // Reset render target
            IsoEngine.Graphics.SetRenderTarget(null);

            // Every Background entity is retyped, including invisible ones that were never drawn
            // into the buffer.
            foreach (Entity curEntity in Entities) {
                if (curEntity.RenderType == RenderTypes.Background) {
                    curEntity.RenderType = RenderTypes.None;
                }
            }

            spriteBatch.Dispose();
        }

        /// <summary>
        /// With DrawFrameSkip 2, calls go draw, skip, skip, draw, and skipped calls do no drawing
        /// at all.
        /// </summary>
        public void Render(SpriteBatch spriteBatch) {
            // Check for frame counter to determine when to refresh screen
            if (_frameSkipCounter > 0) {
                _frameSkipCounter -= 1;
                return;
            }

            if (IsoEngine.OptimisedDraw) {
                // Optimised Renderer
                RenderOptimised(spriteBatch);
            } else {
                // Simple Renderer
                RenderNoneOptimised(spriteBatch);
            }

            // Reset frame counter
            _frameSkipCounter = IsoEngine.DrawFrameSkip;
        }

        /// <summary>
        /// Writes one Entity element per entity, in list order, with Type, Render, X, Y, Z, ScreenX
        /// and ScreenY children. Numbers use the current culture's formatting, and background
        /// entities already folded into the buffer appear with Render None.
        /// </summary>
        public XmlDocument ToXml() {
            XmlDocument xmlDoc = new XmlDocument();

            // Start outer tags
            XmlElement outerNode = xmlDoc.CreateElement("Scene");
            xmlDoc.AppendChild(outerNode);

            // Iterate through entities
            foreach (Entity curEntity in this.Entities) {
                // Create entity node
                XmlElement entityNode = xmlDoc.CreateElement("Entity");
                AppendEntityNodeChild(xmlDoc, entityNode, "Type", curEntity.TypeID);
                AppendEntityNodeChild(xmlDoc, entityNode, "Render", curEntity.RenderType.ToString());
                AppendEntityNodeChild(xmlDoc, entityNode, "X", curEntity.Position.X.ToString());
                AppendEntityNodeChild(xmlDoc, entityNode, "Y", curEntity.Position.Y.ToString());
                AppendEntityNodeChild(xmlDoc, entityNode, "Z", curEntity.Position.Z.ToString());
                AppendEntityNodeChild(xmlDoc, entityNode, "ScreenX", curEntity.Position.ScreenVector.X.ToString());
                AppendEntityNodeChild(xmlDoc, entityNode, "ScreenY", curEntity.Position.ScreenVector.Y.ToString());

                outerNode.AppendChild(entityNode);
            }

            return xmlDoc;
        }

        private void AppendEntityNodeChild(XmlDocument xmlDoc, XmlElement entityNode, string childName, string childValue) {
            XmlElement newNode = xmlDoc.CreateElement(childName);
            newNode.InnerText = childValue;
            entityNode.AppendChild(newNode);
        }


        #region Render Modes
        /// <summary>
        /// The per-frame path for OptimisedDraw: the background comes from the cached buffer, while
        /// scenery and objects are prepared and drawn again on every call.
        /// </summary>
        private void RenderOptimised(SpriteBatch spriteBatch) {
            if (!_backgroundRendered) {
                RenderBackground();
                _backgroundRendered = true;
            }

            // First render all scenary and entity images into image
            foreach (Entity curEntity in Entities) {
                // Preparation depends only on type and Draw flag, so invisible or culled entities
                // are still prepared.
                if ((curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                    (curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) {
                    curEntity.Position.RefreshScreenProperties();
                    curEntity.PrepareMask(spriteBatch, this.Entities, true);
                    curEntity.PrepareShadow(spriteBatch, this.Entities);
                    curEntity.PrepareLiveImage(spriteBatch);
                }
            }

            IsoEngine.Graphics.SetRenderTarget(IsoEngine.Surface);
            IsoEngine.Graphics.Clear(IsoEngine.SceneBackgroundColour);

            // Render background top stream
            if (IsoEngine.DrawBackground) {
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
                // Without this draw, Surface holds only the clear colour under the scenery and
                // objects.
                spriteBatch.Draw(IsoEngine.BackgroundBuffer, new Vector2(0, 0), Color.White);
                spriteBatch.End();
            }

            // Render remaining layers
            for (int i = 0; i < 2; i++) {
                // Pass 0 draws scenery and pass 1 draws objects, so objects always land on top of
                // scenery.
                bool whiteOut = false;
                bool monochrome = false;
                bool colourSwap = false;

                // render scenary
                spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
                // Plain entities are batched in list order. An entity with an effect is held back
                // for the shader passes below, chosen by priority: WhiteOut, then monochrome, then
                // colour swap. The flags record whether each pass is needed.
                foreach (Entity curEntity in this.Entities) {
                    if (((i == 0 && curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                         (i == 1 && curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) &&
                         curEntity.Visible && !curEntity.IsOutOfView) {

                        // Get effect parameters
                        if (curEntity.WhiteOut) {
                            whiteOut = true;
                        } else if (curEntity.MonochromeR > -1) {
                            monochrome = true;
                        } else if (curEntity.ColourSwapR > -1) {
                            colourSwap = true;
                        } else {
                            spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                        }
                    }
                }
                spriteBatch.End();

                // Effect shaders
                if (whiteOut) {
                    // White-out takes no per-entity parameters, so one batch covers all such
                    // entities in this layer.
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.WhiteOutRender);
                    foreach (Entity curEntity in this.Entities) {
                        if (((i == 0 && curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                             (i == 1 && curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) &&
                             curEntity.Visible) {
                            if (curEntity.WhiteOut) {
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                            }
                        }
                    }
                    spriteBatch.End();
                }

                if (monochrome) {
                    // Monochrome and colour-swap entities each get their own Immediate batch,
                    // because the shader colour is set per entity before Begin.
                    foreach (Entity curEntity in this.Entities) {
                        if (((i == 0 && curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                             (i == 1 && curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) &&
                             curEntity.Visible) {
                            if (curEntity.MonochromeR > -1) {
                                IsoEngine.MonochromeRender.Parameters["r"].SetValue(curEntity.MonochromeR);
                                IsoEngine.MonochromeRender.Parameters["g"].SetValue(curEntity.MonochromeG);
                                IsoEngine.MonochromeRender.Parameters["b"].SetValue(curEntity.MonochromeB);

                                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.MonochromeRender);
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                                spriteBatch.End();
                            }
                        }
                    }
                }

                // Within a layer, effect entities are drawn after all plain ones, in the order
                // white-out, monochrome, colour swap.
                if (colourSwap) {
                    foreach (Entity curEntity in Entities) {
                        if (((i == 0 && curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                             (i == 1 && curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) &&
                             curEntity.Visible) {
                            if (curEntity.ColourSwapR > -1) {
                                IsoEngine.ColourSwap.Parameters["r"].SetValue(curEntity.ColourSwapR);
                                IsoEngine.ColourSwap.Parameters["g"].SetValue(curEntity.ColourSwapG);
                                IsoEngine.ColourSwap.Parameters["b"].SetValue(curEntity.ColourSwapB);

                                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, IsoEngine.ColourSwap);
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                                spriteBatch.End();
                            }
                        }
                    }
                }
            }

            // Reset render target
            IsoEngine.Graphics.SetRenderTarget(null);
        }
        /// <summary>
        /// Prepares and draws background, scenery and objects on every call, all in a single
        /// deferred batch in list order, with no effect shaders.
        /// </summary>
        private void RenderNoneOptimised(SpriteBatch spriteBatch) {
            // Sets the flag without filling BackgroundBuffer, so if OptimisedDraw is switched on
            // later, RenderOptimised will not call RenderBackground.
            if (!_backgroundRendered) {
                _backgroundRendered = true;
            }

            foreach (Entity curEntity in Entities) {
                if ((curEntity.RenderType == RenderTypes.Background && IsoEngine.DrawBackground) ||
                    (curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                    (curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) {
                    curEntity.Position.RefreshScreenProperties();
                    curEntity.PrepareMask(spriteBatch, this.Entities, true);
                    curEntity.PrepareShadow(spriteBatch, this.Entities);
                    curEntity.PrepareLiveImage(spriteBatch);
                }
            }

            IsoEngine.Graphics.SetRenderTarget(IsoEngine.Surface);
            IsoEngine.Graphics.Clear(IsoEngine.SceneBackgroundColour);

            // Layer order here is list order alone; objects appear over scenery only if they come
            // later in Entities.
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null);
            foreach (Entity curEntity in this.Entities) {
                if (((curEntity.RenderType == RenderTypes.Background && IsoEngine.DrawBackground) ||
                     (curEntity.RenderType == RenderTypes.Scenary && IsoEngine.DrawScenary) ||
                     (curEntity.RenderType == RenderTypes.Object && IsoEngine.DrawObjects)) &&
                     curEntity.Visible && !curEntity.IsOutOfView) {

                    // Draw layer hightlights ?
                    if (IsoEngine.DrawLayerHighlights) {
                        // When highlights are on, each entity is tinted with its layer colour
                        // instead of drawn normally, and continue skips the normal draw.
                        switch (curEntity.RenderType) {
                            case RenderTypes.Object:
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, _highlightColourObject);
                                break;
                            case RenderTypes.Scenary:
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, _highlightColourScenary);
                                break;
                            case RenderTypes.Background:
                                spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, _highlightColourBackground);
                                break;
                        }
                        continue;
                    }

                    if (!curEntity.Visible) {
                        spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, new Color(150, 150, 255));
                    } else {
                        spriteBatch.Draw(curEntity.LiveImage, curEntity.Position.ScreenVector, Color.White);
                    }
                }
            }
            spriteBatch.End();

            // Reset render target
            IsoEngine.Graphics.SetRenderTarget(null);
        }
        #endregion
    }

}
