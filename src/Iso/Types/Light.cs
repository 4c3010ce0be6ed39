namespace Melrivik.Iso
{
    /// <summary>
    /// A light sequence played over an entity, as a DefLight describes it.
    /// </summary>
    public class Light
    {
    }
}
