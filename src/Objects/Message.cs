/*
 * Plain data holder for a message; unset numbers stay zero, flags false and Text empty.
 */
namespace Melrivik.Objects
{
    public class Message
    {
        public string Text { get; set; } = string.Empty;
        public int Duration { get; set; }
        public int Delay { get; set; }
        public bool Displayed { get; set; }
        public bool ShowMelrivik { get; set; }
    }
}
