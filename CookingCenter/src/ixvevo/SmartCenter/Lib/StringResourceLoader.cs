/*
 * Picks the application's string resources and speech mode from the current culture.
 * LoadStringDictionaries asks GetLangCountryInfo for the culture name and language and records
 * them on ProbePlatform. It then merges one embedded dictionary, falling back from culture name to
 * language to EN, and finally merges an optional dictionary read from a res folder at the site of
 * origin. IsDoubleByte uses the same culture lookup to flag Korean, Chinese and Japanese.
 */
using System;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Diagnostics;
using System.Windows.Resources;
using System.Windows.Markup;

using CookingCenter.RecipeDataMgmt;


namespace ixvevo.SmartCenter.Lib
{
    public class StringResourceLoader
    {
        /// <summary>
        /// Fallbacks used when the culture cannot be read or when no matching embedded dictionary
        /// loads.
        /// </summary>
        private static readonly string DEFAULT_LANGUAGE = "EN";

        private static readonly string DEFAULT_LANGUAGE_COUNTRY = "EN-US";

        /// <summary>
        /// Language and culture names that IsDoubleByte compares without regard to case.
        /// </summary>
        private static readonly string ZH = "ZH";
        private static readonly string ZH_HK = ZH + "-HK";
        private static readonly string ZH_TW = ZH + "-TW";
        private static readonly string ZH_CN = ZH + "-CN";

        private static readonly string KO = "KO";
        private static readonly string KO_KR = KO + "-KR";

        private static readonly string JA = "JA";
        private static readonly string JA_JP = JA + "-JP";

