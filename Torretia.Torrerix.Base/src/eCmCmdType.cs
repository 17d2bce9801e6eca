/*
 * Tags the kind of value a command carries; zero means undefined.
 */
namespace Torretia.Torrerix.Base
{
    public enum eCmCmdType
    {
        eCmCmdType_Undef = 0
        ,eCmCmdType_Int
        ,eCmCmdType_Double
        ,eCmCmdType_Array
        ,eCmCmdType_Mixed
    };
 
}
