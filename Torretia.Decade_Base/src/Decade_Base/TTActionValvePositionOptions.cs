namespace Torretia.Decade_Base
{
    /// <summary>
    /// Indexes of TimeTableOperations.szTTOptionsValvePos; index 0 "---" means no change.
    /// </summary>
    public enum TTActionValvePositionOptions
    {
        None = 0,
        Load = 1,
        Inject = 2
    }
}
