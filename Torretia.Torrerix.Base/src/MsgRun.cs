namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Results of the controller's run calls; like its other calls, 0 means failure.
    /// </summary>
    public enum MsgRun
    {
        MSG_RUN_OK = 1
    }
}
