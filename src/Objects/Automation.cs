/*
 * Plays a frame-based script on one scene entity, read from an XML file in the Automation resource
 * folder. The constructor turns each Event node into an AutomationEvent keyed by its frame number,
 * and expands repeated events into separate copies. Update is called once per frame. It applies
 * the event stored at the current Timer, if there is one, then moves the entity by the stored
 * speeds, copies X and Y to the physics body and advances Timer. Values of 999, -1, None or empty
 * in an event mean "leave this alone", so one event can change just a few things.
 */
using Melrivik.Helper;
using Melrivik.Iso;
using Melrivik.Physics2D;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Melrivik.Objects
{
    public class Automation
    {
        #region Variables

        private readonly XmlDocument _automationXml;
        /// <summary>
        /// Keyed by frame number. Dictionary.Add throws if two events, including expanded repeats,
        /// fall on the same frame, so the constructor fails on such a script.
        /// </summary>
        private readonly Dictionary<int, AutomationEvent> _events;
        private float _currentWalkSpeed;
        private float _speedX;
        private float _speedY;
        private float _speedZ;

        #endregion Variables

        #region Properties

        public Entity IsoEntity { get; private set; }

        public P2DEntity Body { get; private set; }

        /// <summary>
        /// -1 means not started yet; Update treats it as frame 0.
        /// </summary>
        public int Timer { get; set; } = -1;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Events are read in document order. A relative time ("+N") counts from the previous
        /// event, and that includes the last expanded repeat.
        /// </summary>
        public Automation(Entity isoEntity, P2DEntity body, string automationXmlFile)
        {
            // Get the references to the Entities to go with the AI Tree
            IsoEntity = isoEntity;
            Body = body;

            // Read the automation XML
            _automationXml = XmlHelper.GetXmlResourceContent(Path.Combine("Automation", automationXmlFile));

            // Create an empty event list
            _events = new Dictionary<int, AutomationEvent>();

            // Go through the list of events
            var lastTime = 0;

            foreach (XmlNode node in _automationXml.SelectNodes("//Event"))
            {
                // Get the event
                var e = new AutomationEvent(node, lastTime);
                // Gap from the previous event, used to space the repeats. Example: the previous
                // event is at 10 and this one is "+5", so Time is 15 and interval is 5. With
                // Repetitions 3, copies go at 20 and 25, and lastTime ends at 25.
                var interval = e.Time - lastTime;
                lastTime = e.Time;

                // Add to events collection
                _events.Add(e.Time, e);

                // Check for repetitions
                if (e.Repetitions > 1)
                {
                    var t = e.Time;

                    for (var i = 0; i < e.Repetitions - 1; i++)
                    {
                        t += interval;

                        // Each copy keeps every action of the original but has Repetitions 1, so
                        // it is never expanded again.
                        var e2 = new AutomationEvent(e)
                        {
                            Time = t,
                            Repetitions = 1
                        };

                        _events.Add(e2.Time, e2);

                        lastTime = e2.Time;
                    }
                }
            }
        }

        #endregion Constructors

        #region Public Methods

        public override string ToString()
        {
            return $"Events: {_events.Count}\n" +
                   $"Timer: {Timer}\n" +
                   $"Walk Speed: {_currentWalkSpeed}\n" +
                   $"Speed X: {_speedX}\n" +
                   $"Speed Y: {_speedY}\n" +
                   $"Speed Z: {_speedZ}\n";
        }

        /// <summary>
        /// Clears the timer and the stored speeds but not the entity's position, facing or
        /// visibility. The next Update applies the event at frame 0.
        /// </summary>
        public void Reset()
        {
            Timer = 0;
            _currentWalkSpeed = 0.0f;
            _speedX = 0.0f;
            _speedY = 0.0f;
            _speedZ = 0.0f;
        }

        /// <summary>
        /// Per frame: apply the event at Timer if one exists, then always add the stored speeds to
        /// the position. The entity keeps moving between events until a Walk 0 or a SpeedZ change.
        /// </summary>
        public void Update()
        {
            // Reset the timer?
            if (Timer == -1)
            {
                Timer = 0;
            }

            // Does an event exist at the current time?
            if (_events.ContainsKey(Timer))
            {
                var updateDirection = false;

                // Get the current event
                var automationEvent = _events[Timer];

                // Visible
                if (automationEvent.Visible > -1)
                {
                    // 1 shows the entity; any other value of 0 or more hides it.
                    IsoEntity.Visible = automationEvent.Visible == 1;
                }

                //  Position
                if (automationEvent.Position.X != 999)
                {
                    // Only X is tested for the 999 sentinel, so an event that sets a position must
                    // give an X other than 999.
                    IsoEntity.Position.X = automationEvent.Position.X;
                    IsoEntity.Position.Y = automationEvent.Position.Y;
                    IsoEntity.Position.Z = automationEvent.Position.Z;
                }

                // Direction
                if (automationEvent.Direction != EntityDirection.None)
                {
                    IsoEntity.Facing = automationEvent.Direction;
                    updateDirection = true;
                }

                // Rotate
                if (automationEvent.Rotate != 999)
                {
                    // Integer division, so each step stands for 45 units of Rotate. Example: 90
                    // gives 2 clockwise Rotate8 calls, -135 gives 3 with false, and 30 gives 0, so
                    // no turn.
                    var d = automationEvent.Rotate / 45;

                    if (d > 0)
                    {
                        for (var i = 0; i < d; i++)
                        {
                            IsoEntity.Rotate8(true);
                        }

                        updateDirection = true;
                    }

                    if (d < 0)
                    {
                        for (var i = 0; i < Math.Abs(d); i++)
                        {
                            IsoEntity.Rotate8(false);
                        }

                        updateDirection = true;
                    }
                }

                // Walk
                if (automationEvent.Walk != 999.0f)
                {
                    // Walk 0 stops horizontal movement at once. Vertical speed is left as it is.
                    if (automationEvent.Walk == 0.0f)
                    {
                        _speedX = 0.0f;
                        _speedY = 0.0f;
                        _currentWalkSpeed = 0.0f;
                    }
                    else
                    {
                        // The horizontal speeds are worked out below from the current facing.
                        _currentWalkSpeed = automationEvent.Walk;
                        updateDirection = true;
                    }
                }

                // Speed in Z
                if (automationEvent.SpeedZ != 999.0f)
                {
                    _speedZ = automationEvent.SpeedZ;
                }

                // Animation
                if (automationEvent.Animation != string.Empty)
                {
                    IsoEntity.SetAnimation(automationEvent.Animation, true);
                }

                // Update the direction?
                if (updateDirection)
                {
                    // Runs after a direction, rotation or walk change. Turning while walking
                    // re-aims the existing speed along the new facing vector, scaled to unit
                    // length. With walk speed 0 the speeds are left as they are.
                    if (_currentWalkSpeed != 0.0f)
                    {
                        var direction = IsoEngine.GetFacingVector(IsoEntity.Facing);
                        direction.Normalize();
                        _speedX = direction.X * _currentWalkSpeed;
                        _speedY = direction.Y * _currentWalkSpeed;
                    }
                }

                // Sound
                if (automationEvent.Sound != SoundManager.SFX.None)
                {
                    SoundManager.PlaySound(automationEvent.Sound);
                }
            }

            // Move
            IsoEntity.Position.X += _speedX;
            IsoEntity.Position.Y += _speedY;
            IsoEntity.Position.Z += _speedZ;

            // Update the P2D as well
            if (Body != null)
            {
                // Only X and Y are copied; the body has no Z.
                Body.X = IsoEntity.Position.X;
                Body.Y = IsoEntity.Position.Y;
            }

            // Increment the timer
            Timer++;
        }

        #endregion Public Methods
    }
}
