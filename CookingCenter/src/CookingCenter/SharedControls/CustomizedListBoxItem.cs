/*
 * The list item every list of the program uses. A heading row (the "Ingredients" and
 * "Directions" titles) and the last row of a list are flagged so the item's template can show
 * them apart. Its template, an implicit style in App.xaml, holds the delete buttons that the
 * recipe and favourite lists look up by name.
 */
using System.Windows;
using System.Windows.Controls;

namespace CookingCenter.SharedControls
{
    public class CustomizedListBoxItem : ListBoxItem
    {
        public static readonly DependencyProperty IsHeadingProperty =
            DependencyProperty.Register("IsHeading", typeof(bool), typeof(CustomizedListBoxItem), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsLastItemProperty =
            DependencyProperty.Register("IsLastItem", typeof(bool), typeof(CustomizedListBoxItem), new FrameworkPropertyMetadata(false));

        public CustomizedListBoxItem()
        {
        }

        public CustomizedListBoxItem(bool isHeading, bool isLastItem)
        {
            IsHeading = isHeading;
            IsLastItem = isLastItem;
        }

        public bool IsHeading
        {
            get { return (bool)GetValue(IsHeadingProperty); }
            set { SetValue(IsHeadingProperty, value); }
        }

        public bool IsLastItem
        {
            get { return (bool)GetValue(IsLastItemProperty); }
            set { SetValue(IsLastItemProperty, value); }
        }
    }
}
