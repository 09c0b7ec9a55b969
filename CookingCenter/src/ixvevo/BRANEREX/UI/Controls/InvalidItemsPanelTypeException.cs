/*
 * Exception whose message always states that the items panel must implement
 * IDirectManipulationPanel; it carries no other data.
 */
using System;

namespace ixvevo.BRANEREX.UI.Controls
{
    public class InvalidItemsPanelTypeException : Exception
    {
        public override string Message
        {
            get
            {
                return @"ItemsPanel must implement IDirectManipulationPanel.";
            }
        }

        public InvalidItemsPanelTypeException()
            : base()
        {
        }
    }
}
