/*
 * Holds one menu entry and steps its highlight frame through ImageList each time FocusFrameUpdate
 * is called.
 */
using System;
using System.Collections.Generic;

namespace Melrivik.Objects
{
    public class MenuOption
    {
        private int _frameTimer;

        public string Text { get; set; }
        public List<int> ImageList { get; set; }
        public string Command { get; set; }
        public bool CauseAnimationReset { get; set; }
        public int FocusFrame { get; set; }

        private MenuOption()
        {
        }

        public MenuOption(string text, List<int> imageList, string command, bool causeAnimationReset)
        {
            this.Text = text;
            this.ImageList = imageList;
            this.Command = command;
            this.CauseAnimationReset = causeAnimationReset;
            this.FocusFrame = 0;
        }

        /// <summary>
        /// Does nothing with zero or one image. Otherwise each fourth call advances FocusFrame, and
        /// reaching Count wraps to 1, not 0, so frame 0 shows only before the first advance; with
        /// three images the sequence is 0, 1, 2, 1, 2, each held for four calls.
        /// </summary>
        public void FocusFrameUpdate()
        {
            if (this.ImageList.Count > 1)
            {
                this._frameTimer += 1;
                if (this._frameTimer == 4)
                {
                    this._frameTimer = 0;
                    this.FocusFrame += 1;
                    if (this.FocusFrame == this.ImageList.Count)
                    {
                        this.FocusFrame = 1;
                    }
                }
            }
        }
    }
}
