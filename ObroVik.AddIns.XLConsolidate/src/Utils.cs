/*
 * Prepares worksheet names and frees memory for the consolidation code. MakeValidSheetName cuts a
 * name to 31 characters and swaps out the characters Excel forbids in sheet names.
 * MakeUniqueSheetName then appends a numbered suffix until the name is absent from the given
 * dictionary. ReleaseMemory forces a full garbage collection between finalizer passes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class Utils
    {

        public static string MakeValidSheetName(string name, char invalidCharReplacement)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Sheet name could not be null or empty", "name");
            }
            // Rejecting a replacement taken from the forbidden set keeps the result from still
            // holding a forbidden character.
            if (":\\/?*[]".IndexOf(invalidCharReplacement) != -1)
            {
                throw new ArgumentOutOfRangeException("invalidCharReplacement", invalidCharReplacement
                                                                              , String.Format("Character could not be any value from invalid characters '{0}'."
                                                                                            , ":\\/?*[]"));
            }

            // Truncating before replacing keeps the length right, because each replacement swaps
            // one character for one. For example, "Q1/Q2" with '_' becomes "Q1_Q2", and the result
            // never exceeds 31 characters.
            var result = new StringBuilder(name.Substring(0, Math.Min(name.Length, 31)));
            var invalidNameChars = ":\\/?*[]";

            for (var i = 0; i < invalidNameChars.Length; i += 1)
            {
                var invalidCharacter = invalidNameChars[i];
                result.Replace(invalidCharacter, invalidCharReplacement);
            }

            return result.ToString();
        }

        public static string MakeUniqueSheetName(string name, Dictionary<string, SheetInfo> sheetNames, string nameSuffixFormat)
        {
            var uniqueName = name;

            // Suffixes start at 2 and are always added to the original name, not to the last
            // attempt. With the format " ({0})" and both "Sales" and "Sales (2)" taken, the loop
            // returns "Sales (3)".
            var suffixNumber = 2;
            while (sheetNames.ContainsKey(uniqueName))
            {
                var suffix = String.Format(nameSuffixFormat, suffixNumber);
                suffixNumber += 1;

                // The base is shortened so that base plus suffix still fits in 31 characters.
                var availableLengthForName = 31 - suffix.Length;
                uniqueName = name.Substring(0, Math.Min(name.Length, availableLengthForName)) + suffix;
            }

            return uniqueName;
        }

        #region Memory fixes

        /// <summary>
        /// Runs pending finalizers first so objects they free, such as COM wrappers, can be
        /// reclaimed by the collection that follows, and again after it so the wrappers it
        /// queued are released before this returns.
        /// </summary>
        internal static void ReleaseMemory()
        {
            GC.WaitForPendingFinalizers();

            // Generation 3 is requested but clamped to GC.MaxGeneration, so the forced collection
            // covers every generation the runtime has.
            var generationToCollect = 3;
            if (GC.MaxGeneration < generationToCollect)
                generationToCollect = GC.MaxGeneration;

            GC.Collect(generationToCollect, GCCollectionMode.Forced);
            GC.WaitForPendingFinalizers();
        }
        #endregion
    }
}
