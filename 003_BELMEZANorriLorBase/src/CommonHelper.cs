/*
 * Declares a void, parameterless delegate type named UpdateFileConfigEventHandler.
 */
namespace BELMEZA.NorriLor.Base
{
	public delegate void UpdateFileConfigEventHandler();
}
