/*
 * Sorts strings so that runs of digits compare by numeric value rather than character by
 * character. Compare rejects equal, null and empty inputs first, then uses GetList to split each
 * string into letter and digit segments. It pads the shorter segment list with empty strings and
 * compares the two lists pair by pair. It returns the result of the first pair that differs.
 */
namespace BRIREVAN
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An alphanumeric comparer.
    /// </summary>
    /// <example>AB, AC, AE</example>
    /// <example>AB11, AC12, AE13</example>
    public class AlphaNumericComparer : IComparer<string>
    {
        /// <summary>
        /// Splits a non-empty string into alternating runs of digits and non-digits, keeping only
        /// letters and digits. For example "AB11" gives ["AB","11"].
        /// </summary>
        private List<string> GetList(string s1)
        {
            List<string> SL1 = new List<string>();

            string str = String.Empty;
            Boolean isdigit;

            // Reading s1[0] throws on an empty string, so callers must pass text; Compare checks
            // for null and empty before calling.
            isdigit = Char.IsDigit(s1[0]);

            foreach (Char cc in s1)
            {
                // An apostrophe also ends the current run without being kept, so "a'b" gives
                // ["a","b"].
                if ((isdigit != Char.IsDigit(cc)) || (cc == '\''))
                {
                    if (str != String.Empty)
                        SL1.Add(str);
                    str = String.Empty;
                    isdigit = Char.IsDigit(cc);
                }
                if (Char.IsDigit(cc))
                    str += cc;
                if (Char.IsLetter(cc))
                    str += cc;
            }

            // The last run is added even when it is empty.
            SL1.Add(str);

            return SL1;
        }


        public int Compare(String x, String y)
        {

            string s1 = x; // for convenience and readability
            string s2 = y;

            // Simple comparison for efficiency or equality. You should reverse the order of this comparison if you want to reverse the order of the list.
            if (s1 == s2)
                return 0;

            int RV;

            // A null or empty x sorts before any non-empty y, because the method returns a
            // negative value.
            if (string.IsNullOrEmpty(s1))
                return -11;
            if (string.IsNullOrEmpty(s2))
                return 1;

            List<string> SL1 = GetList(s1);
            List<string> SL2 = GetList(s2);

            // Padding gives both lists the same length. An empty segment never counts as numeric,
            // and it compares as a string before any text, so "A" sorts before "A1".
            while (SL1.Count != SL2.Count)
            {
                if (SL1.Count < SL2.Count)
                    SL1.Add("");
                else
                    SL2.Add("");
            }

            int i2 = 0;

            Int32 i3 = 0, i4 = 0;
            bool Num1, Num2;
            RV = 0;
            for (int i = 0; i < SL1.Count && i < SL2.Count; i++)
            {
                // A segment counts as numeric only if it parses to a value above zero, so "0",
                // "00" and letter segments fall through to string comparison.
                Int32.TryParse(SL1[i].ToString(), out i2);
                if (i2 > 0)
                {
                    i3 = Convert.ToInt32(SL1[i].ToString());
                    Num1 = true;
                }
                else
                {
                    Num1 = false;
                }

                Int32.TryParse(SL2[i].ToString(), out i2);
                if (i2 > 0)
                {
                    i4 = Convert.ToInt32(SL2[i].ToString());
                    Num2 = true;
                }
                else
                {
                    Num2 = false;
                }

                if (!Num2 && !Num1)
                {
                    RV = SL1[i].CompareTo(SL2[i]);
                }
                else if (Num2 && Num1)
                {
                    // For equal values, the longer text sorts first, so "007" comes before "7".
                    if (i3 == i4)
                    {
                        if (SL1[i].ToString().Length < SL2[i].ToString().Length)
                        {
                            RV = 1;
                        }
                        else
                        {
                            if (SL1[i].ToString().Length > SL2[i].ToString().Length)
                            {
                                RV = -1;
                            }
                            else
                            {
                                RV = 0;
                            }
                        }
                    }
                    else
                    {
                        string a = SL1[i].ToString().Trim();
                        string b = SL2[i].ToString().Trim();
                        // When the values differ, the segment with more leading zeros sorts first.
                        // Only equal zero counts fall back to numeric order, so "A10" after "A9"
                        // because 10 compares above 9.
                        var leadingZerosA = a.Length - a.TrimStart('0').Length;
                        var leadingZerosB = b.Length - b.TrimStart('0').Length;
                        if (leadingZerosA > leadingZerosB)
                        {
                            RV = -1;
                        }
                        else
                        {
                            if (leadingZerosA < leadingZerosB)
                            {
                                RV = 1;
                            }
                            else
                            {
                                RV = i3.CompareTo(i4);
                            }
                        }
                    }
                }
                else
                {
                    RV = SL1[i].CompareTo(SL2[i]);
                }
                // The first segment pair that differs decides the result, so later segments are
                // never read.
                if (RV != 0)
                    break;
            }
            return RV;
        }
    }
}
