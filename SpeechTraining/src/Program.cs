/*
 * Starts two processes one after the other: the vendor's shell with a minimize argument, if it is
 * there, and then the speech wizard for US English user training. Neither process is awaited, so
 * the wizard can open before the shell has finished minimizing.
 */
using System;
using System.Diagnostics;

namespace SpeechTraining
{
    class Program
    {
        static void Main(string[] args)
        {
            DisplaySpeechTraining();
        }

        public static void DisplaySpeechTraining()
        {
            try
            {
                Process shellProcess = new Process();
                shellProcess.StartInfo.UseShellExecute = false;
                shellProcess.StartInfo.FileName = @"C:\Program Files (x86)\Hewlett-Packard\TouchSmart\SmartCenter 2.0\SmartCenter.exe";
                shellProcess.StartInfo.Arguments = "minimize";
                // Without the shell there is nothing to minimize, and the wizard still starts.
                try
                {
                    shellProcess.Start();
                }
                catch (Exception)
                {
                }

                Process wizardProcess = new Process();

                wizardProcess.StartInfo.UseShellExecute = false;
                wizardProcess.StartInfo.WorkingDirectory = @"C:\Windows\System32\Speech\SpeechUX";
                wizardProcess.StartInfo.FileName = @"C:\Windows\System32\Speech\SpeechUX\SpeechUXWiz.exe";
                wizardProcess.StartInfo.Arguments = "UserTraining,en-US";
                wizardProcess.Start();

            }
            catch (Exception)
            {
                // Any exception in starting the wizard, such as a missing executable, ends the
                // method quietly.
                return;
            }

        }
    }
}
