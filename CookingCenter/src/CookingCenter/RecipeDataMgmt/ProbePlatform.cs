/*
 * What the program learned about the machine at start-up: the culture it runs in (lower case, as
 * the data folders are chosen by it), whether recorded speech is used instead of text-to-speech,
 * and whether the touch shell is installed.
 */
namespace CookingCenter.RecipeDataMgmt
{
    public static class ProbePlatform
    {
        private static string m_LangCountry = "en-us";

        public static string LangCountry
        {
            set { m_LangCountry = value; }
            get { return m_LangCountry; }
        }

        public static bool IsSpeech { get; set; }

        public static bool IsSCExists { get; set; }
    }
}
