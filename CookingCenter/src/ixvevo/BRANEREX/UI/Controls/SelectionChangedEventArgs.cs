/*
 * Carries the item picked in the list and the kind of input that caused the pick, as a read-only
 * routed event payload. The routed event is fixed at construction. Inside its own namespace, the
 * name SelectionChangedEventArgs resolves to this class rather than to the WPF type of the same
 * name.
 */
using System.Windows;

namespace ixvevo.BRANEREX.UI.Controls
{
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and exposed read-only, so every handler along the route sees
        /// the same item.
        /// </summary>
        private object _selectedItem;
        private UserInputType _inputType;

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves the item that was just selected from the list
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return _selectedItem;
            }
        }

        /// <summary>
        /// Determines what caused the SelectionChanged event to fire
        /// </summary>
        public UserInputType InputType
        {
            get
            {
                return _inputType;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SelectionChangedEventArgs class with the specified
        /// RoutedEvent and selected item
        /// </summary>
        /// <param name="id">The RoutedEvent associated with this event</param>
        /// <param name="selectedItem">The item selected from the source, regardless of input mode</param>
        public SelectionChangedEventArgs(RoutedEvent id, object selectedItem) : this (id, selectedItem, UserInputType.Undefined)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SelectionChangedEventArgs class with the specified
        /// RoutedEvent and selected item
        /// </summary>
        /// <param name="id">The RoutedEvent associated with this event</param>
        /// <param name="selectedItem">The item selected from the source, regardless of input mode</param>
        public SelectionChangedEventArgs(RoutedEvent id, object selectedItem, UserInputType inputType)
        {
            // Setting RoutedEvent tells WPF which event this payload belongs to when it is raised.
            // The two-argument overload passes UserInputType.Undefined as the input type.
            RoutedEvent = id;
            _selectedItem = selectedItem;
            _inputType = inputType;
        }

        #endregion
    }
}
