/*
 * Reduces a string to a digit code for its sound, then compares or searches those codes.
 * GetPhonetic lowercases the text and folds ph and umlauts. It then pads the text with # and
 * slides a three-character window over it: the middle character is the letter being coded and the
 * right one is its lookahead. ConvertFirstLetter codes the first letter and ConvertLetter codes
 * the rest. Each sets the thread's field inc to 1 or 2 to tell the loop how far to move. Finally,
 * zeros are removed except at the very start, and runs of equal digits are collapsed.
 */
using System;

namespace BELVOVEX.Tools.Text
{
    public static class Phonetic
    {
        /// <summary>
        /// Step to the next window, written by every convert call: 2 when a letter pair was coded
        /// together so its second letter is skipped, otherwise 1. Each thread has its own.
        /// </summary>
        [ThreadStatic]
        private static int inc;

        /// <summary>
        /// Two null or blank strings are equal, because both code to an empty string.
        /// </summary>
        public static bool IsEqual(string text1, string text2)
        {
            text2 = text2 == null ? string.Empty : text2.ToLower();
            return GetPhonetic(text1) == GetPhonetic(text2);
        }

        public static bool Contains(string text, string searchText)
        {
            searchText = searchText == null ? string.Empty : searchText.ToLower();

            string textCode = GetPhonetic(text);
            string searchCode = GetPhonetic(searchText);

            // Ordinal substring test on the codes; a null or blank search text codes to empty and
            // so is contained in every text.
            return textCode.Contains(searchCode);
        }

        private static string GetPhonetic(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) 
            {
                return "";
            }

            text = text == null ? string.Empty : text.ToLower();
            // ph becomes f and umlauts become plain vowels before coding, so these spellings share
            // a code; ß becomes ss, which ends as a single 8 once duplicates collapse.
            text = text.Replace("ph", "f");
            text = text.Replace("ü", "u");
            text = text.Replace("ä", "a");
            text = text.Replace("ö", "o");
            text = text.Replace("ß", "ss");

            // The leading # puts the first real letter in the middle of the first window. The
            // trailing # gives the last letter a lookahead, so Substring(1, 2) never runs past the
            // end.
            text = "#" + text + "#";  //  start and end of text
            string key = "";
            string letters;
            var intIndex = 0;
            while (intIndex < text.Length - 2)
            {
                letters = text.Substring(intIndex, 3);
                if (intIndex == 0)
                {
                    key += ConvertFirstLetter(letters);
                }
                else
                {
                    key += ConvertLetter(letters);
                }
                intIndex += inc;
            }

            // Vowels code as 0 and are dropped, except a 0 at the start of the key, which marks an
            // initial vowel. For Müller, the windows #mu, mul, ull, lle, ler and er# give 6, 0, 5,
            // 5, 0, 7, so 605507 becomes 6557 here. For Anna the key 0660 becomes 066.
            key = key.StartsWith("0", StringComparison.Ordinal)
                ? ("0" + key.Replace("0", ""))
                : key.Replace("0", "");

            //  remove duplicates
            string final = "";
            if (key.Length >= 1)
            {
                final = key.Substring(0, 1);
            }

            // Collapses runs of equal characters by comparing each one with the last kept one:
            // 6557 becomes 657 and 066 becomes 06. This runs after zero removal, so equal digits
            // separated only by vowels also merge.
            for (int i = 1; i < key.Length; i++)
            {
                if (key.Substring(i, 1) != final.Substring(final.Length - 1, 1))
                {
                    final += key.Substring(i, 1);
                }
            }
            return final;
        }

        /// <summary>
        /// Codes the first letter from a window that starts with #. A vowel, j or y gives 0. A c
        /// followed by a, h, k, l, o, q, r, u or x gives 4 and consumes both letters, and any other
        /// c gives 8. All other letters fall through to ConvertLetter.
        /// </summary>
        private static string ConvertFirstLetter(string text)
        {
            try
            {
                string letter = text.Substring(1, 1);

                switch (letter)
                {
                    case "a":
                        inc = 1;
                        return "0";
                    case "e":
                        inc = 1;
                        return "0";
                    case "i":
                        inc = 1;
                        return "0";
                    case "j":
                        inc = 1;
                        return "0";
                    case "y":
                        inc = 1;
                        return "0";
                    case "o":
                        inc = 1;
                        return "0";
                    case "u":
                        inc = 1;
                        return "0";
                    default:
                        switch (text.Substring(1, 2))
                        {
                            case "ca":
                                inc = 2;
                                return "4";
                            case "ch":
                                inc = 2;
                                return "4";
                            case "ck":
                                inc = 2;
                                return "4";
                            case "cl":
                                inc = 2;
                                return "4";
                            case "co":
                                inc = 2;
                                return "4";
                            case "cq":
                                inc = 2;
                                return "4";
                            case "cr":
                                inc = 2;
                                return "4";
                            case "cu":
                                inc = 2;
                                return "4";
                            case "cx":
                                inc = 2;
                                return "4";
                            default:
                                if (text.Substring(1, 1) == "c")
                                {
                                    inc = 1;
                                    return "8";
                                }

                                return ConvertLetter(text);
                        }
                }
            }
            catch
            {
                inc = 1;
                return "?";
            }
        }

