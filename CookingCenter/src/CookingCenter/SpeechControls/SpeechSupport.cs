/*
 * Listens to the default microphone and reports each recognized phrase from a changeable word list
 * through OnProcessCommand. InitializeSpeech creates the engine, UpdateSpeechGrammar builds the
 * word-choice grammar and attaches the recognition handler, and StartSpeech then begins continuous
 * recognition. StartSpeech fails unless the engine exists and the list is non-empty. StopSpeech
 * pauses recognition, while UninitializeSpeech clears the list and disposes the engine so it can
 * be initialized again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Recognition;
using System.Windows;
using System.Windows.Threading;


namespace CookingCenter.SpeechControls
{
    public class SpeechSupport
    {
        private SpeechRecognitionEngine SpeechEngine = null;
        private Grammar gr = null;
        private List<string> wordsList = new List<string>();
        /// <summary>
        /// True while asynchronous recognition runs; it blocks a second start and a stop while
        /// idle.
        /// </summary>
        private bool bRecognizing = false;

        public delegate void ProcessCommand(string Command);
        public event ProcessCommand OnProcessCommand;

        /// <summary>
        /// RecognizeMode.Multiple keeps recognizing after each result until it is stopped.
        /// </summary>
        public bool StartSpeech()
        {
            if (SpeechEngine != null && !bRecognizing && wordsList.Count > 0)
            {
                SpeechEngine.RecognizeAsync(RecognizeMode.Multiple);
                bRecognizing = true;
                return true;
            }

            return false;
        }

        public bool StopSpeech()
        {
            if (SpeechEngine != null && bRecognizing)
            {
                SpeechEngine.RecognizeAsyncStop();
                bRecognizing = false;
                return true;
            }

            return false;
        }

        public bool InitializeSpeech()
        {
            if (SpeechEngine == null)
            {
                SpeechEngine = new SpeechRecognitionEngine();
                SpeechEngine.SetInputToDefaultAudioDevice();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception during teardown is swallowed; the engine reference is cleared only when
        /// disposal completes.
        /// </summary>
        public void UninitializeSpeech()
        {
            try
            {
                if (SpeechEngine != null)
                {
                    wordsList.Clear();
                    if (gr != null)
                    {
                        gr.SpeechRecognized -= new EventHandler<SpeechRecognizedEventArgs>(gr_SpeechRecognized);
                    }
                    bRecognizing = false;
                    SpeechEngine.UnloadAllGrammars();
                    SpeechEngine.Dispose();
                    SpeechEngine = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// With bInclude the words are merged into the list and exact duplicates are dropped by
        /// Distinct; otherwise every listed word is removed regardless of case. Example: {Next,
        /// Back} plus {back, Stop} gives {Next, Back, back, Stop}, and removing {NEXT} then leaves
        /// {Back, back, Stop}. A non-empty list becomes one Choices grammar, and an empty list
        /// unloads all grammars. Returns false only when no engine exists.
        /// </summary>
        public bool UpdateSpeechGrammar(string[] words, bool bInclude)
        {
            if (SpeechEngine != null)
            {
                if (wordsList == null)
                {
                    wordsList = new List<string>();
                }

                if (bInclude)
                {
                    List<string> union = new List<string>();
                    union.AddRange(wordsList);
                    union.AddRange(words);
                    var dist = union.Distinct();
                    wordsList.Clear();
                    wordsList.AddRange(dist);
                    union.Clear();
                }
                else
                {
                    wordsList.RemoveAll(w => words.Where(w2 => string.Compare(w, w2, true) == 0).Count() > 0);
                }

                if (wordsList.Count > 0)
                {
                    GrammarBuilder grBuilder = new GrammarBuilder(new Choices(wordsList.ToArray()));

                    gr = new Grammar(grBuilder);
                    // The grammars of an earlier list go first, so removed words stop being heard.
                    if (SpeechEngine.Grammars.Count > 0)
                    {
                        SpeechEngine.UnloadAllGrammars();
                    }

                    gr.Enabled = true;
                    SpeechEngine.LoadGrammar(gr);

                    // Loading the dictation grammar and attaching the handler run synchronously on
                    // the WPF application dispatcher, so a running Application is required.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new NoArgumentDelegate(delegate
                    {
                        DictationGrammar dictationGrammer = new DictationGrammar();
                        dictationGrammer.Enabled = true;
                        dictationGrammer.Name = "default";
                        SpeechEngine.LoadGrammar(dictationGrammer);
                        gr.SpeechRecognized += new EventHandler<SpeechRecognizedEventArgs>(gr_SpeechRecognized);
                    }));
                }
                else
                {
                    SpeechEngine.UnloadAllGrammars();
                }
                return true;
            }
            return false;
        }

        public delegate void NoArgumentDelegate();

        /// <summary>
        /// Only results from the word-list grammar arrive here, because the handler is attached to
        /// that grammar and not to the dictation grammar.
        /// </summary>
        private void gr_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            if (OnProcessCommand != null)
            {
                OnProcessCommand(e.Result.Text);
            }
        }
    }
}
