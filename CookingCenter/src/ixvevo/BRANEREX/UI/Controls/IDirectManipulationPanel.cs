/*
 * What a list asks of the panel that hosts its items: jump to either end of the content.
 */
namespace ixvevo.BRANEREX.UI.Controls
{
    public interface IDirectManipulationPanel
    {
        void ScrollToTop();

        void ScrollToBottom();
    }
}