        /// <summary>
        /// Codes the middle letter of the window, using its right neighbour for pairs. The checks
        /// run in order and the first hit returns, so their order decides the code of letters that
        /// belong to several groups.
        /// </summary>
        private static string ConvertLetter(string text)
        {
            // A space is kept in the key, so each word keeps its own digits; a vowel starting a
            // later word is still dropped by the zero removal.
            if (text.Substring(1, 1) == " ")
            {
                inc = 1;
                return " ";
            }

            // d or t followed by s, c or z gives 8 and consumes the pair; this must stay before
            // the single d and t case, which gives 2.
            switch (text.Substring(1, 2))
            {
                case "ds":
                    inc = 2;
                    return "8";
                case "dc":
                    inc = 2;
                    return "8";
                case "dz":
                    inc = 2;
                    return "8";
                case "ts":
                    inc = 2;
                    return "8";
                case "tc":
                    inc = 2;
                    return "8";
                case "tz":
                    inc = 2;
                    return "8";
            }

            switch (text.Substring(1, 1))
            {
                case "d":
                    inc = 1;
                    return "2";
                case "t":
                    inc = 1;
                    return "2";
            }

            // c, k or q followed by x gives 8 and consumes the x; a lone x also gives 8.
            switch (text.Substring(1, 2))
            {
                case "cx":
                    inc = 2;
                    return "8";
                case "kx":
                    inc = 2;
                    return "8";
                case "qx":
                    inc = 2;
                    return "8";
            }

            if (text.Substring(1, 1) == "x")
            {
                inc = 1;
                return "8";
            }

            // sc and sz give 8; c before a, o, u, h, k or q gives 4. Unlike at the start, c before
            // l or r falls to the lone-c case and gives 8.
            switch (text.Substring(1, 2))
            {
                case "sc":
                    inc = 2;
                    return "8";
                case "sz":
                    inc = 2;
                    return "8";
                case "ca":
                    inc = 2;
                    return "4";
                case "co":
                    inc = 2;
                    return "4";
                case "cu":
                    inc = 2;
                    return "4";
                case "ch":
                    inc = 2;
                    return "4";
                case "ck":
                    inc = 2;
                    return "4";
                case "cx":
                    inc = 2;
                    return "4";
                case "cq":
                    inc = 2;
                    return "4";
                default:
                    switch (text.Substring(1, 1))
                    {
                        case "c":
                            inc = 1;
                            return "8";
                        case "a":
                            inc = 1;
                            return "0";
                        case "e":
                            inc = 1;
                            return "0";
                        case "i":
                            inc = 1;
                            return "0";
                        case "j":
                            inc = 1;
                            return "0";
                        case "y":
                            inc = 1;
                            return "0";
                        case "o":
                            inc = 1;
                            return "0";
                        case "u":
                            inc = 1;
                            return "0";
                        // h adds nothing, so it neither contributes a digit nor separates two
                        // equal digits.
                        case "h":
                            inc = 1;
                            return "";
                        case "l":
                            inc = 1;
                            return "5";
                        case "r":
                            inc = 1;
                            return "7";
                        case "m":
                            inc = 1;
                            return "6";
                        case "n":
                            inc = 1;
                            return "6";
                        case "s":
                            inc = 1;
                            return "8";
                        case "z":
                            inc = 1;
                            return "8";
                        case "b":
                            inc = 1;
                            return "1";
                        case "p":
                            inc = 1;
                            return "1";
                        case "f":
                            inc = 1;
                            return "3";
                        case "v":
                            inc = 1;
                            return "3";
                        case "w":
                            inc = 1;
                            return "3";
                        case "g":
                            inc = 1;
                            return "4";
                        case "k":
                            inc = 1;
                            return "4";
                        case "q":
                            inc = 1;
                            return "4";
                        // Digits in the text become the letters a to j so they never mix with
                        // sound digits; for example, 2 gives c.
                        case "0":
                            inc = 1;
                            return "a";
                        case "1":
                            inc = 1;
                            return "b";
                        case "2":
                            inc = 1;
                            return "c";
                        case "3":
                            inc = 1;
                            return "d";
                        case "4":
                            inc = 1;
                            return "e";
                        case "5":
                            inc = 1;
                            return "f";
                        case "6":
                            inc = 1;
                            return "g";
                        case "7":
                            inc = 1;
                            return "h";
                        case "8":
                            inc = 1;
                            return "i";
                        case "9":
                            inc = 1;
                            return "j";
                        // Any other character, such as punctuation or an accented letter not
                        // folded earlier, gives ?, which stays in the key.
                        default:
                            inc = 1;
                            return "?";
                    }
            }
        }
    }
}
