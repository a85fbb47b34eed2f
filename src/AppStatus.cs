/*
 * Holds the conversion settings as plain fields and exposes them to the UI as translated strings
 * or numeric codes. The flags become translated Yes/No text. Each index field points into one of
 * three option lists, and the matching properties return that entry's display text or its tag.
 * FillOptionsListsWithTranslatedStrings must run before any index-based property or SetDefault
 * method is used, since those read or scan the lists. The SetDefault methods choose indices and
 * the folder from the current culture and the Documents folder. Only FolderForConvertedFiles and
 * LogMessages raise PropertyChanged, and IsPaperPortProFound checks one registry value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace mileto
{
    /// <summary>
    /// Shared state object for the options dialog and the conversion run; its public fields are
    /// written directly, so bindings to the read-only properties are not notified when they change.
    /// </summary>
    public class AppStatus : INotifyPropertyChanged
    {
        public MainWindow mainWindow = null;

        public CultureInfo ciUILanguage;
        /// <summary>
        /// The flags default to false and the indices to 0. After the lists are filled, index 0
        /// means English for OCR, the current-locale entry for the locale, and DontTouch for
        /// converted files.
        /// </summary>
        public bool bUseMRC = false;
        public bool bUseOCR;
        public int iOCRLanguageIndex = 0;
        public bool bCopyAnnotations;
        public int iMAXLocaleIndex = 0;
        public int iActionWithConvertedFilesIndex = 0;
        /// <summary>
        /// Stays null until SetDefaultFolderForConvertedFiles runs or the property setter is used.
        /// </summary>
        public string sFolderForConvertedFiles;
        public string sLogMessages;
        public uint uiNumConverted = 0;
        public ProcessableItemCollection picProcessableFiles = new ProcessableItemCollection();

        /// <summary>
        /// Stay empty until FillOptionsListsWithTranslatedStrings runs; each entry pairs display
        /// text with a tag that the *_Code properties cast back.
        /// </summary>
        public List<TaggedString> lAvailableConvertedFileActions = new List<TaggedString>();
        public List<TaggedString> lAvailableMAXLocales = new List<TaggedString>();
        public List<TaggedString> lAvailableOCRLanguages = new List<TaggedString>();


        public AppStatus()
        {
        }


        /// <summary>
        /// Looked up on every read, so the text follows whichever UI language the resource manager
        /// is using at that moment; a missing key yields null.
        /// </summary>
        protected string YesString
        {
            get
            {
                return WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_Yes");
            }
        }


        protected string NoString
        {
            get
            {
                return WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_No");
            }
        }


        /// <summary>
        /// Turns the flag into translated Yes/No text; changing bUseMRC raises no PropertyChanged,
        /// so a bound control keeps the old text until rebound.
        /// </summary>
        public string UseMRC
        {
            get
            {
                if (bUseMRC == false)
                    return NoString;
                else
                    return YesString;
            }
        }


        public string UseOCR
        {
            get
            {
                if (bUseOCR == false)
                    return NoString;
                else
                    return YesString;
            }
        }


        public string CopyAnnotations
        {
            get
            {
                if (bCopyAnnotations == false)
                    return NoString;
                else
                    return YesString;
            }
        }


        /// <summary>
        /// Indexes the list directly, so it throws ArgumentOutOfRangeException if the lists have
        /// not been filled yet or the index is outside the list.
        /// </summary>
        public string OCRLanguage
        {
            get
            {
                return (lAvailableOCRLanguages[iOCRLanguageIndex]).Content;
            }
        }


        /// <summary>
        /// Returns the entry's tag cast to int rather than its text, so the value passed on does
        /// not depend on the translation.
        /// </summary>
        public int OCRLanguage_Code
        {
            get
            {
                return (int)((lAvailableOCRLanguages[iOCRLanguageIndex]).Tag);
            }
        }


        public string MAXLocale
        {
            get
            {
                return (lAvailableMAXLocales[iMAXLocaleIndex]).Content;
            }
        }


        /// <summary>
        /// For this list the tag is the culture LCID, so the code is the LCID of the selected
        /// locale entry.
        /// </summary>
        public int MAXLocale_Code
        {
            get
            {
                return (int)((lAvailableMAXLocales[iMAXLocaleIndex]).Tag);
            }
        }


        public string ActionWithConvertedFiles
        {
            get
            {
                return (lAvailableConvertedFileActions[iActionWithConvertedFilesIndex]).Content;
            }
        }


        /// <summary>
        /// The tag is cast back to the enum value stored by FillOptionsListsWithTranslatedStrings.
        /// </summary>
        public Converter.ConvertedFileActions ActionWithConvertedFiles_Code
        {
            get
            {
                return (Converter.ConvertedFileActions)((lAvailableConvertedFileActions[iActionWithConvertedFilesIndex]).Tag);
            }
        }


        /// <summary>
        /// The setter notifies bindings, but SetDefaultFolderForConvertedFiles writes the backing
        /// field directly and does not.
        /// </summary>
        public string FolderForConvertedFiles
        {
            get
            {
                return sFolderForConvertedFiles;
            }
            set
            {
                sFolderForConvertedFiles = value;
                // The event is null when nothing has subscribed, so it is only raised after this
                // check.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("FolderForConvertedFiles"));
                }
            }
        }


        /// <summary>
        /// Counts only the leaf items of the collection, as computed by NumLeafItems, and raises no
        /// change notification.
        /// </summary>
        public uint NumProcessableFiles
        {
            get
            {
                return picProcessableFiles.NumLeafItems;
            }
        }

        /// <summary>
        /// The setter stores the count without raising PropertyChanged, so a bound counter is not
        /// refreshed by setting it.
        /// </summary>
        public uint NumConverted
        {
            get
            {
                return uiNumConverted;
            }
            set
            {
                uiNumConverted = value;
            }
        }


        /// <summary>
        /// The whole log text is replaced on each set, and each set raises PropertyChanged for
        /// LogMessages.
        /// </summary>
        public string LogMessages
        {
            get
            {
                return sLogMessages;
            }
            set
            {
                sLogMessages = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("LogMessages"));
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// The program's start: sets the UI language, then fills the option lists and the defaults
        /// in it. The lists must be filled before the defaults, which scan them.
        /// </summary>
        public void Start(CultureInfo ciUICulture)
        {
            WPFLocalization.LocalizationManager.UICulture = ciUICulture;
            ciUILanguage = ciUICulture;
            FillOptionsListsWithTranslatedStrings();
            SetDefaultFolderForConvertedFiles();
            SetDefaultOCRLanguage();
            SetDefaultAnnotationLanguage();
        }

        /// <summary>
        /// Clears each list before adding, so calling this again, for example after switching the
        /// UI language, rebuilds the lists in the new language without duplicates. The index fields
        /// are left unchanged, so they keep pointing at the same positions.
        /// </summary>
        public void FillOptionsListsWithTranslatedStrings()
        {
            lAvailableConvertedFileActions.Clear();
            // The order of these entries defines the indices; DontTouch comes first so the default
            // index 0 selects it.
            lAvailableConvertedFileActions.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_ConvertedFileAction_DontTouch"),          Converter.ConvertedFileActions.DontTouch));
            lAvailableConvertedFileActions.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_ConvertedFileAction_MoveToCommonFolder"), Converter.ConvertedFileActions.MoveToCommonFolder));
            lAvailableConvertedFileActions.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_ConvertedFileAction_Delete"),             Converter.ConvertedFileActions.Delete));

            lAvailableMAXLocales.Clear();
            // InstalledWin32Cultures includes the invariant culture, whose Name is empty; the
            // length check below skips it.
            CultureInfo[] ciArray = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures);
            foreach (CultureInfo ci in ciArray)
            {
                if (ci.Name.Length > 0)
                {
                    // Builds text such as "German (Germany) (Deutsch (Deutschland)) [de-DE]" and
                    // tags it with the LCID, for de-DE 1031. DisplayName follows the framework's
                    // own UI language, not the app's resources.
                    lAvailableMAXLocales.Add(new TaggedString(ci.DisplayName + " (" + ci.NativeName + ") [" + ci.Name + "]", ci.LCID));
                }
            }
            // Sorted with TaggedString's own comparison before the extra entry is inserted, so
            // that entry stays at position 0 regardless of sort order.
            lAvailableMAXLocales.Sort();
            // The current-culture entry goes first so the default iMAXLocaleIndex of 0 selects it.
            // Its LCID also appears again in the sorted part of the list.
            lAvailableMAXLocales.Insert(0, new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_CurrentLocale") + " " + CultureInfo.CurrentCulture.NativeName + " [" + CultureInfo.CurrentCulture.Name + "]", CultureInfo.CurrentCulture.LCID));

            lAvailableOCRLanguages.Clear();
            // The add order defines the OCR indices, and English first makes it the default for
            // index 0. SetDefaultOCRLanguage matches on a three-letter code inside the last
            // parentheses of each translated string, so a translation without such a code is never
            // chosen automatically.
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_English_eng"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_ENG));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_German_deu"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_GER));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_French_fra"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_FRE));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Dutch_nld"),                          ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_DUT));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Norwegian_nor"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_NOR));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Swedish_swe"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_SWE));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Finnish_fin"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_FIN));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Danish_dan"),                         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_DAN));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Icelandic_isl"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_ICE));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Portuguese_Brazil_bra"),             ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_BRA));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Portuguese_por"),                    ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_POR));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Spanish_spa"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_SPA));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Catalan_cat"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_CAT));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Galician_glg"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_GAL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Italian_ita"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_ITA));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Maltese_mlt"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_MAL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Greek_ell"),                         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_GRE));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Polish_pol"),                         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_POL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Czech_ces"),                          ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_CZH));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Slovak_slk"),                         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_SLK));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Hungarian_hun"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_HUN));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Slovenian_slv"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_SLN));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Croatian_hrv"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_CRO));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Romanian_ron"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_ROM));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Albanian_sqi"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_ALB));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Turkish_tur"),                         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_TUR));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Estonian_est"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_EST));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Latvian_tav"),                         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_LAT));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Lithuanian_lit"),                       ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_LIT));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Esperanto_epo"),                      ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_ESP));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Serbian_latin_srp_qsl"),            ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_SRL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Serbian_cyrillic_srp"),             ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_SRB));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Macedonian_cyrillic_mkd"),          ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_MAC));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Moldavian_cyrillic_mol"),          ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_MOL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Bulgarian_cyrillic_bul"),           ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_BUL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Byelorussian_cyrillic_bel"),         ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_BEL));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Ukrainian_cyrillic_ukr"),            ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_UKR));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Russian_cyrillic_rus"),             ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_RUS));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Chechen_cyrillic_che"),             ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_CHE));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Kabardian_cyrillic_kbd"),           ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_KAB));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Japanese_jpn"),                      ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_JPN));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Simplified_Chinese_chs"),            ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_CHS));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Traditional_Chinese_cht"),           ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_CHT));
            lAvailableOCRLanguages.Add(new TaggedString(WPFLocalization.LocalizationManager.ResourceManager.GetString("Options_OCRLanguage_Korean_krn"),                        ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE.CONVMAX2PDF_OCRLANGUAGE_KRN));
        }


        /// <summary>
        /// Joins the Documents folder, a separator and the translated folder name, e.g. "C:\Docs"
        /// and "Converted" give "C:\Docs\Converted". A missing resource concatenates as empty,
        /// leaving a trailing separator. The folder is not created here.
        /// </summary>
        public void SetDefaultFolderForConvertedFiles()
        {
            sFolderForConvertedFiles = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + WPFLocalization.LocalizationManager.ResourceManager.GetString("DefaultTargetFolderName");
        }


        /// <summary>
        /// Picks the OCR entry whose bracketed code matches the UI culture's Windows or ISO
        /// three-letter language name; with no match the index keeps its previous value.
        /// </summary>
        public void SetDefaultOCRLanguage()
        {
            String sWin3LetterCode = Thread.CurrentThread.CurrentUICulture.ThreeLetterWindowsLanguageName;
            String sISO3LetterCode = Thread.CurrentThread.CurrentUICulture.ThreeLetterISOLanguageName;
            int i = 0;

            foreach (TaggedString ts in lAvailableOCRLanguages)
            {
                // LastIndexOf returns -1 when a bracket is absent, and the check below then skips
                // the entry. Taking the last pair lets the language name itself contain brackets.
                int iBracketOpenPosition = (ts.Content).LastIndexOf("(");
                int iBracketClosePosition = (ts.Content).LastIndexOf(")");
                // An opening bracket at position 0 is also rejected, since the test is greater
                // than 0, not greater than or equal.
                if (iBracketOpenPosition > 0 && iBracketClosePosition > 0 && iBracketClosePosition > iBracketOpenPosition)
                {
                    // Takes the text between the brackets. For "German (deu)", "(" is at 7 and ")"
                    // at 11, so Substring(8, 3) gives "deu".
                    String s3LetterCodeFound = (ts.Content).Substring(iBracketOpenPosition + 1, iBracketClosePosition - (iBracketOpenPosition + 1));
                    // Both comparisons ignore case, so "DEU" and "deu" both match; either name is
                    // enough.
                    if (String.Compare(s3LetterCodeFound, sWin3LetterCode, true) == 0 || String.Compare(s3LetterCodeFound, sISO3LetterCode, true) == 0)
                    {
                        iOCRLanguageIndex = i;
                        // The first matching entry wins, so list order decides between entries
                        // that share a code.
                        break;
                    }
                }
                // Counted for every entry, including skipped ones, so i always equals the entry's
                // position in the list.
                i++;
            }
        }


        /// <summary>
        /// Selects the first locale entry whose LCID equals the UI culture's LCID. If the current
        /// culture has the same LCID, entry 0 is found first; otherwise the matching sorted entry
        /// is used. With no match the index is left unchanged.
        /// </summary>
        public void SetDefaultAnnotationLanguage()
        {
            int i = 0;
            foreach (TaggedString ts in lAvailableMAXLocales)
            {
                // Compares against CurrentUICulture, while entry 0 was built from CurrentCulture;
                // the two can differ.
                if ((int)(ts.Tag) == Thread.CurrentThread.CurrentUICulture.LCID)
                {
                    iMAXLocaleIndex = i;
                    break;
                }
                i++;
            }
        }


        /// <summary>
        /// Returns true only when the registry key exists and its version value is exactly 30. A
        /// missing key, any other value, or any exception while reading gives false.
        /// </summary>
        public Boolean IsPaperPortProFound()
        {
            try
            {
                // Returns null rather than throwing when the subkey does not exist, which the null
                // check below handles. An opened key is closed when the try block ends.
                using RegistryKey rkPaperPortSettings = Registry.LocalMachine.OpenSubKey("Software\\ScanSoft\\PaperPort\\Version");
                if (rkPaperPortSettings != null)
                {
                    // A missing value yields the default 0 and so false. A value stored as a
                    // non-integer type makes the cast throw InvalidCastException, which the catch
                    // turns into false.
                    int iPaperPortVersion = (int)(rkPaperPortSettings.GetValue("PaperPortVersion", 0));
                    switch (iPaperPortVersion)
                    {
                        case 30:
                            return true;
                        default:
                            return false;
                    }
                }
            }
            catch (Exception)
            {
                // Registry access errors, such as missing permissions, are also reported as not
                // found.
                return false;
            }
            return false;
        }
    }
}
