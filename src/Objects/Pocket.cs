/*
 * Models one inventory slot: the item's ID, description, entity type and frame, plus three display
 * effects driven by counters where -1 means off. Bounce, Flash and the Blinking setter switch the
 * effects on or off. Update advances whichever effects are on, once per tick, and OffsetY,
 * Flashing and IsVisible expose the result for drawing.
 */
namespace Melrivik.Objects
{
    public class Pocket
    {
        /// <summary>
        /// OffsetY takes each entry in turn, one every three updates, and the index wraps to 0
        /// after the last entry.
        /// </summary>
        private static readonly int[] _bounceOffsetY = new int[] { 3, 6, 8, 9, 10, 10, 10, 9, 8, 6, 3, 0, 2, 3, 2, 0, 0, 0, 0, 0, 0 };
        private int _bounceOffset = -1;
        private int _bounceOffsetChange = 0;
        private int _flashCount = -1;
        private int _blinkCount = -1;

        public string ID { get; set; }
        public string Description { get; set; }
        public string EntityType { get; set; }
        public int Frame { get; set; }
        public int OffsetY { get; private set; }
        public bool Flashing { get; private set; }
        public bool Blinking { get { return (_blinkCount > -1); } set { SetBlinking(value); } }

        public Pocket()
        {
            Initialise("", "", "", 0);
        }

        public Pocket(string id, string description, string entityType, int entityFrame)
        {
            Initialise(id, description, entityType, entityFrame);
        }

        public void Update()
        {
            if (_bounceOffset != -1)
            {
                // The index advances only when the change counter passes 2, so each table step
                // takes three Update calls. On the wrap, OffsetY keeps the last entry's value of 0
                // for that step.
                _bounceOffsetChange++;

                if (_bounceOffsetChange > 2)
                {
                    _bounceOffsetChange = 0;

                    _bounceOffset++;
                    if (_bounceOffset == _bounceOffsetY.Length) _bounceOffset = 0;
                    else OffsetY = _bounceOffsetY[_bounceOffset];
                }
            }
            else if (OffsetY > 0)
            {
                // With bouncing off, any leftover offset falls by 1 per update until it reaches 0.
                OffsetY--;
            }

            if (_flashCount > -1)
            {
                // The count runs 1 to 19 and then 0; Flashing is true for 11 to 19, which is 9 of
                // every 20 updates.
                _flashCount++;
                if (_flashCount == 20) _flashCount = 0;
            
                Flashing = (_flashCount > 10);
            }
            else
            {
                Flashing = false;
            }

            if (_blinkCount > -1)
            {
                // The count cycles through 0 to 23; IsVisible hides the slot while it is 0 to 5,
                // which is 6 of every 24 updates.
                _blinkCount++;
                if (_blinkCount == 24) _blinkCount = 0;
            }
        }

        public bool IsVisible()
        {
            return _blinkCount == -1 || _blinkCount > 5;
        }
        
        public void Bounce(bool bounce)
        {
            if (bounce == true)
            {
                // Turning bounce on while it is already running does not restart the table; Flash
                // behaves the same way.
                if (_bounceOffset == -1) _bounceOffset = 0;
            }
            else
            {
                _bounceOffset = -1;
            }
        }

        public void Flash(bool flash)
        {
            if (flash)
            {
                if (_flashCount == -1) _flashCount = 0;
            }
            else
            {
                _flashCount = -1;
            }
        }

        private void Initialise(string id, string description, string entityType, int entityFrame)
        {
            this.ID = id;
            this.Description = description;
            this.EntityType = entityType;
            this.Frame = entityFrame;
        }

        /// <summary>
        /// Unlike Bounce and Flash, setting true restarts the cycle at 0 every time, which hides
        /// the slot at once.
        /// </summary>
        private void SetBlinking(bool value)
        {
            if (value)
            {
                _blinkCount = 0;
            }
            else
            {
                _blinkCount = -1;
            }
        }
    }
}
