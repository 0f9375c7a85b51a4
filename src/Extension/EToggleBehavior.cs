/*
 * Declares a serializable byte-backed enum with NONE, ON and OFF values.
 */
namespace Branevia.UI.Extension
{
    [System.Serializable]
    public enum EToggleBehavior : byte
    {
        NONE,
        ON,
        OFF
    }
}
