namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Digital event states as they are packed into bytes.
    /// </summary>
    public class DigEvents
    {
        /// <summary>
        /// The state byte of an event the program leaves unchanged.
        /// </summary>
        public const byte FilledInByte = (byte)eEventState.DO_NOCHANGE;
    }
}
