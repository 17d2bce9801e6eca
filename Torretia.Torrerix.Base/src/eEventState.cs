/*
 * Output states that eCmCommand.eSetEvent takes: off, on, pulse or unchanged.
 */
namespace Torretia.Torrerix.Base
{
    public enum eEventState	
	{
		DO_OFF = 0,
		DO_ON = 1,
		DO_PULSE = 2,
		DO_NOCHANGE = 3,
	}
}
