/*
 * Draws one frame of the game screen into BackBuffer. It works as a chain of SpriteBatch passes:
 * the room image, with an optional tint, then extras for the current state, then foreground
 * overlays, the HUD, pocket items, the character panel, messages and any popup. Each Begin is
 * paired with an End before the next pass starts. Draw shares fields with the rest of GameLoop and
 * also advances several of them, such as the room fade, the flash counter, the key animation, the
 * skeleton key gauge, the message timer and the map marker blink. Because of this, animation speed
 * depends on how often Draw is called.
 */
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace Melrivik.Modules
{
    public partial class GameLoop : ModuleBase
    {
        /// <summary>
        /// While frozen, nothing is drawn unless a single-step advance is requested. When a frame
        /// is drawn, the scene is rendered before BackBuffer becomes the target, and the room is
        /// later copied out of IsoEngine.Surface. The first SpriteBatch pass is opened in the flash
        /// section and closed in the state switch, so every case of that switch must call End
        /// exactly once.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (!_freeze || _freezeAdvance)
            {
                // Scene rendering comes first, before the clear and before the switch to
                // BackBuffer. Everything drawn after the switch reads the finished room from
                // IsoEngine.Surface.
                IsoEngine.Scene.Render(GraphicsManager.MainSpriteBatch);
                IsoEngine.Graphics.Clear(Color.Black);
                // The reflected entities are collected now but drawn only later, and only on the
                // same frames the room image is drawn.
                var mirrorEntityList = SetupMirrorReflection();

                // Every pass below draws into BackBuffer.
                GraphicsManager.SetRenderTarget(BackBuffer);

                #region Determine Room Visibility & Start Spritebatch

                #region Flash Effect

                // A zero counter means no flash, so the room fades in by 0.25 per frame, but only
                // once the background has been rendered. Starting from 0, the fade goes 0.25, 0.5,
                // 0.75, 1, so the room appears on the fourth frame.
                if (_flashEffectCounter == 0)
                {
                    if (_roomFade < 1f && IsoEngine.Scene.BackgroundRendered)
                    {
                        _roomFade += 0.25f;

                        // The room is drawn only when _roomFade equals exactly 1, so any overshoot
                        // must be clamped. For example, a start of 0.1 steps through 0.35, 0.6 and
                        // 0.85 to 1.1, and without the clamp the room would never appear.
                        if (_roomFade > 1f) // Correct for overshoot
                            _roomFade = 1f;
                    }

                    // This plain deferred batch stays open; the state switch below ends it.
                    GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
                }
                else
                {
                    // During a flash the fade-in is skipped, so the room shows at once under the
                    // tint.
                    _roomFade = 1f;

                    // The keep-grey shader receives the stored flash colour directly, because
                    // those fields are already floats.
                    if (_flashEffectKeepGrey)
                    {
                        GraphicsManager.EffectMonochromeKeepGrey.Parameters["r"].SetValue(_flashEffectR);
                        GraphicsManager.EffectMonochromeKeepGrey.Parameters["g"].SetValue(_flashEffectG);
                        GraphicsManager.EffectMonochromeKeepGrey.Parameters["b"].SetValue(_flashEffectB);

                        GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, GraphicsManager.EffectMonochromeKeepGrey, null);
                    }
                    else
                    {
                        // When random flashing is on and effects are enabled, each frame picks a
                        // palette colour from GetRandomInt(9, 14) and scales its bytes to the 0..1
                        // range the shader expects; for example, R = 255 becomes 1f. Otherwise the
                        // stored flash colour is used.
                        if (_flashEffectRandom && ConfigHelper.DrawEffects)
                        {
                            var colour = GraphicsManager.GetColour(GameHelper.GetRandomInt(9, 14));
                            GraphicsManager.EffectMonochrome.Parameters["r"].SetValue(colour.R / 255f);
                            GraphicsManager.EffectMonochrome.Parameters["g"].SetValue(colour.G / 255f);
                            GraphicsManager.EffectMonochrome.Parameters["b"].SetValue(colour.B / 255f);
                        }
                        else
                        {
                            GraphicsManager.EffectMonochrome.Parameters["r"].SetValue(_flashEffectR);
                            GraphicsManager.EffectMonochrome.Parameters["g"].SetValue(_flashEffectG);
                            GraphicsManager.EffectMonochrome.Parameters["b"].SetValue(_flashEffectB);
                        }

                        // The shader parameters are set before Begin, and the batch uses immediate
                        // sort with the monochrome effect. The room and mirror sprites drawn in
                        // the switch below are all tinted by it.
                        GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, GraphicsManager.EffectMonochrome, null);
                    }

                    // One tick is used per drawn frame, so the flash lasts as many frames as the
                    // counter held. The first frame back at zero takes the fade path.
                    _flashEffectCounter--;
                }

                #endregion

                // Each branch must close the batch opened above. The default branch only ends it,
                // so other states draw no room image.
                switch (_state)
                {
                    case GameLoopState.Normal:
                    case GameLoopState.Generating:
                    case GameLoopState.Landed:
                    case GameLoopState.AtTheEnd:
                    case GameLoopState.LivesGone:
                    case GameLoopState.Dying:
                        // For these states the room and its reflections are drawn only after the
                        // fade reaches exactly 1; until then the screen stays black behind the
                        // HUD.
                        if (_roomFade == 1.0f)
                        {
                            // The destination is the room's own render offset plus the horizontal
                            // and vertical scroll offsets and the shake offsets. The source is
                            // always the top-left view-sized area of the surface.
                            var screenRect = new Rectangle(MapManager.CurrentRoom.RenderOffset.X + _renderOffsetX + _mushroomOffsetX, MapManager.CurrentRoom.RenderOffset.Y + _roomOffsetY + _mushroomOffsetY, IsoEngine.ViewWidth, IsoEngine.ViewHeight);
                            GraphicsManager.MainSpriteBatch.Draw(IsoEngine.Surface, screenRect, new Rectangle(0, 0, IsoEngine.ViewWidth, IsoEngine.ViewHeight), Color.White);

                            // Mirror entities get the same extra offsets as the room, so they stay
                            // aligned with it when it shakes or scrolls.
                            foreach (var entity in mirrorEntityList) // Mirror
                                GraphicsManager.Draw(entity.LiveImage, new Vector2(entity.Position.ScreenVector.X + _renderOffsetX + _mushroomOffsetX, entity.Position.ScreenVector.Y + _roomOffsetY + _mushroomOffsetY), Color.White);
                        }

                        GraphicsManager.MainSpriteBatch.End();
                        break;
                    case GameLoopState.Falling:
                        {
                            // While falling, the room slides down 15 pixels per counter tick from
                            // a base of 10 below its offset, and the horizontal extras are
                            // ignored. At counter 4, for example, the room is drawn 70 plus
                            // _roomOffsetY pixels down.
                            var screenRect = new Rectangle(MapManager.CurrentRoom.RenderOffset.X, MapManager.CurrentRoom.RenderOffset.Y + (_stateCounter * 15) + _roomOffsetY + 10, IsoEngine.ViewWidth, IsoEngine.ViewHeight);
                            GraphicsManager.MainSpriteBatch.Draw(IsoEngine.Surface, screenRect, new Rectangle(0, 0, IsoEngine.ViewWidth, IsoEngine.ViewHeight), Color.White);

                            // The shaft rises 13 pixels for every two ticks, because the counter
                            // is halved with integer division. At counter 0 it sits at y -780; at
                            // counter 20 it sits at -(50 * 13) = -650.
                            GraphicsManager.Draw(Shaft, new Vector2(190, -((60 - (_stateCounter / 2)) * 13)), Color.White);

                            // The player is drawn in this batch only when not invincible. The
                            // invincible version is drawn after End, in a separate tinted pass.
                            if (_invincibilityCounter == 0)
                            {
                                // The falling frame index is _fallFrameBase plus _fallFrame, and
                                // the sprite climbs 2 pixels per tick from y 133.
                                GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, GameVariation.PlayerCharacter.ToString(), _fallFrameBase + _fallFrame, true), new Vector2(216, 133 - (_stateCounter * 2)), Color.White);

                                // The crown sits at x 236 when facing east (south-east or
                                // north-east) and at x 232 when facing west. It rises with the
                                // player and is lifted further by _hatFallOffset. Any other facing
                                // draws no crown.
                                if (GameVariation.PlayerCharacter == GameVariation.PlayerType.Princess)
                                {
                                    switch (_player.IsoObject.Facing)
                                    {
                                        case EntityDirection.SouthEast:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(236, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.SouthWest:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(232, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthEast:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(236, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthWest:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(232, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                    }
                                }

                                // Witch hat frames are 22-pixel rows in one strip. East-facing
                                // uses row _hatFallFrame, and west-facing starts two rows down, at
                                // y 44. For example, west-facing frame 1 reads source y 66.
                                if (GameVariation.PlayerCharacter == GameVariation.PlayerType.Witch)
                                {
                                    switch (_player.IsoObject.Facing)
                                    {
                                        case EntityDirection.SouthEast:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, _hatFallFrame * 22, 25, 22), new Vector2(229, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.SouthWest:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, 44 + (_hatFallFrame * 22), 25, 22), new Vector2(226, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthEast:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, _hatFallFrame * 22, 25, 22), new Vector2(229, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthWest:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, 44 + (_hatFallFrame * 22), 25, 22), new Vector2(226, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                    }
                                }
                            }

                            // This End closes the batch begun in the flash section.
                            GraphicsManager.MainSpriteBatch.End();

                            // An invincible player is redrawn through the monochrome shader tinted
                            // with _invincibilityColour. The same frame and headwear positions are
                            // used as in the untinted path, so the two copies must be changed
                            // together.
                            if (_invincibilityCounter > 0)
                            {
                                var playerFrame = IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, GameVariation.PlayerCharacter.ToString(), _fallFrameBase + _fallFrame, true);

                                GraphicsManager.EffectMonochrome.Parameters["r"].SetValue(_invincibilityColour.R / 255f);
                                GraphicsManager.EffectMonochrome.Parameters["g"].SetValue(_invincibilityColour.G / 255f);
                                GraphicsManager.EffectMonochrome.Parameters["b"].SetValue(_invincibilityColour.B / 255f);
                                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, GraphicsManager.EffectMonochrome, null);
                                GraphicsManager.Draw(playerFrame, new Vector2(216, 133 - (_stateCounter * 2)), Color.White);

                                if (GameVariation.PlayerCharacter == GameVariation.PlayerType.Princess)
                                {
                                    switch (_player.IsoObject.Facing)
                                    {
                                        case EntityDirection.SouthEast:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(236, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.SouthWest:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(232, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthEast:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(236, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthWest:
                                            GraphicsManager.Draw(CrownStretchV, new Vector2(232, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                    }
                                }

                                if (GameVariation.PlayerCharacter == GameVariation.PlayerType.Witch)
                                {
                                    switch (_player.IsoObject.Facing)
                                    {
                                        case EntityDirection.SouthEast:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, _hatFallFrame * 22, 25, 22), new Vector2(229, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.SouthWest:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, 44 + (_hatFallFrame * 22), 25, 22), new Vector2(226, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthEast:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, _hatFallFrame * 22, 25, 22), new Vector2(229, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                        case EntityDirection.NorthWest:
                                            GraphicsManager.Draw(WitchHat, new Rectangle(0, 44 + (_hatFallFrame * 22), 25, 22), new Vector2(226, 148 - (_stateCounter * 2) - _hatFallOffset), Color.White);
                                            break;
                                    }
                                }

                                GraphicsManager.MainSpriteBatch.End();
                            }
                        }
                        break;
                    // States not listed above draw no room; they only close the pending batch.
                    default:
                        GraphicsManager.MainSpriteBatch.End();
                        break;
                }

                #endregion

                #region Foreground Elements

                // This batch holds the screen-tear overlay, the game-over panel and the HUD border
                // text, up to the End before the pocket items.
                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                // After tick 120 of generation, the two tear halves slide inward by 4 pixels per
                // tick and stop at tick 280. At tick 200 the width is (280 - 200) * 4 = 320, so
                // the left half is at x -310 and the right half at 550; from 280 on they rest at
                // 10 and 230.
                if (_state == GameLoopState.Generating && _stateCounter > 120)
                {
                    var maxWidth = 0;

                    if (_stateCounter < 280)
                        maxWidth = (280 - _stateCounter) * 4;

                    GraphicsManager.Draw(GraphicsManager.ScreenTearLeft, new Vector2(-maxWidth + 10, 0), Color.White);
                    GraphicsManager.Draw(GraphicsManager.ScreenTearRight, new Vector2(230 + maxWidth, 0), Color.White);
                }

                // The top and bottom black bars are LIVES_GONE_TIME minus the counter in height,
                // so they shrink as the counter rises and vanish once it reaches LIVES_GONE_TIME.
                if (_state == GameLoopState.LivesGone)
                {
                    GraphicsManager.Draw(GraphicsManager.ScreenStipple, new Vector2(0, 0), Color.White);
                    GraphicsManager.DrawRectangle(new Rectangle(0, 0, GraphicsManager.ScreenWidth, LIVES_GONE_TIME - _stateCounter), GraphicsManager.GetColour(0));
                    GraphicsManager.DrawRectangle(new Rectangle(0, GraphicsManager.ScreenHeight - (LIVES_GONE_TIME - _stateCounter), GraphicsManager.ScreenWidth, LIVES_GONE_TIME - _stateCounter), GraphicsManager.GetColour(0));

                    // The border stays palette colour 9 until tick 141, then steps up one index
                    // every 30 ticks. For example, tick 171 gives 10 and tick 201 gives 11.
                    var borderColour = _stateCounter < 141 ? GraphicsManager.GetColour(9) : GraphicsManager.GetColour(9 + ((_stateCounter - 141) / 30));
                    GraphicsManager.Draw(GameOverBorder, new Vector2(160, _popupPosition + 43), borderColour);
                    GraphicsManager.DrawText(Font.Main, 240, (int)_popupPosition + 72, "Game Over", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(14));
                    GraphicsManager.DrawText(Font.Main, 240, (int)_popupPosition + 95, "Time Taken: " + _timeTaken, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));
                    GraphicsManager.DrawText(Font.Main, 240, (int)_popupPosition + 108, "Rooms Visited: " + _roomsVisited + "%", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7));
                    // Three skulls 20 pixels apart bob on one sine wave, with phases 2 radians
                    // apart. Truncating sin * 2 to int keeps each within 2 pixels of its rest
                    // position.
                    GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, "Skull1", 0, true, true), new Vector2(211, _popupPosition + 133 + (int)(System.Math.Sin(_gameOverSkullAngle) * 2)), Color.White);
                    GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, "Skull1", 0, true, true), new Vector2(231, _popupPosition + 133 + (int)(System.Math.Sin(_gameOverSkullAngle + 2.0d) * 2)), Color.White);
                    GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, "Skull1", 0, true, true), new Vector2(251, _popupPosition + 133 + (int)(System.Math.Sin(_gameOverSkullAngle + 4.0d) * 2)), Color.White);
                }

                #region HUD

                // The source is inset by _hudFrameOffset on the left, right and top and stretched
                // to the full border size, which zooms the frame. The vines below are drawn only
                // when the inset is zero.
                GraphicsManager.Draw(Border, new Rectangle(0, 0, Border.Width, Border.Height), new Rectangle(_hudFrameOffset, _hudFrameOffset, Border.Width - (_hudFrameOffset * 2), Border.Height), _borderColour);

                if (_hudFrameOffset == 0)
                {
                    GraphicsManager.Draw(BorderTopVine, Vector2.Zero, GraphicsManager.GetColour(_vineColour));
                    GraphicsManager.Draw(BorderLeftVine, new Vector2(0, 44), GraphicsManager.GetColour(_vineColour));
                    GraphicsManager.Draw(BorderRightVine, new Vector2(434, 44), GraphicsManager.GetColour(_vineColour));
                }

                GraphicsManager.Draw(HudLeft, new Vector2(_hudLeftPos, 185), Color.White);
                GraphicsManager.Draw(HudRight, new Vector2(_hudRightPos, 185), Color.White);
                // The clock text moves down with the frame inset.
                GraphicsManager.DrawText(Font.Main, 223, _hudFrameOffset + 9, _timeString, GraphicsManager.Alignment.Left, GraphicsManager.GetColour(15));

                // The pockets need their own batches, some with a shader, so this batch ends
                // first.
                GraphicsManager.MainSpriteBatch.End();
                #region Pocket Items

                // The three main keys held in exactly this order, with the pocket offset index on
                // the last x,y pair of _pocketOffsets, replace the normal pocket display with the
                // combined key animation.
                if (_pockets[0].EntityType == "MainKey3" &&
                    _pockets[1].EntityType == "MainKey2" &&
                    _pockets[2].EntityType == "MainKey1" &&
                    _pocketOffsetIndex == _pocketOffsets.Length - 2)
                {
                    // Bounce in current pocket
                    GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                    // While the delay is above 4, the key flickers between frames 11 and 0 on a
                    // cycle of 8. For example, delay 9 gives 9 % 8 = 1, so frame 11; delay 10
                    // gives 2, so frame 0.
                    if (_mainKeyFrameDelay > 4)
                    {
                        var frame = 0;

                        if ((_mainKeyFrameDelay % 8) < 2)
                            frame = 11;

                        GraphicsManager.Draw(MainKeyAnimation, new Rectangle(0, frame * 40, 71, 40), new Vector2(29, 202), Color.White);
                    }
                    else
                        GraphicsManager.Draw(MainKeyAnimation, new Rectangle(0, _mainKeyFrame * 40, 71, 40), new Vector2(29, 202), Color.White);

                    GraphicsManager.MainSpriteBatch.End();

                    // The delay ticks down once per drawn frame; at zero it resets to 4 and steps
                    // the bounce.
                    _mainKeyFrameDelay--;

                    if (_mainKeyFrameDelay <= 0)
                    {
                        _mainKeyFrameDelay = 4;

                        // The bounce moves one frame every 4 drawn frames, from 6 up to 10 and
                        // back down to 6, so frames 6 and 10 are turning points.
                        if (_mainKeyFrameDir == 1)
                        {
                            _mainKeyFrame++;

                            if (_mainKeyFrame == 10)
                                _mainKeyFrameDir = -1;
                        }
                        else
                        {
                            _mainKeyFrame--;

                            if (_mainKeyFrame == 6)
                                _mainKeyFrameDir = 1;
                        }
                    }
                }
                else
                {
                    // Otherwise each of the three pockets is drawn on its own, and empty IDs are
                    // skipped.
                    for (var i = 0; i < 3; i++)
                    {
                        if (_pockets[i].ID != string.Empty)
                        {
                            // Pockets step diagonally, 24 pixels right and 12 down per slot, and
                            // are shifted by the item's hotspot so its anchor lands on the slot.
                            // For example, slot 2 is based at _hudLeftPos + 86, y 241.
                            var pocketPositionX = _hudLeftPos + 38 + (i * 24) - IsoEngine.EntityManager.EntityDefinitionList[_pockets[i].EntityType].HotSpot.X;
                            var pocketPositionY = 217 + (i * 12) - IsoEngine.EntityManager.EntityDefinitionList[_pockets[i].EntityType].HotSpot.Y;
                            var pocketFrame = _pockets[i].Frame;

                            if (_pockets[i].ID != string.Empty && _pockets[i].IsVisible())
                            {
                                // A flashing item is drawn through the monochrome shader set to
                                // white, so it appears as a solid white silhouette.
                                if (_pockets[i].Flashing)
                                {
                                    GraphicsManager.EffectMonochrome.Parameters["r"].SetValue(1f);
                                    GraphicsManager.EffectMonochrome.Parameters["g"].SetValue(1f);
                                    GraphicsManager.EffectMonochrome.Parameters["b"].SetValue(1f);
                                    GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, GraphicsManager.EffectMonochrome, null);
                                }
                                else
                                    GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                                // The shadow and the item read the same x,y pair from their own
                                // offset tables at _pocketOffsetIndex. The item is also raised by
                                // its OffsetY, so it can hover above its shadow.
                                GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Shadow, _pockets[i].EntityType, pocketFrame, true), new Vector2(pocketPositionX + _pocketOffsetsShadow[_pocketOffsetIndex], pocketPositionY + _pocketOffsetsShadow[_pocketOffsetIndex + 1]), Color.White);
                                GraphicsManager.Draw(IsoEngine.EntityManager.GetEntityFrame(FrameType.Base, _pockets[i].EntityType, pocketFrame, true), new Vector2(pocketPositionX + _pocketOffsets[_pocketOffsetIndex], (pocketPositionY + _pocketOffsets[_pocketOffsetIndex + 1]) - _pockets[i].OffsetY), Color.White);

                                // This message is reached only when all three main keys are held
                                // but not in the order the branch above checks, and the pockets
                                // are on their last offset pair. It is drawn inside each visible
                                // pocket's pass.
                                if (_pockets.Contains("MainKey1") &&
                                    _pockets.Contains("MainKey2") &&
                                    _pockets.Contains("MainKey3") &&
                                    _pocketOffsetIndex == _pocketOffsets.Length - 2)
                                    GraphicsManager.DrawText(Font.Main, _hudLeftPos + 9, 253, "Wrong Order!", GraphicsManager.Alignment.Left, GraphicsManager.GetColour(14));

                                GraphicsManager.MainSpriteBatch.End();
                            }

                            // The usage gauges are drawn in a separate plain batch, whether or not
                            // the item itself is visible.
                            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                            if (_pockets[i].ID == "SkeletonKey")
                            {
                                // Drawing also drains the skeleton key: the sub-level drops by 1
                                // each drawn frame, and when it reaches zero one whole level is
                                // removed.
                                DrawPocketUsage(i, _skeletonKeyLevel, _skeletonKeySubLevel);

                                if (_skeletonKeySubLevel > 0)
                                {
                                    _skeletonKeySubLevel--;

                                    if (_skeletonKeySubLevel == 0)
                                        _skeletonKeyLevel--;
                                }
                            }

                            if (_pockets[i].ID == "Lightning")
                            {
                                // The usage is split into a whole level and a remainder. For
                                // example, 2 * USAGE_LEVEL + 3 gives level 3 and sub-usage 3; the
                                // level is one-based because of the + 1.
                                var lightningSubUsage = _lightningUsage - ((_lightningUsage / USAGE_LEVEL) * USAGE_LEVEL);
                                DrawPocketUsage(i, (_lightningUsage / USAGE_LEVEL) + 1, lightningSubUsage);
                            }

                            if (_pockets[i].ID == "Hourglass")
                            {
                                // The hourglass uses the same split as lightning, with its own
                                // counter.
                                var hourglassSubUsage = _hourglassUsage - ((_hourglassUsage / USAGE_LEVEL) * USAGE_LEVEL);
                                DrawPocketUsage(i, (_hourglassUsage / USAGE_LEVEL) + 1, hourglassSubUsage);
                            }

                            GraphicsManager.MainSpriteBatch.End();
                        }
                    }
                }
                #endregion

                // This batch draws the large character panel, the lives and any message, and it
                // stays open until the popup section.
                GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                // The panel rectangles are refreshed just before use, so the three layers below
                // reflect current health.
                RefreshHUDCharacterRectangles();

                // Three layers come from one sheet: the player, a skeleton overlay tinted with the
                // health colour, and a health line with its own palette colour.
                GraphicsManager.Draw(PlayerLarge, _playerLargeSource, _playerLargeDest, Color.White);
                GraphicsManager.Draw(PlayerLarge, _skeletonLargeSource, _skeletonLargeDest, _healthSkeletonColour);
                GraphicsManager.Draw(PlayerLarge, _healthLineSource, _healthLineDest, GraphicsManager.GetColour(_healthLineColour));

                // Lost lives use the frame at source x 88 and fill from the left. The next life to
                // go shows the animation at (_lifeAnim >> 3) * 22, changing every 8 ticks; for
                // example, _lifeAnim 17 picks x 44. Any other count draws no hearts.
                switch (_lives)
                {
                    case 3:
                        GraphicsManager.Draw(Life, new Rectangle((_lifeAnim >> 3) * 22, 0, 22, 30), new Vector2(_hudRightPos + 64, 210), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle(0, 0, 22, 30), new Vector2(_hudRightPos + 82, 219), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle(0, 0, 22, 30), new Vector2(_hudRightPos + 100, 228), Color.White);
                        break;
                    case 2:
                        GraphicsManager.Draw(Life, new Rectangle(88, 0, 22, 30), new Vector2(_hudRightPos + 64, 210), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle((_lifeAnim >> 3) * 22, 0, 22, 30), new Vector2(_hudRightPos + 82, 219), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle(0, 0, 22, 30), new Vector2(_hudRightPos + 100, 228), Color.White);
                        break;
                    case 1:
                        GraphicsManager.Draw(Life, new Rectangle(88, 0, 22, 30), new Vector2(_hudRightPos + 64, 210), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle(88, 0, 22, 30), new Vector2(_hudRightPos + 82, 219), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle((_lifeAnim >> 3) * 22, 0, 22, 30), new Vector2(_hudRightPos + 100, 228), Color.White);
                        break;
                    case 0:
                        GraphicsManager.Draw(Life, new Rectangle(88, 0, 22, 30), new Vector2(_hudRightPos + 64, 210), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle(88, 0, 22, 30), new Vector2(_hudRightPos + 82, 219), Color.White);
                        GraphicsManager.Draw(Life, new Rectangle(88, 0, 22, 30), new Vector2(_hudRightPos + 100, 228), Color.White);
                        break;
                }

                // The room name is hidden while falling and while the HUD frame is inset.
                if (_state != GameLoopState.Falling && _hudFrameOffset == 0)
                    GraphicsManager.DrawText(Font.Main, 240, 250, MapManager.CurrentRoom.Description, GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(7), 0);

                // A message slides up 8 pixels per frame while more than 13 frames remain. It
                // starts a wobble of 10 only if it lands exactly on y 218, and it drops 4 pixels
                // per frame during the last 12. At exactly 13 it holds still.
                if (_messageTimer > 0)
                {
                    if (_messageTimer > 13 && _messagePositionY > 218)
                    {
                        _messagePositionY -= 8;

                        if (_messagePositionY == 218)
                            _messageWobble = 10;
                    }

                    if (_messageTimer < 13)
                        _messagePositionY += 4;

                    var wobbledY = _messagePositionY;

                    // The wobble adds a random vertical jitter whose range shrinks by 1 each
                    // frame. It is applied only to this frame's drawing, not stored.
                    if (_messageWobble > 0)
                    {
                        wobbledY += GameHelper.GetRandomInt(-_messageWobble, _messageWobble);
                        _messageWobble--;
                    }

                    // The message box is drawn in two slices placed side by side, and the text
                    // starts where the second slice begins.
                    GraphicsManager.Draw(GraphicsManager.Message, _messageRectangle1, new Vector2(_messagePositionX, wobbledY), Color.White);
                    GraphicsManager.Draw(GraphicsManager.Message, _messageRectangle2, new Vector2(_messagePositionX + _messageRectangle1.Width, wobbledY), Color.White);
                    GraphicsManager.DrawText(Font.Main, _messagePositionX + _messageRectangle1.Width, wobbledY + 27, _message, GraphicsManager.Alignment.Left, GraphicsManager.GetColour(15));

                    _messageTimer--;
                }

                // This closes the batch opened for the character panel.
                GraphicsManager.MainSpriteBatch.End();
                #endregion

                #endregion

                #region Popups

                // Popups are drawn last, over everything else.
                if (_popup != PopupMode.None)
                {
                    if (_popup == PopupMode.Pause || _popup == PopupMode.Map)
                    {
                        // The pause popup uses palette colour 6 and the map uses 7. The border
                        // flash below adds 8 to these, giving 14 and 15.
                        var background = _popup == PopupMode.Map ? 7 : 6;

                        GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
                        GraphicsManager.Draw(GraphicsManager.ScreenStipple, new Vector2(0, 0), Color.White);

                        // Blue Box
                        GraphicsManager.DrawRectangle(new Rectangle(115, (int)_popupPosition + 5, 250, 210), GraphicsManager.GetColour(1));
                        // The pattern tiles are 56 pixels wide at x 115, 171, 227 and 283, plus a
                        // 20-pixel tile at 339. Together they cover x 115 to 359 along the top,
                        // and the same run is repeated along the bottom at +167.
                        GraphicsManager.Draw(MainMenu.BackgroundTop, new Rectangle(0, 51, 56, 48), new Vector2(115, _popupPosition + 5), GraphicsManager.GetColour(9));
                        GraphicsManager.Draw(MainMenu.BackgroundTop, new Rectangle(0, 51, 56, 48), new Vector2(171, _popupPosition + 5), GraphicsManager.GetColour(9));
                        GraphicsManager.Draw(MainMenu.BackgroundTop, new Rectangle(0, 51, 56, 48), new Vector2(227, _popupPosition + 5), GraphicsManager.GetColour(9));
                        GraphicsManager.Draw(MainMenu.BackgroundTop, new Rectangle(0, 51, 56, 48), new Vector2(283, _popupPosition + 5), GraphicsManager.GetColour(9));
                        GraphicsManager.Draw(MainMenu.BackgroundTop, new Rectangle(0, 51, 20, 48), new Vector2(339, _popupPosition + 5), GraphicsManager.GetColour(9));
                        GraphicsManager.Draw(MainMenu.BackgroundBottom, new Rectangle(0, 0, 56, 48), new Vector2(115, _popupPosition + 167), GraphicsManager.GetColour(0));
                        GraphicsManager.Draw(MainMenu.BackgroundBottom, new Rectangle(0, 0, 56, 48), new Vector2(171, _popupPosition + 167), GraphicsManager.GetColour(0));
                        GraphicsManager.Draw(MainMenu.BackgroundBottom, new Rectangle(0, 0, 56, 48), new Vector2(227, _popupPosition + 167), GraphicsManager.GetColour(0));
                        GraphicsManager.Draw(MainMenu.BackgroundBottom, new Rectangle(0, 0, 56, 48), new Vector2(283, _popupPosition + 167), GraphicsManager.GetColour(0));
                        GraphicsManager.Draw(MainMenu.BackgroundBottom, new Rectangle(0, 0, 20, 48), new Vector2(339, _popupPosition + 167), GraphicsManager.GetColour(0));
                        // The frame is drawn 5 pixels left and up from the box, so it surrounds
                        // the patterned area.
                        GraphicsManager.Draw(PopupBorder, new Vector2(110, _popupPosition), GraphicsManager.GetColour(background));

                        // Border Flash
                        if (_popupBorderEffectCounter >= 0)
                            GraphicsManager.Draw(PopupBorder, new Rectangle(_popupBorderEffectCounter + 15, 0, 20, 220), new Vector2(125 + _popupBorderEffectCounter, _popupPosition), GraphicsManager.GetColour(background + 8));

                        GraphicsManager.MainSpriteBatch.End();
                    }

                    // The chrome above is shared by pause and map, and this switch adds each
                    // popup's contents in new batches.
                    switch (_popup)
                    {
                        case PopupMode.Pause:
                            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);

                            // A quit option of -1 shows the menu. Option 0 or 1 moves the
                            // highlight to x 180 or 240, behind "No" or "Yes".
                            if (_quitOption > -1)
                            {
                                GraphicsManager.DrawText(Font.Main, 240, (int)_popupPosition + 74, "Are you sure you want to quit?", GraphicsManager.Alignment.Centre, Color.White, 1);
                                GraphicsManager.DrawRectangle(new Rectangle(180 + (_quitOption * 60), (int)_popupPosition + 104, 60, 30), GraphicsManager.GetColour(0));
                                GraphicsManager.DrawText(Font.Main, 210, (int)_popupPosition + 114, "No", GraphicsManager.Alignment.Centre, Color.White);
                                GraphicsManager.DrawText(Font.Main, 270, (int)_popupPosition + 114, "Yes", GraphicsManager.Alignment.Centre, Color.White);
                            }
                            else
                            {
                                // The highlight row is 53 + cursor * 30, which sits just above the
                                // text rows at 60, 90, 120 and 150, for cursor values 0 to 3.
                                GraphicsManager.DrawRectangle(new Rectangle(160, (int)_popupPosition + 53 + _popupCursor * 30, 160, 23), GraphicsManager.GetColour(0));

                                GraphicsManager.DrawText(Font.Main, 240, (int)_popupPosition + 60, "Continue", GraphicsManager.Alignment.Centre, Color.White);
                                GraphicsManager.DrawText(Font.Main, 223, (int)_popupPosition + 90, "Effects", GraphicsManager.Alignment.Right, Color.White);
                                GraphicsManager.DrawText(Font.Main, 223, (int)_popupPosition + 120, "Music", GraphicsManager.Alignment.Right, Color.White);
                                GraphicsManager.DrawText(Font.Main, 240, (int)_popupPosition + 150, "Quit", GraphicsManager.Alignment.Centre, Color.White);

                                // Ten bars sit 5 pixels apart, and a bar is lit (source x 36) when
                                // the volume exceeds i * 10. For example, volume 45 lights bars 0
                                // to 4. The black copy drawn 1 pixel lower acts as a shadow.
                                for (var i = 0; i < 10; i++)
                                {
                                    GraphicsManager.Draw(MainMenu.SoundBar, new Rectangle(SoundManager.SoundVolume > i * 10 ? 36 : 54, 0, 18, 9), new Vector2(229 + (i * 5), (int)_popupPosition + 92), Color.Black);
                                    GraphicsManager.Draw(MainMenu.SoundBar, new Rectangle(MusicManager.MusicVolume > i * 10 ? 36 : 54, 0, 18, 9), new Vector2(229 + (i * 5), (int)_popupPosition + 122), Color.Black);
                                    GraphicsManager.Draw(MainMenu.SoundBar, new Rectangle(SoundManager.SoundVolume > i * 10 ? 36 : 54, 0, 18, 9), new Vector2(229 + (i * 5), (int)_popupPosition + 91), Color.White);
                                    GraphicsManager.Draw(MainMenu.SoundBar, new Rectangle(MusicManager.MusicVolume > i * 10 ? 36 : 54, 0, 18, 9), new Vector2(229 + (i * 5), (int)_popupPosition + 121), Color.White);
                                }
                            }

                            GraphicsManager.MainSpriteBatch.End();
                            break;
                        case PopupMode.Map:
                            // The outline shader receives the minimap's pixel size. The map is
                            // then drawn twice, 2 pixels apart, so the lower copy shows beneath
                            // it.
                            GraphicsManager.EffectBlackOutline.Parameters["width"].SetValue((float)MapManager.MiniMap.Width);
                            GraphicsManager.EffectBlackOutline.Parameters["height"].SetValue((float)MapManager.MiniMap.Height);
                            GraphicsManager.EffectBlackOutline.Parameters["shadow"].SetValue(1f);
                            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, GraphicsManager.EffectBlackOutline, null);
                            GraphicsManager.Draw(MapManager.MiniMap, new Vector2(140, _popupPosition + 12), Color.White);
                            GraphicsManager.Draw(MapManager.MiniMap, new Vector2(140, _popupPosition + 10), Color.White);
                            GraphicsManager.MainSpriteBatch.End();
                            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
                            GraphicsManager.DrawText(Font.Main, 130, (int)_popupPosition + 20, MapManager.CurrentLevel, GraphicsManager.Alignment.Left, GraphicsManager.GetColour(15));

                            // The marker blinks on a 30-frame cycle: after the increment it is
                            // visible for values 1 to 24 and hidden for 25 to 30, then the counter
                            // resets to 0.
                            _mapMarkerFlash++;

                            if (_mapMarkerFlash < 25)
                            {
                                GraphicsManager.Draw(MapMarker, new Vector2(140 + _mapMarkerPosition.X, _popupPosition + _mapMarkerPosition.Y + 10), GraphicsManager.GetColour(12));

                                // A zero vector means no reaper position, so that second marker is
                                // skipped.
                                if (_grimReaperMapMarkerPosition != Vector2.Zero)
                                    GraphicsManager.Draw(MapMarker, new Vector2(140 + _grimReaperMapMarkerPosition.X, _popupPosition + _grimReaperMapMarkerPosition.Y + 10), GraphicsManager.GetColour(11));
                            }

                            if (_mapMarkerFlash == 30)
                                _mapMarkerFlash = 0;

                            GraphicsManager.MainSpriteBatch.End();
                            break;
                        case PopupMode.Boss:
                            // Boss Mode
                            GraphicsManager.MainSpriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null);
                            // The boss screen slides up 24 pixels per tick, from y 240 at tick 0
                            // to 0 at tick 10, and stays there. For example, tick 5 gives 120.
                            var yOffset = 0;

                            if (_bossModeCounter < 10)
                                yOffset = 240 - (_bossModeCounter * 24);

                            GraphicsManager.Draw(GraphicsManager.BossMode, new Vector2(0, yOffset), Color.White);
                            // The code view is a window of height BOSS_MODE_VIEW_HEIGHT scrolled
                            // by _bossModeCursor. The small bar at x 352 tracks the scroll at 1/20
                            // of the scroll position.
                            GraphicsManager.Draw(GraphicsManager.BossModeCode, new Rectangle(0, _bossModeCursor, 351, BOSS_MODE_VIEW_HEIGHT), new Vector2(0, 46 + yOffset), Color.White);
                            GraphicsManager.DrawRectangle(new Rectangle(352, 100 + _bossModeCursor / 20, 5, 15), GraphicsManager.GetColour(5));

                            // The banner shows only for ticks 11 to 59, after the screen has
                            // finished sliding in.
                            if (_bossModeCounter > 10 && _bossModeCounter < 60)
                            {
                                GraphicsManager.DrawRectangle(new Rectangle(160, 127, 160, 14), GraphicsManager.GetColour(10));
                                GraphicsManager.DrawText(Font.Tas, 240, 130, "BOSS MODE ENABLED", GraphicsManager.Alignment.Centre, GraphicsManager.GetColour(15), 0);
                            }

                            GraphicsManager.MainSpriteBatch.End();
                            break;
                    }
                }

                #endregion
            }
        }
    }
}
