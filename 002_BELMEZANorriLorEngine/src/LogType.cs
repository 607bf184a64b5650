/*
 * Log periods from daily to annually, numbered zero to three.
 */
namespace BELMEZA.NorriLor.Engine
{
    public enum LogType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Annually = 3
    }
}
