/*
 * Gives each pointer event kind a distinct power-of-two value, so kinds can be combined bitwise.
 */
namespace Branevia.UI.Extension
{
    public enum EPointerEventType
    {
        PointerEnter = 0x1,
        PointerExit = 0x2,
        PointerDown = 0x4,
        PointerUp = 0x8,
        PointerClick = 0x10,
        BeginDrag = 0x20,
        EndDrag = 0x40
    }
}
