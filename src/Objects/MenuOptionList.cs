/*
 * Keeps a menu's options with a cursor, and refreshes the cursor bounds after each option added
 * through its own Add.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Melrivik.Objects
{
    public class MenuOptionList : List<MenuOption>
    {
        public string ID { get; set; } = string.Empty;
        public Vector2 Position { get; set; } = Vector2.Zero;

        public int Cursor { get; set; }
        public int CursorStartX { get; private set; }
        public int CursorMax { get; private set; }

        /// <summary>
        /// Indexes by Cursor with no clamping, so an empty list or a Cursor outside 0..CursorMax
        /// throws.
        /// </summary>
        public MenuOption CurrentOption
        {
            get
            {
                return base[this.Cursor];
            }
        }

        public MenuOptionList(string id, Vector2 position)
        {
            this.ID = id;
            this.Position = position;
        }

        public void Add(string text, List<int> imageList, string command, bool causeAnimationReset)
        {
            base.Add(new MenuOption(text, imageList, command, causeAnimationReset));
            this.Refresh();
        }

        /// <summary>
        /// CursorMax is Count - 1, e.g. 2 for three options; options added through List's inherited
        /// Add or Insert skip this and leave it unchanged.
        /// </summary>
        private void Refresh()
        {
            this.CursorStartX = (int) this.Position.X;
            this.CursorMax = this.Count - 1;
        }
    }
}
