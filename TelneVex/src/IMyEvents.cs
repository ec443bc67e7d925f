namespace TelneVex
{
    /// <summary>
    /// IMyEvents serves as an EventAggregator between classes publishing and subscribing events.
    /// </summary>
    public interface IMyEvents
    {
        /// <summary>
        /// Members take either no argument or one string.
        /// </summary>
        void Ring();
        void Welcome(string s);
    }
}
