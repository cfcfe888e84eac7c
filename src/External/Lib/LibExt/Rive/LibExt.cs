using System;
using System.Collections.Generic;
using System.Text;

namespace External.Lib.LibExt.Rive
{
    [Flags]
    public enum Option
    {
        None = 0,
        RemoveEmptyEntries = 1,
        HonorEscapes = 2,
        HonorQuotes = 4,
        HonorApostrophes = 8
    }

    /// <summary>
    /// Provides functionality similar to Microsoft's String.Split method but with a few differences:
    /// 
    /// 1) Rive provides an option to honor escapes so that if you encounter "\," then the "," is not 
    /// treated as a delimiter; both the "\" and the "," are kept in the output.
    /// 
    /// 2) Rive also provides options to honor quotes and apostrophes so that if you encounter a quoted 
    /// string then delimiters inside it are not split on until the terminating quote is found. The quotes 
    /// are kept in the output.
    /// 
    /// 3) A count limits the number of elements; the last element holds the rest of the string. If no 
    /// delimiters are given, white space characters are used.
    /// 
    /// It is suggested that you use both Honor Escapes and Honor Quotes together and specifically use "\" as the 
    /// escape character and use the common pair of double quotes that is seen throughout code examples in 
    /// languages like C for string literals.
    /// </summary>
    public static class LibExt {

        #region Lib Ext Rive

        /// <summary>
        /// Fallback delimiter set, used only when the caller passes no delimiters or a null array.
        /// </summary>
        private static readonly char[] defaultdelimiters = {
			'\u0009', // HORIZONTAL TABULATION
			'\u000A', // LINE FEED OR NEW LINE
			'\u000B', // VERTICAL TABULATION
			'\u000C', // FORM FEED
			'\u000D', // CARRIAGE RETURN
			'\u0020', // SPACE
			'\u0085', // NEXT LINE
			'\u00A0', // NO-BREAK SPACE
			'\u1680', // OGHAM SPACE MARK
			'\u2000', // EN QUAD
			'\u2001', // EM QUAD
			'\u2002', // EN SPACE
			'\u2003', // EM SPACE
			'\u2004', // THREE-PER-EM SPACE
			'\u2005', // FOUR-PER-EM SPACE
			'\u2006', // SIX-PER-EM SPACE
			'\u2007', // FIGURE SPACE
			'\u2008', // PUNCTUATION SPACE
			'\u2009', // THIN SPACE
			'\u200A', // HAIR SPACE
			'\u2028', // LINE SEPARATOR
			'\u2029', // PARAGRAPH SEPARATOR
			'\u3000' // IDEOGRAPHIC SPACE
		};

        /// <summary>
        /// Splits without a count limit or options; an empty Subject yields one empty element.
        /// </summary>
        public static IList<string> Rive(this string Subject, params char[] Delimiters) {

            // Rive
            if (Subject == null) {
                throw new ArgumentNullException("Subject", "Argument cannot be null.");
            }

            return DoRive(Subject, int.MaxValue, Option.None, Delimiters);
        }

        /// <summary>
        /// A Count of 0 returns an empty list and 1 returns the whole Subject as its only element.
        /// </summary>
        public static IList<string> Rive(this string Subject, int Count, params char[] Delimiters) {

            // Rive
            if (Subject == null) {
                throw new ArgumentNullException("Subject", "Argument cannot be null.");
            }
            if (Count < 0) {
                throw new ArgumentOutOfRangeException("Count", "Argument cannot be negative.");
            }

            return DoRive(Subject, Count, Option.None, Delimiters);
        }

        public static IList<string> Rive(this string Subject, Option Options, params char[] Delimiters) {

            // Rive
            if (Subject == null) {
                throw new ArgumentNullException("Subject", "Argument cannot be null.");
            }

            return DoRive(Subject, int.MaxValue, Options, Delimiters);
        }

        public static IList<string> Rive(this string Subject, int Count, Option Options, params char[] Delimiters) {

            // Rive
            if (Subject == null) {
                throw new ArgumentNullException("Subject", "Argument cannot be null.");
            }
            if (Count < 0) {
                throw new ArgumentOutOfRangeException("Count", "Argument cannot be negative.");
            }

            return DoRive(Subject, Count, Options, Delimiters);
        }

