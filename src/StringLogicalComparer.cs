using System;
using System.Runtime.CompilerServices;

namespace RenroVik
{
    /// <summary>
    /// StringLogicalComparer implements a numeric string-aware text comparer
    /// which alleviates a problem with string searching in which "alpha100"
    /// typically sorts before "alpha2".
    ///
    /// StringLogicalComparer is optimized for working with string file and path names
    /// that contain significant numeric values in various parts of the string.
    /// It applies a CompareOrdinal search on non-numeric fields, but specifically
    /// deals with numeric values as actual numbers.  
    ///
    /// StringLogicalComparer tries to map as closely to Windows file name sorting
    /// as possible. Specifically this means:
    ///
    /// - Strings are sorted in Ordinal order except in case insensitive mode
    /// - Control and punctuation characters appear before letters and digits
    /// - Digits sort before letters
    /// - Numbers are sorted in numeric order which means 100 sorts after 2.
    /// </summary>
    public sealed class StringLogicalComparer
    {
        /// <summary>
        /// Performs numeric string aware comparison of two strings.
        /// 
        /// This comparison is equivalent to the Windows File Sort
        /// comparison which sorts through strings 
        /// </summary>
        /// <param name="s1">First string to compare</param>
        /// <param name="s2">Second string to compare</param>
        /// <param name="zeroesFirst">Optional argument. If true returns -1 if numbers
        /// have same value but different number of leading 0's. 
        /// "0001" is less than "01" is less than "1".
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Compare(string s1, string s2, bool zeroesFirst)
        {
            // if both are null they are the same
            if (s1 == null && s2 == null)
                return 0;

            // if either one is null the other one is larger
            if (s1 == null)
                return -1;
            else if (s2 == null)
                return 1;

            // if both are empty we're good
            if (s1.Length <= 0 && s2.Length <= 0)
                return 0;

            // if only either one is empty they are first 
            if (s1.Length <= 0)
                return -1;
            else if (s2.Length <= 0)
                return 1;

            // check whether each string starts with a letter or digit
            bool s1IsNumber = Char.IsLetterOrDigit(s1[0]);
            // This flag is true for a letter as well as a digit; it is reused below for digits
            // only.
            bool s2IsNumber = Char.IsLetterOrDigit(s2[0]);

            // symbols sort before letters and digits
            if (s1IsNumber && !s2IsNumber)
                return 1;

            if (!s1IsNumber && s2IsNumber)
                return -1;

            // Both indices advance in step, except that CompareNum moves each one to the last
            // digit of its own number, so numbers of different lengths stay aligned afterwards.
            int i1 = 0;
            int i2 = 0;

            int result = 0;

            do
            {
                var c1 = s1[i1];
                var c2 = s2[i2];

                s1IsNumber = Char.IsDigit(c1);
                s2IsNumber = Char.IsDigit(c2);

                if (!s1IsNumber && !s2IsNumber)
                {
                    bool c1IsLetter = Char.IsLetter(c1);
                    bool c2IsLetter = Char.IsLetter(c2);


                    // Letters compare case-insensitively by upper-casing them. The string
                    // CompareTo uses the current culture, not ordinal order.
                    if (c1IsLetter && c2IsLetter)
                    {
                        result = char.ToUpper(c1).ToString().CompareTo(char.ToUpper(c2).ToString());  
                        if (result != 0)
                            return result;
                    }
                    else if (!c1IsLetter && !c2IsLetter)
                    {
                        // Non-letter, non-digit characters compare by their char code.
                        result = c1.CompareTo(c2);                        
                        if (result != 0)
                            return result;
                    }
                    else if (c1IsLetter && !c2IsLetter)
                        return 1;
                    else if (!c1IsLetter && c2IsLetter)
                        return -1;
                }
                else if (s1IsNumber && s2IsNumber)
                {
                    // CompareNum leaves i1 and i2 on the last digit of each number, so the
                    // increment below steps past it.
                    result = CompareNum(s1, ref i1, s2, ref i2, zeroesFirst);
                    if (result != 0)
                        return result;
                }
                else if (s1IsNumber)
                    return -1;
                else if (s2IsNumber)
                    return 1;

                i1++;
                i2++;

                // When one string runs out while all its characters matched, the shorter one sorts
                // first: "ab" before "abc".
                if (i1 >= s1.Length && i2 >= s2.Length)
                    return 0;
                else if (i1 >= s1.Length)
                    return -1;
                else if (i2 >= s2.Length)
                    return 1;
            } while (true);
        }

        /// <summary>
        /// Compares two numeric values inside of two strings and extrapolates
        /// the actual integer values and compares them. This allows for
        /// 1 to come before 100 which string comparisons don't provide.
        /// </summary>
        /// <param name="s1">string 1</param>
        /// <param name="i1">Position in String 1 where number starts</param>
        /// <param name="s2">String 2</param>
        /// <param name="i2">Position in string 2 where number starts</param>
        /// <param name="zeroesFirst">return -1 if same value but zeroes first</param>        
        /// <returns>-1,1 or 0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2, bool zeroesFirst)
        {
            // On entry, i1 and i2 must point at a digit. nzStart marks the first non-zero digit,
            // and end is one past the last digit.
            int nzStart1 = i1;
            int nzStart2 = i2;
            int end1 = i1;
            int end2 = i2;


            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);
            // The start positions are kept because i1 and i2 are overwritten. The difference from
            // nzStart gives the count of leading zeros.
            var start1 = i1; // save the ix start        
            i1 = end1 - 1;
            var start2 = i2; // save the ix start        
            i2 = end2 - 1;

            // optionally order same values by their number of leading 0's
            if (zeroesFirst)
            {
                // In this mode the leading-zero count decides before the value does. "009" vs "1"
                // gives -1, because 2 zeros beat 0 zeros.
                int lz1 = nzStart1 - start1;
                int lz2 = nzStart2 - start2;

                if (lz1 > lz2)
                    return -1;
                else if (lz1 < lz2)
                    return 1;
            }

            // The significant digit count settles most cases: "2" vs "100" is 1 digit vs 3, so -1.
            // An all-zero run such as "000" has length 0.
            int len1 = end1 - nzStart1;
            int len2 = end2 - nzStart2;

            if (len1 < len2)
                return -1;
            if (len1 > len2)
                return 1;

            // Both Numbers are same length
            // Do char compares of the numbers        
            for (int j1 = nzStart1, j2 = nzStart2; j1 <= i1; j1++, j2++)
            {
                int result = s1[j1].CompareTo(s2[j2]);
                if (result != 0)
                    return result;
            }

            // if all the values are the same and there's not
            // differing number of leading '0' return 0
            int numOfLeadingZeros1 = nzStart1 - start1;
            int numOfLeadingZeros2 = nzStart2 - start2;

            if (numOfLeadingZeros1 == numOfLeadingZeros2)
                return 0;
            else if (numOfLeadingZeros1 > numOfLeadingZeros2)
                return -1;  // 1 has more leading 0's which are less
            else
                return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
        {
            // The caller must pass a start that holds a digit. The loop leaves when a non-digit
            // follows or the string ends.
            nzStart = start;
            end = start;
            bool countZeros = true;

            // end is always below s.Length here, because the bounds check follows each increment.
            while (Char.IsDigit(s, end))
            {
                // Only zeros before the first non-zero digit are counted. In "1050", no zeros
                // count.
                if (countZeros && s[end].Equals('0'))
                    nzStart++;
                else
                    countZeros = false;

                end++;
                if (end >= s.Length)
                    return;
            }
        }
    }
}
