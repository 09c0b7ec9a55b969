/*
 * The kind of input that changed a list's selection, reported with SelectionChanged.
 */
namespace ixvevo.BRANEREX.UI.Controls
{
    public enum UserInputType
    {
        Undefined,
        MouseWheel,
        MouseLeftButtonUp,
        InertiaLowFriction
    }
}
