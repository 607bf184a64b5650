/*
 * Message categories, numbered from Unknown at zero to Success at four.
 */
namespace BELMEZA.NorriLor.Engine
{
    public enum MsgType
    {
        Unknown = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Success = 4
    };
}
