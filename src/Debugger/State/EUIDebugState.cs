/*
 * Declares a byte-backed enum with two values, ConfigurationLoad and ChangeState.
 */
namespace Branevia.UI.Debugger.State
{
    public enum EUIDebugState : byte
    {
        ConfigurationLoad, 
        ChangeState
    }
}
