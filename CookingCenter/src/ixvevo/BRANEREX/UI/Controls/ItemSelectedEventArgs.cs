/*
 * Carries the item that was tapped in the list, as a read-only routed event payload.
 */
using System.Windows;

namespace ixvevo.BRANEREX.UI.Controls
{
    public class ItemSelectedEventArgs : RoutedEventArgs
    {
        private object _selectedItem;

        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
        }

        public ItemSelectedEventArgs(RoutedEvent id, object selectedItem)
        {
            RoutedEvent = id;
            _selectedItem = selectedItem;
        }
    }
}
