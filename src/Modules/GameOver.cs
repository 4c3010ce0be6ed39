using System;
using Microsoft.Xna.Framework;

namespace Melrivik.Modules
{
    /// <summary>
    /// Shows the result of a game that was lost, then goes on to SubmitScore.
    /// </summary>
    public class GameOver : ModuleBase
    {
        public override ModuleAction Update(GameTime gameTime)
        {
            throw new NotImplementedException("issue 7: game over");
        }

        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("issue 7: game over");
        }
    }
}
