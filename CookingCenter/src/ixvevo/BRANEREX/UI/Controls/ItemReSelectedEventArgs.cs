/*
 * Carries the item that was tapped again while it was already selected, as a read-only routed event payload.
 */
using System.Windows;

namespace ixvevo.BRANEREX.UI.Controls
{
    public class ItemReSelectedEventArgs : RoutedEventArgs
    {
        private object _selectedItem;

        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
        }

        public ItemReSelectedEventArgs(RoutedEvent id, object selectedItem)
        {
            RoutedEvent = id;
            _selectedItem = selectedItem;
        }
    }
}
