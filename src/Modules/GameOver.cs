using System;
using Microsoft.Xna.Framework;
using Melrivik.Helper;

namespace Melrivik.Modules
{
    /// <summary>
    /// Shows the result of a game that was lost, then goes on to SubmitScore.
    /// </summary>
    public class GameOver : Completed
    {
        protected override string Title => "Game Over";

        protected override string Line => "Melrivik keeps his mansion for now";

        protected override MusicManager.Music Song => MusicManager.Music.GameOver;

        protected override Color TitleColour => GraphicsManager.GetColour(Math.Min(15, 8 + Counter / 10));
    }
}
