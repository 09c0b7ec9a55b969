/*
 * Stand-in for the touch shell's window library (assembly HP.TouchSmart.InfoviewWindow), which
 * can't be had here. It holds only what the program uses: the window base class and the shell's
 * layout-change event, with a method that raises it so a host (or a try) can drive the layout.
 */
using System;
using System.Windows;

namespace HP.TouchSmart.Library
{
    /// <summary>
    /// The window the shell hosts; here a plain WPF window.
    /// </summary>
    public class InfoviewWindow : Window
    {
    }
}

namespace HP.TouchSmart.Library.SCHelpers
{
    public enum LayoutState
    {
        Layout_Complete,
        LayoutLarge,
        LayoutTransientLarge,
        LayoutTransientSmall
    }

    public class Layout
    {
        public LayoutState State { get; set; }
    }

    public class LayoutChangedArgs : EventArgs
    {
        public LayoutChangedArgs(LayoutState state)
        {
            Layout = new Layout { State = state };
        }

        public Layout Layout { get; private set; }
    }

    public delegate void LayoutChangedEventHandler(object sender, LayoutChangedArgs e);

    public static class SmartCenterSupport
    {
        public static event LayoutChangedEventHandler LayoutChanged;

        /// <summary>
        /// Tells every listener that the shell moved the window to the given layout.
        /// </summary>
        public static void RaiseLayoutChanged(LayoutState state)
        {
            LayoutChangedEventHandler handler = LayoutChanged;
            if (handler != null)
            {
                handler(null, new LayoutChangedArgs(state));
            }
        }
    }
}
