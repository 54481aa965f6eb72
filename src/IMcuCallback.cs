namespace TorbeLio
{
    /// <summary>
    /// What a channel reports back to its window; the main window implements it.
    /// </summary>
    public interface IMcuCallback
    {
        void GridChUIUpdateCarSpeaker(int chNo, byte pos, byte type, bool isUser);
    }
}