        /// <summary>
        /// Count is already known to be non-negative here; Count of 0 falls through both branches
        /// and returns an empty list.
        /// </summary>
        private static IList<string> DoRive(string Subject, int Count, Option Options, char[] Delimiters) {

            // Do Rive
            List<string> newoutput = new List<string>();
            if (Count > 1) {
                StringBuilder currentstring = new StringBuilder();
                // The dictionary is a lookup set, so duplicate delimiters are harmless.
                Dictionary<char, bool> charindex = new Dictionary<char, bool>();

                // Initialize delimiter dictionary
                if (Delimiters != null) {
                    foreach (char Delimiter in Delimiters) {
                        charindex[Delimiter] = true;
                    }
                }

                // Default to white space delimiters if none are specified
                if (charindex.Count == 0) {
                    foreach (char Delimiter in defaultdelimiters) {
                        charindex[Delimiter] = true;
                    }
                }

                bool removeemptyentries = (Options & Option.RemoveEmptyEntries) == Option.RemoveEmptyEntries;
                bool honorescapes = (Options & Option.HonorEscapes) == Option.HonorEscapes;
                bool honorquotes = (Options & Option.HonorQuotes) == Option.HonorQuotes;
                bool honorapostrophes = (Options & Option.HonorApostrophes) == Option.HonorApostrophes;

                // Start scanning
                char currentchar;
                int q = 0;
                int endindex = Subject.Length;
                while (q < endindex) {
                    // q always points one past currentchar, so "q < endindex" means another
                    // character follows.
                    currentchar = Subject[q++];

                    // Process character
                    if (charindex.ContainsKey(currentchar)) {

                        // Delimiter
                        if (currentstring.Length > 0 || !removeemptyentries) {
                            newoutput.Add(currentstring.ToString());
                            currentstring.Length = 0;

                            // Check count
                            if (newoutput.Count == Count - 1 && q < endindex) {
                                // The remainder is copied verbatim, so empty-entry removal,
                                // escapes and quotes no longer apply to it.
                                currentstring.Append(Subject.Substring(q));
                                q = endindex;
                            }
                        }

                    } else {

                        // Escape/Quote checks
                        if (honorescapes && currentchar == '\\' && q < endindex) {

                            // Honor Escapes
                            currentstring.Append(currentchar);
                            // The escaped character is appended below as ordinary text, so a
                            // delimiter after the backslash does not split.
                            currentchar = Subject[q++];

                        } else if (honorquotes && currentchar == '"' && q < endindex) {                            

                            // Copy up to the closing quote
                            do {

                                // Honor Escapes
                                if (honorescapes && currentchar == '\\') {
                                    currentstring.Append(currentchar);
                                    currentchar = Subject[q++];
                                    // An escape pair that ends the input also ends the unclosed
                                    // quote; its character is appended below.
                                    if (q >= endindex) {
                                        break;
                                    }
                                }

                                // Stop at first double quote not preceded by an escape
                                currentstring.Append(currentchar);
                                // The loop ends on reaching the end of input, so an unclosed quote
                                // keeps the rest of the string in the current piece.
                                currentchar = Subject[q++];
                                if (q >= endindex) {
                                    break;
                                }
                            } while (currentchar != '"');

                        } else if (honorapostrophes && currentchar == '\'' && q < endindex) {

                            // Copy up to the closing apostrophe
                            do {

                                // Honor escapes
                                if (honorescapes && currentchar == '\\') {
                                    currentstring.Append(currentchar);
                                    currentchar = Subject[q++];
                                    if (q >= endindex) {
                                        break;
                                    }
                                }

                                // Stop at first apostrophe not preceded by an escape
                                currentstring.Append(currentchar);
                                // Unlike the quote loop, this one checks the bound before testing
                                // for the closing apostrophe.
                                currentchar = Subject[q++];
                            } while (q < endindex && currentchar != '\'');

                        }

                        // Append current character
                        currentstring.Append(currentchar);
                    }
                }

                // Last string
                if (currentstring.Length > 0 || !removeemptyentries) {
                    // The trailing piece is added even when it is empty, unless RemoveEmptyEntries
                    // is set. For example, "a," gives "a" and "".
                    newoutput.Add(currentstring.ToString());
                }
            } else if (Count == 1) {
                newoutput.Add(Subject);
            }

            return newoutput;
        }

        #endregion // Lib Ext Rive

    }
}
