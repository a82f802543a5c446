namespace Construction
{
    /// <summary>
    /// Runs when a story step's dialog closes.
    /// </summary>
    public interface IStoryAction
    {
        void Action();
    }

    /// <summary>
    /// A story step shows its dialog only while its condition holds.
    /// </summary>
    public interface IPrevCondition
    {
        bool CheckCondition();
    }

    public interface IContentReceiveListener
    {
        void OnContentReceive(ContentType contentType);
    }

    public interface IWeldingZone
    {
        void OnWeldingZone();
    }
}
