namespace Diva.Communication
{
    /// <summary>
    /// State of the inference link: IDLE before it starts, WAITING for the next packet once the
    /// last one is answered, IN_PROGRESS otherwise.
    /// </summary>
    public enum CommunicationStatus
    {
        IDLE,
        IN_PROGRESS,
        WAITING
    }
}