        /// <summary>
        /// This method loads the languages files for the application and built in controls ( NumericUpDown and DatePicker)
        /// </summary>
        public static void LoadStringDictionaries(bool loadGarbledFile, bool useUICulture)
        {
            Application app = Application.Current;

            string language = DEFAULT_LANGUAGE;

            string langCountry = DEFAULT_LANGUAGE_COUNTRY;

            // The defaults above are overwritten here, because GetLangCountryInfo always assigns
            // both values.
            langCountry = GetLangCountryInfo(out language, useUICulture);

            if (!String.IsNullOrEmpty(langCountry))
            {
                // The culture name is stored in lower case, so en-US becomes en-us, which the
                // comparison below relies on.
                ProbePlatform.LangCountry = langCountry.ToLower();
            }
            //if the region isn't US, force the ADA to use TTS.
            RegionInfo currentRegion = RegionInfo.CurrentRegion;
            // Recorded speech is used only when the region is the United States and the culture is
            // en-us; any other combination switches to text-to-speech, and in that case en-us
            // itself is stored as en.
            if (currentRegion.ThreeLetterISORegionName.Equals("USA") && ProbePlatform.LangCountry.Equals("en-us"))
            {
                ProbePlatform.IsSpeech = true; //use speech files rather than TTS
            }
            else // use TTS
            {
                ProbePlatform.IsSpeech = false; //use TTS speech instead of PCM file
                if (ProbePlatform.LangCountry.Equals("en-us")) ProbePlatform.LangCountry = "en"; //need to reset as speech file.
            }

            //*****************************************************
            // string resources
            //*****************************************************

            if(loadGarbledFile)
            {
                // With loadGarbledFile set, both the embedded and the site-of-origin lookups use
                // garbled as the file name in place of the culture name, while
                // ProbePlatform.LangCountry keeps the culture.
                langCountry = "garbled";
            }

            /* Load Embedded String Dictionaries */
            try
            {
                ResourceDictionary langRd = new ResourceDictionary();

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("\\resources\\strings\\{0}.xaml", langCountry);

                // Assigning Source loads the dictionary at once, so a missing file throws here and
                // sends control to the next fallback.
                langRd.Source = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);

                app.Resources.MergedDictionaries.Add(langRd);
            }
            catch
            {
                try
                {
                    ResourceDictionary langRd = new ResourceDictionary();

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendFormat("\\resources\\strings\\{0}.xaml", language);

                    langRd.Source = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);

                    app.Resources.MergedDictionaries.Add(langRd);

                    // LangCountry is updated to the name that actually loaded, so it reflects the
                    // fallback.
                    ProbePlatform.LangCountry= language;
                }
                catch
                {
                    try
                    {
                        ResourceDictionary langRd = new ResourceDictionary();

                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        sb.AppendFormat("\\resources\\strings\\{0}.xaml", DEFAULT_LANGUAGE);

                        langRd.Source = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);

                        app.Resources.MergedDictionaries.Add(langRd);

                        ProbePlatform.LangCountry = DEFAULT_LANGUAGE;

                    }
                    catch
                    {
                    }

                }
            }

            /* Load ExternProbe String Dictionaries... */
            try
            {
                // Optional dictionary beside the application, tried first by culture name and then
                // by language. Because it is merged after the embedded one, its keys take
                // precedence on lookup.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("pack://siteoforigin:,,,/res/{0}.xaml", langCountry);

                bool langSite = false;
                ResourceDictionary langRd;

                StreamResourceInfo info = null;
                System.Windows.Markup.XamlReader reader = new System.Windows.Markup.XamlReader();

                try
                {
                    Uri uri = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
                    info = Application.GetRemoteStream(uri);
                    langSite = true;
                }
                catch
                {
                    langSite = false;

                    sb = new System.Text.StringBuilder();
                    sb.AppendFormat("pack://siteoforigin:,,,/res/{0}.xaml", language);

                    try
                    {
                        Uri uri = new Uri(sb.ToString(), UriKind.RelativeOrAbsolute);
                        info = Application.GetRemoteStream(uri);
                        langSite = true;
                    }
                    catch
                    {
                        langSite = false;
                    }
                }

                if (langSite == true)
                {
                    try
                    {
                        if (info != null)
                        {
                            // LoadAsync parses the stream into a dictionary; if anything fails,
                            // only the embedded strings remain.
                            langRd = (ResourceDictionary)reader.LoadAsync(info.Stream);
                            app.Resources.MergedDictionaries.Add(langRd);
                        }
                    }
                    catch
                    {
                    }
                }

            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns the culture name, such as ko-KR, and sets lang to its two-letter language, such
        /// as ko. useUICulture chooses the UI culture instead of the formatting culture, and any
        /// error falls back to EN and EN-US.
        /// </summary>
        public static string GetLangCountryInfo(out string lang, bool useUICulture)
        {
            try
            {
                CultureInfo ci;

                if (useUICulture)
                {
                    ci = CultureInfo.CurrentUICulture;
                    Trace.WriteLine("CurrentUICulture " + ci);

                }
                else
                {
                    ci = CultureInfo.CurrentCulture;
                    Trace.WriteLine("CurrentCulture " + ci);
                }

                lang = ci.TwoLetterISOLanguageName;

                return ci.Name;
            }
            catch
            {
                lang = DEFAULT_LANGUAGE;
                Trace.WriteLine("Current Culture is default lang " + lang);
                return DEFAULT_LANGUAGE_COUNTRY;
            }
        }

        /// <summary>
        /// True for Korean, Chinese and Japanese, matched first by language and then by full
        /// culture name, ignoring case; for example, zh-TW matches on its language zh.
        /// </summary>
        public static bool IsDoubleByte(bool useUICulture)
        {
            string lang = string.Empty;
            string langCountry = string.Empty;

            langCountry = GetLangCountryInfo(out lang, useUICulture);

            if (String.Compare(lang, KO, true, CultureInfo.InvariantCulture) == 0 ||
                String.Compare(lang, ZH, true, CultureInfo.InvariantCulture) == 0 ||
                String.Compare(lang, JA, true, CultureInfo.InvariantCulture) == 0)
            {
                return true;
            }
            else if (String.Compare(langCountry, KO_KR, true, CultureInfo.InvariantCulture) == 0 ||
                        String.Compare(langCountry, ZH_HK, true, CultureInfo.InvariantCulture) == 0 ||
                        String.Compare(langCountry, ZH_TW, true, CultureInfo.InvariantCulture) == 0 ||
                        String.Compare(langCountry, ZH_CN, true, CultureInfo.InvariantCulture) == 0 ||
                        String.Compare(langCountry, JA_JP, true, CultureInfo.InvariantCulture) == 0)
            {
                return true;
            }

            return false;

        }

    }
}
