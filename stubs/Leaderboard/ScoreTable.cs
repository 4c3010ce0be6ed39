// STAND-IN for the game's online leaderboard server, which can't be had here: the ranking of the
// submitted scores, kept in memory only.
using System;
using System.Collections.Generic;

namespace Melrivik.Leaderboard
{
    /// <summary>
    /// One ranked score: its 1-based position, the trimmed name, the seconds taken and the percentage of rooms visited.
    /// </summary>
    public record ScoreRow(int Position, string Name, int Seconds, int Percent);

    /// <summary>
    /// Ranks scores by rooms visited (most first), then time (least first), then submission order.
    /// </summary>
    public class ScoreTable
    {
        private readonly List<ScoreRow> _rows = new List<ScoreRow>();
        private readonly object _lock = new object();

        #region Public Methods

        /// <summary>
        /// Stores a score under its trimmed name and returns its 1-based position; a full tie ranks below earlier ones.
        /// </summary>
        public int Add(string name, int seconds, int percent)
        {
            lock (_lock)
            {
                var index = _rows.FindIndex(r => percent > r.Percent || (percent == r.Percent && seconds < r.Seconds));
                if (index < 0)
                    index = _rows.Count;

                _rows.Insert(index, new ScoreRow(0, name.Trim(), seconds, percent));
                return index + 1;
            }
        }

        /// <summary>
        /// Returns count consecutive rows (or all, if fewer), as centred on position as the table allows.
        /// </summary>
        public IReadOnlyList<ScoreRow> GetSlice(int position, int count)
        {
            lock (_lock)
            {
                var total = _rows.Count;
                var start = Math.Max(1, Math.Min(Math.Min(position, total) - count / 2, total - count + 1));
                var slice = new List<ScoreRow>();

                for (var i = start; i < start + count && i <= total; i++)
                    slice.Add(_rows[i - 1] with { Position = i });

                return slice;
            }
        }

        #endregion
    }
}
