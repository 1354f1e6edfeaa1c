/*
 * Provides string helpers: extraction from the left, right and middle of a string, single-quote
 * quoting, access to numbered fields in separator-delimited strings, substring counting and
 * searching, and splitting a full name into three parts. It also defines the control characters
 * that cUtils.fGetLine uses to find message frames. The field helpers number fields from 1.
 * sysSetString relies on sysStringCount to decide whether it must pad the string with separators
 * before it writes a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaRex
{
    public static class cStrings
    {
        /// <summary>
        /// cUtils.fGetLine treats sMSSSTX, or sMSSSOH when asked, as the start of a frame and
        /// sMSSETX as its end.
        /// </summary>
        public static char sMSSSOH = '\u0001';
        public static char sMSSSTX = '\u0002';
        public static char sMSSETX = '\u0003';
        public static char sMSSSEP = '\u0008';
        public static char sMSSSEPACL = '\u0007';
        public static char sMSSSEP2 = '\u0023';

        private static char[] cEOT = { '\u0004' };

        public static string sEOT = new string(cEOT);

        /// <summary>
        /// Returns the first iLength characters, or the whole string when it is shorter; a negative
        /// length throws, and a zero length or an empty source gives an empty string.
        /// </summary>
        public static string sysLeft(this string sSourceStr, Int32 iLength)
        {
            // Return iLength characters from the left of SourceStr
            if (iLength < 0)
                throw new ArgumentOutOfRangeException("length", iLength, "length must be > 0");
            else if (iLength == 0 || sSourceStr.Length == 0)
                return "";
            else if (sSourceStr.Length > iLength)
                return sSourceStr.Substring(0, iLength);
            else
                return sSourceStr;

        }

        public static string sysRight(this string sSourceStr, Int32 iLength)
        {
            // Return iLength characters from the right of SourceStr
            Int32 iStartPos = 0;

            if (iLength < 0)
                throw new ArgumentOutOfRangeException("length", iLength, "length must be > 0");
            else if (iLength == 0 || sSourceStr.Length == 0)
                return "";
            else if (sSourceStr.Length > iLength)
            {
                // This is where the tail starts. For example, "abcdef" with iLength 2 starts at 6
                // - 2 = 4 and returns "ef".
                iStartPos = sSourceStr.Length - iLength;
                return sSourceStr.Substring(iStartPos, iLength);
            }
            else
                return sSourceStr;
        }


        /// <summary>
        /// Returns an empty string instead of throwing when the requested range runs past the end;
        /// the catch also turns a negative start or length into an empty string.
        /// </summary>
        public static string sysMiddle(this string sSourceStr, Int32 iStart, Int32 iLength)
        {
            // Return iLength carachters from iStart of SourceStr
            if (iStart > sSourceStr.Length)
                return "";
            else if (iStart + iLength > sSourceStr.Length)
                return "";
            else
                try
                {
                    return sSourceStr.Substring(iStart, iLength);
                }
                catch
                {
                    return "";
                }
        }

        /// <summary>
        /// Returns everything from iStart on; a start equal to the length gives an empty string,
        /// and so do larger or negative starts.
        /// </summary>
        public static string sysMiddle(this string sSourceStr, Int32 iStart)
        {
            // Return the carachters from iStart of SourceStr
            if (iStart > sSourceStr.Length)
                return "";
            else
                try
                {
                    return sSourceStr.Substring(iStart);
                }
                catch
                {
                    return "";
                }
        }

        public static string sysQuotedStr(this string sSourceStr)
        {
            // Returns the string surrounded with ''
            return "'" + sSourceStr + "'";
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a single-quoted SQL literal, so
        /// "it's" becomes "it''s".
        /// </summary>
        public static string sysDuplicateSingleQuote(this string sSourceStr)
        {
            return sSourceStr.Replace("'", "''");
        }

        /// <summary>
        /// iRank is 1-based: "a;b;c" with rank 2 splits into three parts and returns "b", and a
        /// rank past the last field returns an empty string.
        /// </summary>
        public static String sysExtractString(this string sSourceStr, int iRank, char sSeparator)
        {
            if (sSourceStr == null)
                return "";

            String[] splittedString = sSourceStr.Split(sSeparator);

            if (iRank > splittedString.Length)
                return "";

            return splittedString[iRank - 1];
        }

        public static String sysExtractString(this string sSourceStr, int iRank, string sSeparator)
        {
            if (sSourceStr == null)
                return "";

            String sResult = "";
            // Appending one separator makes the last field end with a separator too, so every pass
            // can cut up to the next IndexOf.
            String sTemp = sSourceStr + sSeparator;
            Int32 iField = 1;

            // Walks the fields one at a time. For example, "a||b" with "||" and rank 2 becomes
            // "a||b||", yields "a" first and then "b" on the second pass. If the rank is never
            // reached, the loop runs out and sResult is left empty.
            while (sTemp.Length > 0)
            {
                sResult = sTemp.Substring(0, sTemp.IndexOf(sSeparator));

                if (iRank == iField)
                {
                    break;
                }

                sTemp = sTemp.Substring(sTemp.IndexOf(sSeparator) + sSeparator.Length);
                sResult = "";

                iField++;
            }

            return sResult;
        }

        public static String sysSetString(this string sSourceStr, int iRank, string sSeparator, string sValue)
        {

            // Replaces the string by sValue in the separated string sSourceStr at the position iRank
            // The separator is sSeparator
            if (sSourceStr == null)
                return "";

            String sResult = "";
            Int32 CountSeparator = sysStringCount(sSourceStr, sSeparator);

            // With too few fields, the string is padded with separators until field iRank exists,
            // and then the value is appended. For example, "a;b" with rank 4 has one separator,
            // gets two more and becomes "a;b;;X".
            if (CountSeparator < iRank - 1)
            {
                sResult = sSourceStr;
                while (CountSeparator < iRank - 1)
                {
                    sResult = sResult + sSeparator;
                    CountSeparator++;
                }
                sResult = sResult + sValue;
            }
            else
            {
                Int32 iIndexSep1 = 0;
                Int32 iIndexSep2 = 0;
                Int32 j = 0;

                // Skips past iRank - 1 separators to reach the start of the target field; "a;b;c"
                // with rank 2 gives iIndexSep1 = 2.
                for (j = 0; j < iRank - 1; j++)
                {
                    iIndexSep1 = sSourceStr.IndexOf(sSeparator, iIndexSep1) + sSeparator.Length;
                }


                sResult = sSourceStr;
                // The field ends at the next separator or at the end of the string. Its old text
                // is removed and sValue is inserted, so "a;b;c" with rank 2 and "Z" becomes
                // "a;Z;c".
                iIndexSep2 = sSourceStr.IndexOf(sSeparator, iIndexSep1);
                if (iIndexSep2 == -1)
                    iIndexSep2 = sSourceStr.Length;
                if (iIndexSep2 - iIndexSep1 > 0)
                    sResult = sResult.Remove(iIndexSep1, iIndexSep2 - iIndexSep1);

                sResult = sResult.Insert(iIndexSep1, sValue);
            }

            return sResult;

        }

        /// <summary>
        /// Returns the index of the iNth occurrence of sSeparator, or -1 when there are fewer; an
        /// iNth of 0 or less returns 0. Each later search starts one character after the previous
        /// hit, so "," in "a,b,c" with iNth 2 finds 1 and then 3.
        /// </summary>
        public static Int32 sysIndexOfNth(this string sSourceStr, string sSeparator, Int32 iNth)
        {
            Int32 iPos = 0;


            for (int i = 0; i < iNth; i++)
            {
                if (i != 0)
                    iPos += 1;
                iPos = sSourceStr.IndexOf(sSeparator, iPos);
                if (iPos == -1)
                    break;
            }

            return iPos;
        }

        /// <summary>
        /// Tests a match at every position, so overlapping matches each count: "aa" occurs twice in
        /// "aaa".
        /// </summary>
        public static Int32 sysStringCount(this string sSourceStr, string sStringToFind)
        {
            Int32 iCountString = 0;


            for (var i = 0; i <= sSourceStr.Length - sStringToFind.Length; i++)
                if (sSourceStr.Substring(i, sStringToFind.Length) == sStringToFind)
                    iCountString += 1;

            return iCountString;
        }

        /// <summary>
        /// Single quotes are removed first. A name without a space becomes the last name only.
        /// Otherwise the text before the first space is the first name, the text after the last
        /// space is the last name, and whatever lies between, trimmed, is the middle name. For
        /// example, "A B C" gives "A", "B" and "C", and "A C" leaves the middle name empty.
        /// </summary>
        public static void sysDecomposeName(string sFullName, out string sFirstName, out string sMiddleName, out string sLastName)
        {
            sFullName = sFullName.Replace("'", "");

            if (sFullName.IndexOf(" ") == -1)
            {
                sFirstName = "";
                sMiddleName = "";
                sLastName = sFullName;
            }
            else
            {
                sFirstName = sFullName.sysLeft(sFullName.IndexOf(" "));

                if (sFullName.LastIndexOf(" ") >= 0)
                    sLastName = sFullName.Substring(sFullName.LastIndexOf(" ") + 1);
                else
                    sLastName = "";

                sFullName = sFullName.Substring(sFirstName.Length, sFullName.LastIndexOf(" ") - sFirstName.Length);
                sMiddleName = sFullName.Trim();
            }
        }
    }
}
