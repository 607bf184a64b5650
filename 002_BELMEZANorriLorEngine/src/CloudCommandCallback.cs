/*
 * Signature for a callback that receives a cloud command, its parameters, an error result and
 * response data.
 */
using System.Collections.Generic;

namespace BELMEZA.NorriLor.Engine
{
    public delegate void CloudCommandCallback(string cmd, Dictionary<string, object> cmdParams, BTError result, object data);
}
