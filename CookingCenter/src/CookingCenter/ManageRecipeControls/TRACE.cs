/*
 * Adds a text-file listener to System.Diagnostics.Trace when the TraceFileEnabled switch is on, so
 * later Trace output is written to disk, and closes that listener on request.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CookingCenter.ManageRecipeControls
{
    public static class TRACE
    {
        //This is used in trace file enabling.
        private static BooleanSwitch traceSwitch =
            new BooleanSwitch("TraceFileEnabled", "Enabling of trace file", "1");

        private static TextWriterTraceListener _tr;
        /// <summary>
        /// Set only after the listener is attached, so CloseLogFile knows whether there is anything
        /// to close.
        /// </summary>
        private static bool _isListening = false;

        /// <summary>
        /// The log path is the common application data folder plus a fixed relative path with .txt
        /// appended. Any failure is swallowed and leaves logging off.
        /// </summary>
        public static void InitializeLogFile(string fileName)
        {
            try
            {
                if (traceSwitch.Enabled)
                {
                    string logPath = Environment.GetFolderPath(
                                            Environment.SpecialFolder.CommonApplicationData);
                    // Folder path may differ on each Windows installation
                    logPath = Path.Combine(logPath, @"TouchSmartData\Recipes\Log");
                    string logFile = logPath + @".txt";

                    _tr = new TextWriterTraceListener(logFile);

                    // AutoFlush writes each message at once, so the file is complete even if
                    // CloseLogFile never runs; Indent applies one level of three spaces to all
                    // Trace output.
                    Trace.AutoFlush = true;
                    Trace.IndentSize = 3;
                    Trace.Indent();
                    Trace.Listeners.Add(_tr);
                    _isListening = true;
                }
            }
            catch (Exception)
            {
                // consume the exception
            }
        }

        /// <summary>
        /// Does nothing unless InitializeLogFile attached a listener; errors while closing are
        /// swallowed.
        /// </summary>
        public static void CloseLogFile()
        {
            try
            {
                if (_isListening)
                {
                    // Taken off first, so later Trace output doesn't open the file again.
                    Trace.Listeners.Remove(_tr);
                    _tr.Close();
                    _isListening = false;
                }
            }
            catch (Exception)
            {
                // consume the exception
            }
        }
    }
}
