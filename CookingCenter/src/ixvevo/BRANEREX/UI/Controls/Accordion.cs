/*
 * Makes its Expander items act as one accordion, where expanding one collapses the others.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// derived from ItemsControl to implement a simple Accordion style menu.
    /// </summary>
    public class Accordion : ItemsControl
    {
        /// <summary>
        /// Only items that are already Expanders when the template is applied get the handler;
        /// other items are ignored.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //Get the items inside, expect them to be expanders, all we 
            //need to do is to collapse the others when on is expanded
            foreach (var item in Items)
            {
                Expander expander = item as Expander;
                if (expander != null)
                {
                    expander.Expanded += new RoutedEventHandler(expander_Expanded);
                }
            }
        }

        /// <summary>
        /// Collapses every other Expander item when one is expanded, and leaves the sender open.
        /// </summary>
        void expander_Expanded(object sender, RoutedEventArgs e)
        {
            //Collapse every other expander
            foreach (var item in Items)
            {
                Expander expander = item as Expander;
                if (expander != null && expander != sender)
                {
                    expander.IsExpanded = false;
                }
            }
        }
    }
}
