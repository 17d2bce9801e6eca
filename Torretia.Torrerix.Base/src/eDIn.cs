/*
 * Names two inputs, start and error, numbered zero and one.
 */
namespace Torretia.Torrerix.Base
{
    public enum eDIn 
    {
        DIN_START,
        DIN_ERROR
    }
}
