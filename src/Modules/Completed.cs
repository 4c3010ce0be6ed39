using System;
using Microsoft.Xna.Framework;

namespace Melrivik.Modules
{
    /// <summary>
    /// Shows the time taken and the rooms visited of a completed game, then goes on to SubmitScore.
    /// </summary>
    public class Completed : ModuleBase
    {
        public override ModuleAction Update(GameTime gameTime)
        {
            throw new NotImplementedException("issue 6: completed");
        }

        public override void Draw(GameTime gameTime)
        {
            throw new NotImplementedException("issue 6: completed");
        }
    }
}
