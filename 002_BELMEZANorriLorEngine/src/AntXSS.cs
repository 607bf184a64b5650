/*
 * Strips unsafe markup from an HTML fragment using the AntiXSS Sanitizer.
 */
using Microsoft.Security.Application;

namespace BELMEZA.NorriLor.Engine
{
    public class AntXSS
    {
        public static string clearXSS(string str)
        {
            return Sanitizer.GetSafeHtmlFragment(str);
        }
    }
}
