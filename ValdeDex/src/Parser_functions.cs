/*
 * Extracts fields such as GTIN, lot, expiry date, reference, unit of measure and product codes
 * from scanned EAN-13, GS1-128 and HIBC barcode text, and exposes them to COM clients through a
 * dual interface. Each one-argument extractor cleans the code, classifies it with Type, usually
 * derives a dotted variant key with Variante, and passes these to its longer overload. That
 * overload cleans the code again and cuts substrings at fixed positions chosen by type and
 * variant, so callers may pass raw text together with a type and variant from earlier calls. Dates
 * go through DateBrute, GetDateType and ConvertDateTimeFromStr in turn. The only shared state is a
 * read-only month-length table, and most extractors return an empty string when type or variant
 * does not apply.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace ValdeDex
{
    /// <summary>
    /// Each overload carries its own DispId, so late-bound callers reach every overload through a
    /// separate id; the one-argument members detect type and variant themselves, while the longer
    /// ones take them from the caller.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("EAA4976A-45C3-4BC5-BC0B-E474F4C3C83F")]
    public interface IParser_functions
    {
        [DispId(1)]
        string DateBrute(string code);

        [DispId(2)]
        string DateBrute(string code, string type, string variante);

        [DispId(3)]
        string DateNormale(string code);

        [DispId(4)]
        string DateNormale(string code, string type, string variante);

        [DispId(5)]
        string Entreprise(string code);

        [DispId(6)]
        string Entreprise(string code, string type);

        [DispId(7)]
        string GTIN(string code);

        [DispId(8)]
        string GTIN(string code, string type, string variante);

        [DispId(9)]
        string LIC(string code);

        [DispId(10)]
        string LIC(string code, string type, string variante);

        [DispId(11)]
        string Lot(string code);

        [DispId(12)]
        string Lot(string code, string type, string variante);

        [DispId(13)]
        string PCN(string code);

        [DispId(14)]
        string PCN(string code, string type, string variante);

        [DispId(15)]
        string Produit(string code);

        [DispId(16)]
        string Produit(string code, string type);

        [DispId(17)]
        string Reference(string code);

        [DispId(18)]
        string Reference(string code, string type, string variante);

        [DispId(19)]
        string Type(string code);

        [DispId(20)]
        string UoM(string code);

        [DispId(21)]
        string UoM(string code, string type, string variante);

        [DispId(22)]
        string Variante(string code);

        [DispId(23)]
        string Variante(string code, string type);
    }

    /// <summary>
    /// ClassInterfaceType.None means COM clients see only IParser_functions, not a generated class
    /// interface, and the ProgId allows creation by name; no instance state is kept, so one object
    /// can serve any number of calls.
    /// </summary>
    [ComVisible(true)]
    [ProgId("Parser_functions")]
    [Guid("0D53A3E8-E51A-49C7-944E-E72A2064F938")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Parser_functions : IParser_functions
    {

        /// <summary>
        /// True only for the ASCII capitals A to Z, so lowercase and accented letters give false;
        /// Variante uses it on the character after '+' to tell an HIBC primary code from a
        /// secondary one.
        /// </summary>
        private static bool Alphabetic(char c)
        {
            return c == 'A' | c == 'B' | c == 'C' | c == 'D' | c == 'E' | c == 'F' | c == 'G' | c == 'H' | c == 'I' | c == 'J' | c == 'K' | c == 'L' | c == 'M' | c == 'N' | c == 'O' | c == 'P' | c == 'Q' | c == 'R' | c == 'S' | c == 'T' | c == 'U' | c == 'V' | c == 'W' | c == 'X' | c == 'Y' | c == 'Z';
        }

        /// <summary>
        /// Weights 1 and 3 alternate over the first twelve digits, starting with 1, and the
        /// thirteenth digit must equal (10 - sum % 10) % 10. For 4006381333931 the sum is 20 + 3 *
        /// 23 = 89, the key is 1, and the code passes; a length other than 13 or a non-digit among
        /// the first twelve gives false.
        /// </summary>
        private static bool CheckEan13Key(string code)
        {
            bool rtn = false;
            int length = code.Length;
            if (length == 13)
            {
                int sum = 0;
                char[] codeArr = code.ToCharArray();
                bool numeralsOnly = true;
                for (int i = 0; i <= 11; i++)
                {
                    char digit = codeArr[i];
                    int n;
                    if (int.TryParse(digit.ToString(), out n))
                    {
                        if (i % 2 == 0)
                        {
                            sum += n;
                        }
                        else
                        {
                            sum += 3 * n;
                        }
                    }
                    else
                    {
                        numeralsOnly = false;
                        break;
                    }
                }
                if (numeralsOnly)
                {
                    int checkKey = (10 - sum % 10) % 10;
                    int n;
                    char keyDigit = codeArr[12];
                    if (int.TryParse(keyDigit.ToString(), out n))
                    {
                        rtn = checkKey == n;
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Digits at indexes 2 to 14 are weighted 3 at even indexes and 1 at odd ones, and index 15
        /// must hold (10 - sum % 10) % 10. For 0104006381333931 the sum is 3 * 23 + 20 = 89, so the
        /// key is 1 and it matches; the code must have at least 16 characters because indexes up to
        /// 15 are read without a length check.
        /// </summary>
        private static bool CheckGS1Key(string code)
        {
            bool rtn = false;
            int sum = 0;
            char[] codeArr = code.ToCharArray();
            int n = -1;
            for (int i = 2; i <= 14; i++)
            {
                char digit = codeArr[i];
                // A non-digit here adds nothing to the sum instead of failing the test; Type
                // checks indexes 2 to 15 for digits before it calls this method.
                if (int.TryParse(digit.ToString(), out n))
                {
                    if (i % 2 == 0)
                    {
                        sum += 3 * n;
                    }
                    else
                    {
                        sum += n;
                    }
                }
            }

            int checkKey = (10 - sum % 10) % 10;
            int keyDigit;
            char keyDigit1 = codeArr[15];
            if (int.TryParse(keyDigit1.ToString(), out keyDigit))
            {
                rtn = checkKey == keyDigit;
            }

            return rtn;
        }

        /// <summary>
        /// Turns the parenthesised identifiers (01) and (10) into bare digits and removes one pair
        /// of enclosing asterisks when the text both starts and ends with '*'; other bracketed
        /// identifiers are left as they are.
        /// </summary>
        private static string Cleanse(string code)
        {
            string rtn = code;
            rtn = rtn.Replace("(01)", "01");
            rtn = rtn.Replace("(10)", "10");
            if (rtn.StartsWith("*") & rtn.EndsWith("*"))
            {
                rtn = rtn.Substring(1, rtn.Length - 2);
            }

            return rtn;
        }

        /// <summary>
        /// typeDate chooses the digit layout: 1 MMYY, 2 MMDDYY, 3 YYMMDD, 4 YYMMDDHH, 5 YYDDD with
        /// a day of year, 6 YYDDDHH. int.Parse throws FormatException on non-digit fields and
        /// nothing in this class catches it; any other typeDate leaves every field at 0.
        /// </summary>
        private static DateTime ConvertDateTimeFromStr(string str, int typeDate)
        {
            DateTime dt = DateTime.MinValue;
            int year = 0;
            int month = 0;
            int day = 0;
            int hour = 0;
            int days = 0;

            switch (typeDate)
            {
                case 1:
                    {
                        month = int.Parse(str.Substring(0, 2));
                        year = int.Parse(str.Substring(2, 2));
                        break;
                    }
                case 2:
                    {
                        month = int.Parse(str.Substring(0, 2));
                        day = int.Parse(str.Substring(2, 2));
                        year = int.Parse(str.Substring(4, 2));
                        break;
                    }
                case 3:
                    {
                        year = int.Parse(str.Substring(0, 2));
                        month = int.Parse(str.Substring(2, 2));
                        day = int.Parse(str.Substring(4, 2));
                        break;
                    }
                case 4:
                    {
                        year = int.Parse(str.Substring(0, 2));
                        month = int.Parse(str.Substring(2, 2));
                        day = int.Parse(str.Substring(4, 2));
                        hour = int.Parse(str.Substring(6, 2));
                        break;
                    }
                case 5:
                    {
                        year = int.Parse(str.Substring(0, 2));
                        days = int.Parse(str.Substring(2, 3));
                        break;
                    }
                case 6:
                    {
                        year = int.Parse(str.Substring(0, 2));
                        days = int.Parse(str.Substring(2, 3));
                        hour = int.Parse(str.Substring(5, 2));
                        break;
                    }
            }

            // Parsing the two digits with the "yy" format lets the current UI culture's calendar
            // pick the century; the result is January 1 of that year, and every offset below is
            // added to it.
            dt = DateTime.ParseExact(string.Format("{0:00}", year), "yy", CultureInfo.CurrentUICulture);
            year = dt.Year;
            if (year == 0)
            {
                return dt;
            }

            // Day-of-year layouts add days - 1 to January 1: "24032" becomes February 1 of the
            // year the culture reads 24 as, and "2403214" adds 14 hours. A day-of-year of 000
            // leaves days at 0, so control falls through to the month path and ends on December
            // 31.
            if (days != 0)
            {
                dt = dt.AddDays(days - 1);
                if (hour > 0)
                {
                    dt = dt.AddHours(hour);
                }

                return dt;
            }

            // The month is 0 when the parsed month is 00 or the layout has no month field;
            // December is assumed.
            if (month == 0)
            {
                month = 12;
            }

            // A day of 0, which is always the case for layout 1, or a day past the month's length
            // is clamped to the month's last day. February uses 29 in leap years because the table
            // holds 28, so MMYY "0625" gives June 30 and YYMMDD "240200" gives 2024-02-29. The
            // table is indexed with month - 1, so the month must be 1 to 12 here.
            if (_month_days[(month - 1)] < day | day == 0)
            {
                if (2 == month)
                {
                    if (DateTime.IsLeapYear(year))
                    {
                        day = 29;
                    }
                    else
                    {
                        day = 28;
                    }
                }
                else
                {
                    day = _month_days[(month - 1)];
                }
            }

            // Months are added before days: month 5 and day 31 give AddMonths(4), which is May 1,
            // then AddDays(30), which is May 31. An hour of 00 leaves midnight, and DateNormale
            // then prints no hour.
            if (year > 0 && month > 0)
            {
                dt = dt.AddMonths(month - 1);
                dt = dt.AddDays(day - 1);
                if (hour > 0)
                {
                    dt = dt.AddHours(hour);
                }
            }

            return dt;
        }

        /// <summary>
        /// Returns the date digits exactly as they appear in the barcode, after detecting type and
        /// variant from the code.
        /// </summary>
        public string DateBrute(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = DateBrute(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// The result is six digits for GS1-128, four to eight characters for HIBC, or "" when no
        /// branch applies. GetDateType repeats these branches to tell DateNormale which layout the
        /// digits use.
        /// </summary>
        public string DateBrute(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            // The length check guards the whole GS1 block, so the two-character variant "17"
            // yields "". A key starting "01.17" has its date after "01", 14 GTIN digits and "17",
            // so at index 18: 01040063813339311725123110ABC gives 251231. Keys ending ".17" hold
            // the date in the last six characters, and keys starting "17" hold it right after that
            // identifier.
            if (type == "GS1-128" && variante.Length >= 5)
            {
                if (variante.Substring(0, 5) == "01.17")
                {
                    rtn = code.Substring(18, 6);
                }
                else if (variante.EndsWith(".17"))
                {
                    int le = code.Length;
                    rtn = code.Substring(le - 6, 6);
                }
                else if (variante.StartsWith("17"))
                {
                    rtn = code.Substring(2, 6);
                }
            }

            // In a combined code the part after '/' gets a '+' prefix, so it has the same offsets
            // as a stand-alone secondary code.
            if (type == "HIBC")
            {
                string str = null;
                int pos;
                if (variante.StartsWith("Primary/Secondary"))
                {
                    pos = code.IndexOf('/');
                    str = "+" + code.Substring(pos + 1);
                }
                else
                {
                    str = code;
                }

                int le = str.Length;
                // Offsets follow the prefix before the date: ".N" has five digits right after '+',
                // and "$$" has MMYY after "+$$". In ".$$.2" to ".$$.6" the layout digit sits at
                // index 3 and the date starts at 4, while ".$$.8" and ".$$.9" skip two or five
                // more characters, plus one digit in their dotted forms. +$$3251231LOT1XY
                // (Secondary.$$.3) gives 251231, and each length test makes sure the cut fits.
                if (variante.EndsWith("Secondary.N") & le >= 8)
                {
                    rtn = str.Substring(1, 5);
                }
                else if (variante.EndsWith("Secondary.$$") & le > 7)
                {
                    rtn = str.Substring(3, 4);
                }
                else if (variante.EndsWith("Secondary.$$.2") & le > 10)
                {
                    rtn = str.Substring(4, 6);
                }
                else if (variante.EndsWith("Secondary.$$.3") & le > 10)
                {
                    rtn = str.Substring(4, 6);
                }
                else if (variante.EndsWith("Secondary.$$.4") & le > 12)
                {
                    rtn = str.Substring(4, 8);
                }
                else if (variante.EndsWith("Secondary.$$.5") & le > 9)
                {
                    rtn = str.Substring(4, 5);
                }
                else if (variante.EndsWith("Secondary.$$.6") & le > 11)
                {
                    rtn = str.Substring(4, 7);
                }
                else if (variante.EndsWith("Secondary.$$.8") & le > 10)
                {
                    rtn = str.Substring(6, 4);
                }
                else if (variante.EndsWith("Secondary.$$.8.2") & le > 13)
                {
                    rtn = str.Substring(7, 6);
                }
                else if (variante.EndsWith("Secondary.$$.8.3") & le > 13)
                {
                    rtn = str.Substring(7, 6);
                }
                else if (variante.EndsWith("Secondary.$$.8.4") & le > 15)
                {
                    rtn = str.Substring(7, 8);
                }
                else if (variante.EndsWith("Secondary.$$.8.5") & le > 12)
                {
                    rtn = str.Substring(7, 5);
                }
                else if (variante.EndsWith("Secondary.$$.8.6") & le > 14)
                {
                    rtn = str.Substring(7, 7);
                }
                else if (variante.EndsWith("Secondary.$$.9") & le > 13)
                {
                    rtn = str.Substring(9, 4);
                }
                else if (variante.EndsWith("Secondary.$$.9.2") & le > 16)
                {
                    rtn = str.Substring(10, 6);
                }
                else if (variante.EndsWith("Secondary.$$.9.3") & le > 16)
                {
                    rtn = str.Substring(10, 6);
                }
                else if (variante.EndsWith("Secondary.$$.9.4") & le > 18)
                {
                    rtn = str.Substring(10, 8);
                }
                else if (variante.EndsWith("Secondary.$$.9.5") & le > 15)
                {
                    rtn = str.Substring(10, 5);
                }
                else if (variante.EndsWith("Secondary.$$.9.6") & le > 17)
                {
                    rtn = str.Substring(10, 7);
                }
            }

            return rtn;
        }

        public string DateNormale(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = DateNormale(code, typeBarcode, variante);
            return rtn;
        }

        /// <summary>
        /// Gives yyyyMMdd, or yyyyMMddHH when the hour is not zero, and "" when DateBrute finds
        /// nothing or the layout is -1. When the culture reads 25 as 2025, the layout-3 digits
        /// 251231 become 20251231.
        /// </summary>
        public string DateNormale(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            string str = DateBrute(code, type, variante);
            if (!string.IsNullOrEmpty(str))
            {
                int t = GetDateType(type, variante, code);
                // A layout-3 value that starts with 2013 to 2019 and ends with 01 to 12 is read as
                // YYYYMM instead. 201506 becomes 150600, whose day 00 is clamped to the month's
                // last day, giving 20150630.
                if (t == 3 && str.StartsWith("20") && (str.StartsWith("2013") | str.StartsWith("2014") | str.StartsWith("2015") | str.StartsWith("2016") | str.StartsWith("2017") | str.StartsWith("2018") | str.StartsWith("2019")) && (str.EndsWith("01") | str.EndsWith("02") | str.EndsWith("03") | str.EndsWith("04") | str.EndsWith("05") | str.EndsWith("06") | str.EndsWith("07") | str.EndsWith("08") | str.EndsWith("09") | str.EndsWith("10") | str.EndsWith("11") | str.EndsWith("12")))
                {
                    str = str.Substring(2) + "00";
                }

                if (t != -1)
                {
                    var dt = ConvertDateTimeFromStr(str, t);
                    if (dt != DateTime.MinValue)
                    {
                        if (dt.Hour > 0)
                        {
                            rtn = dt.ToString("yyyyMMddHH");
                        }
                        else
                        {
                            rtn = dt.ToString("yyyyMMdd");
                        }
                    }
                }
            }

            return rtn;
        }

        public string Entreprise(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string rtn = Entreprise(code, typeBarcode);

            return rtn;
        }

        /// <summary>
        /// For an EAN-13 returns the first seven digits, so 4006381333931 gives 4006381; any other
        /// type gives "".
        /// </summary>
        public string Entreprise(string code, string type)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "EAN 13")
            {
                rtn = code.Substring(0, 7);
            }

            return rtn;
        }

        /// <summary>
        /// Returns the typeDate layout ConvertDateTimeFromStr expects, or -1 for no date. Its
        /// branches and length tests match DateBrute's one for one, so both methods pick the same
        /// branch. Every GS1-128 code gets layout 3 even when DateBrute finds no date, and in that
        /// case DateNormale stops at the empty raw date.
        /// </summary>
        private static int GetDateType(string typeBarcode, string variante, string code)
        {
            code = Cleanse(code);
            int dateType = -1;
            if (typeBarcode == "GS1-128")
            {
                dateType = 3;
            }

            if (typeBarcode == "HIBC")
            {
                string str = null;
                int pos;
                if (variante.StartsWith("Primary/Secondary"))
                {
                    pos = code.IndexOf('/');
                    str = "+" + code.Substring(pos + 1);
                }
                else
                {
                    str = code;
                }

                int le = str.Length;
                // ".N" maps to layout 5 (YYDDD), plain "$$", "$$.8" and "$$.9" map to 1 (MMYY),
                // and in the dotted forms the final digit is itself the layout number, so
                // ".$$.9.4" gives 4.
                if (variante.EndsWith("Secondary.N") & le >= 8)
                {
                    dateType = 5;
                }
                else if (variante.EndsWith("Secondary.$$") & le > 7)
                {
                    dateType = 1;
                }
                else if (variante.EndsWith("Secondary.$$.2") & le > 10)
                {
                    dateType = 2;
                }
                else if (variante.EndsWith("Secondary.$$.3") & le > 10)
                {
                    dateType = 3;
                }
                else if (variante.EndsWith("Secondary.$$.4") & le > 12)
                {
                    dateType = 4;
                }
                else if (variante.EndsWith("Secondary.$$.5") & le > 9)
                {
                    dateType = 5;
                }
                else if (variante.EndsWith("Secondary.$$.6") & le > 11)
                {
                    dateType = 6;
                }
                else if (variante.EndsWith("Secondary.$$.8") & le > 10)
                {
                    dateType = 1;
                }
                else if (variante.EndsWith("Secondary.$$.8.2") & le > 13)
                {
                    dateType = 2;
                }
                else if (variante.EndsWith("Secondary.$$.8.3") & le > 13)
                {
                    dateType = 3;
                }
                else if (variante.EndsWith("Secondary.$$.8.4") & le > 15)
                {
                    dateType = 4;
                }
                else if (variante.EndsWith("Secondary.$$.8.5") & le > 12)
                {
                    dateType = 5;
                }
                else if (variante.EndsWith("Secondary.$$.8.6") & le > 14)
                {
                    dateType = 6;
                }
                else if (variante.EndsWith("Secondary.$$.9") & le > 13)
                {
                    dateType = 1;
                }
                else if (variante.EndsWith("Secondary.$$.9.2") & le > 16)
                {
                    dateType = 2;
                }
                else if (variante.EndsWith("Secondary.$$.9.3") & le > 16)
                {
                    dateType = 3;
                }
                else if (variante.EndsWith("Secondary.$$.9.4") & le > 18)
                {
                    dateType = 4;
                }
                else if (variante.EndsWith("Secondary.$$.9.5") & le > 15)
                {
                    dateType = 5;
                }
                else if (variante.EndsWith("Secondary.$$.9.6") & le > 17)
                {
                    dateType = 6;
                }
            }

            return dateType;
        }

        public string GTIN(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = GTIN(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// For a GS1-128 key starting "01" returns the 14 digits after that identifier, so
        /// 01040063813339311725123110ABC gives 04006381333931; variante must have at least two
        /// characters for the Substring test.
        /// </summary>
        public string GTIN(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "GS1-128" && variante.Substring(0, 2) == "01")
            {
                rtn = code.Substring(2, 14);
            }

            return rtn;
        }

        public string LIC(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = LIC(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// For HIBC primary and combined codes returns the four characters after '+', so
        /// +A123PROD0C gives A123.
        /// </summary>
        public string LIC(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "HIBC" && variante.StartsWith("Primary"))
            {
                rtn = code.Substring(1, 4);
            }

            return rtn;
        }

        public string Lot(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = Lot(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// Returns "" when no branch applies. GS1-128 keys are matched exactly, and the lot starts
        /// after the last fixed block before "10": index 18 after "01", the GTIN and "10", or 26
        /// when a six-digit 15 or 17 block comes first. Keys ending in 17 leave out their last
        /// eight characters.
        /// </summary>
        public string Lot(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "GS1-128")
            {
                if (variante == "01.10")
                {
                    rtn = code.Substring(18);
                }
                else if (variante == "01.10.17")
                {
                    int le = code.Length;
                    rtn = code.Substring(18, le - 26);
                }
                else if (variante == "01.15.10")
                {
                    int le = code.Length;
                    rtn = code.Substring(26, le - 26);
                }
                else if (variante == "01.17.10")
                {
                    // 01040063813339311725123110ABC has the key 01.17.10: index 24 holds "10", so
                    // the lot from 26 is ABC.
                    rtn = code.Substring(26);
                }
                else if (variante == "01.17.30.10")
                {
                    // Digits of variable length follow the "30" at index 24, so the lot identifier
                    // "10" is looked for at 28 and then at 30, the same two positions Variante
                    // checks.
                    if (code.Substring(28, 2) == "10")
                    {
                        rtn = code.Substring(30);
                    }
                    else if (code.Substring(30, 2) == "10")
                    {
                        rtn = code.Substring(32);
                    }
                }
                else if (variante == "10")
                {
                    rtn = code.Substring(2);
                }
                else if (variante == "10.17")
                {
                    int le = code.Length;
                    rtn = code.Substring(2, le - 10);
                }
                else if (variante == "17.10")
                {
                    int le = code.Length;
                    rtn = code.Substring(10, le - 10);
                }
                else if (variante == "240.10")
                {
                    // The search starts at index 4, so the "10" lies at pos + 4 and the lot begins
                    // at pos + 6; for 240ABC10LOT1, pos is 2 and the lot is LOT1. The length test
                    // keeps the lot non-empty, and the first "10" from index 4 on is always the
                    // split, even when it belongs to the reference.
                    int pos = code.Substring(4).IndexOf("10");
                    if (pos >= 0 & code.Length > pos + 6)
                    {
                        rtn = code.Substring(pos + 6);
                    }
                }
            }

            if (type == "HIBC")
            {
                string str = null;
                int pos;
                if (variante.StartsWith("Primary/Secondary"))
                {
                    pos = code.IndexOf('/');
                    str = "+" + code.Substring(pos + 1);
                }
                else
                {
                    str = code;
                }

                // Each HIBC lot starts right after the variant's date block, at the same offsets
                // DateBrute uses, and drops the last two characters of str: for +$$3251231LOT1XY,
                // le is 16 and Substring(10, 4) gives LOT1. The ".7" forms carry no date, so their
                // lot begins right after the 7.
                int le = str.Length;
                if (variante.EndsWith("Secondary.N") & le > 8)
                {
                    rtn = str.Substring(6, le - 8);
                }
                else if (variante.EndsWith("Secondary.$") & le > 4)
                {
                    rtn = str.Substring(2, le - 4);
                }
                else if (variante.EndsWith("Secondary.$$") & le > 9)
                {
                    rtn = str.Substring(7, le - 9);
                }
                else if (variante.EndsWith("Secondary.$$.2") & le > 12)
                {
                    rtn = str.Substring(10, le - 12);
                }
                else if (variante.EndsWith("Secondary.$$.3") & le > 12)
                {
                    rtn = str.Substring(10, le - 12);
                }
                else if (variante.EndsWith("Secondary.$$.4") & le > 14)
                {
                    rtn = str.Substring(12, le - 14);
                }
                else if (variante.EndsWith("Secondary.$$.5") & le > 11)
                {
                    rtn = str.Substring(9, le - 11);
                }
                else if (variante.EndsWith("Secondary.$$.6") & le > 13)
                {
                    rtn = str.Substring(11, le - 13);
                }
                else if (variante.EndsWith("Secondary.$$.7") & le > 6)
                {
                    rtn = str.Substring(4, le - 6);
                }
                else if (variante.EndsWith("Secondary.$$.8") & le > 12)
                {
                    rtn = str.Substring(10, le - 12);
                }
                else if (variante.EndsWith("Secondary.$$.8.2") & le > 15)
                {
                    rtn = str.Substring(13, le - 15);
                }
                else if (variante.EndsWith("Secondary.$$.8.3") & le > 15)
                {
                    rtn = str.Substring(13, le - 15);
                }
                else if (variante.EndsWith("Secondary.$$.8.4") & le > 17)
                {
                    rtn = str.Substring(15, le - 17);
                }
                else if (variante.EndsWith("Secondary.$$.8.5") & le > 14)
                {
                    rtn = str.Substring(12, le - 14);
                }
                else if (variante.EndsWith("Secondary.$$.8.6") & le > 16)
                {
                    rtn = str.Substring(14, le - 16);
                }
                else if (variante.EndsWith("Secondary.$$.8.7") & le > 9)
                {
                    rtn = str.Substring(7, le - 9);
                }
                else if (variante.EndsWith("Secondary.$$.9") & le > 15)
                {
                    rtn = str.Substring(13, le - 15);
                }
                else if (variante.EndsWith("Secondary.$$.9.2") & le > 18)
                {
                    rtn = str.Substring(16, le - 18);
                }
                else if (variante.EndsWith("Secondary.$$.9.3") & le > 18)
                {
                    rtn = str.Substring(16, le - 18);
                }
                else if (variante.EndsWith("Secondary.$$.9.4") & le > 20)
                {
                    rtn = str.Substring(18, le - 20);
                }
                else if (variante.EndsWith("Secondary.$$.9.5") & le > 17)
                {
                    rtn = str.Substring(15, le - 17);
                }
                else if (variante.EndsWith("Secondary.$$.9.6") & le > 19)
                {
                    rtn = str.Substring(17, le - 19);
                }
                else if (variante.EndsWith("Secondary.$$.9.7") & le > 12)
                {
                    rtn = str.Substring(10, le - 12);
                }
            }

            return rtn;
        }

        /// <summary>
        /// True only for the ASCII digits 0 to 9, whereas char.IsDigit also accepts other Unicode
        /// decimal digits.
        /// </summary>
        private static bool Numeric(char c)
        {
            return c == '0' | c == '1' | c == '2' | c == '3' | c == '4' | c == '5' | c == '6' | c == '7' | c == '8' | c == '9';
        }

        public string PCN(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = PCN(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// The product text starts after '+' and the four characters LIC returns. A primary code
        /// drops its last two characters, and a combined code stops two characters before '/'.
        /// +A123PROD0C and +A123PROD0/$$3… both give PROD, and the 0 left out is what UoM returns.
        /// </summary>
        public string PCN(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "HIBC")
            {
                if (variante == "Primary")
                {
                    rtn = code.Substring(5, code.Length - 7);
                }
                else if (variante.StartsWith("Primary/Secondary"))
                {
                    int pos = code.IndexOf('/');
                    rtn = code.Substring(5, pos - 6);
                }
            }

            return rtn;
        }

        public string Reference(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = Reference(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// Keys "240" and "01.240" return everything after the identifier 240, from index 3 or from
        /// 19 after "01" and 14 digits. A code of type "NaS" is returned whole, so an unrecognised
        /// barcode still yields a reference.
        /// </summary>
        public string Reference(string code, string type, string variante)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "GS1-128")
            {
                if (variante == "240")
                {
                    rtn = code.Substring(3);
                }
                else if (variante == "240.10")
                {
                    int pos = code.Substring(4).IndexOf("10");
                    if (pos >= 0)
                    {
                        // Substring(3, pos + 1) ends just before the "10" at pos + 4, so
                        // 240ABC10LOT1 gives ABC.
                        rtn = code.Substring(3, pos + 1);
                    }
                }
                else if (variante == "01.240")
                {
                    rtn = code.Substring(19);
                }
            }
            else if (type == "NaS")
            {
                rtn = code;
            }

            return rtn;
        }

        public string Produit(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string rtn = Produit(code, typeBarcode);

            return rtn;
        }

        /// <summary>
        /// For an EAN-13 returns the five digits at indexes 7 to 11, leaving out the check digit,
        /// so 4006381333931 gives 33393.
        /// </summary>
        public string Produit(string code, string type)
        {
            code = Cleanse(code);
            string rtn = "";
            if (type == "EAN 13")
            {
                rtn = code.Substring(7, 5);
            }

            return rtn;
        }

        /// <summary>
        /// Returns "EAN 13", "GS1-128", "HIBC" or "NaS". A valid EAN 13 is returned at once. The
        /// other tests run in order and each match overwrites rtn, so the last matching test
        /// decides. A leading '+' therefore always gives HIBC.
        /// </summary>
        public string Type(string code)
        {
            code = Cleanse(code);
            string rtn = "NaS";
            int le = code.Length;
            // A 13-digit string with a wrong key is not returned here and stays open to the tests
            // below. 1012345678901, whose key should be 4, becomes GS1-128 through the "10" test.
            if (le == 13)
            {
                bool numeralsOnly = true;
                char[] codeArr = code.ToCharArray();
                for (int i = 0; i < le; i++)
                {
                    if (!Numeric(codeArr[i]))
                    {
                        numeralsOnly = false;
                        break;
                    }
                }

                if (numeralsOnly && CheckEan13Key(code))
                {
                    rtn = "EAN 13";
                    return rtn;
                }
            }

            // An "01" code needs digits at indexes 2 to 15, and exactly 17 characters is rejected.
            // From 18 characters on, the next identifier must be 10, 15, 17 or 240 before the GTIN
            // key is checked, and of the GS1 tests only this one checks a key.
            if (code.StartsWith("01") & le >= 16)
            {
                bool numeralsOnly = true;
                char[] codeArr = code.ToCharArray();
                for (int i = 2; i < 16; i++)
                {
                    if (!Numeric(codeArr[i]))
                    {
                        numeralsOnly = false;
                        break;
                    }
                }

                if (numeralsOnly & le > 16 & le < 18)
                {
                    numeralsOnly = false;
                }

                if (numeralsOnly & le >= 18)
                {
                    string str = code.Substring(16, 2);
                    string str1 = code.Substring(16, 3);
                    if (str != "10" & str != "15" & str != "17" & str1 != "240")
                    {
                        numeralsOnly = false;
                    }
                }

                if (numeralsOnly && CheckGS1Key(code))
                {
                    rtn = "GS1-128";
                }
            }

            // Any code starting "10" with two digits after it is classed as GS1-128, with no
            // further checks.
            if (code.StartsWith("10") & le >= 4)
            {
                bool numeralsOnly = true;
                char[] codeArr = code.ToCharArray();
                for (int i = 2; i < 4; i++)
                {
                    if (!Numeric(codeArr[i]))
                    {
                        numeralsOnly = false;
                        break;
                    }
                }

                if (numeralsOnly)
                {
                    rtn = "GS1-128";
                }
            }

            // A "17" code must have 10 or 30 at index 8, right after six date characters, so a 17
            // date with nothing after it is not matched here.
            if (code.StartsWith("17") & le >= 10)
            {
                string str = code.Substring(8, 2);
                if (str == "10" | str == "30")
                {
                    rtn = "GS1-128";
                }
            }

            // The 93 and 240 tests look only at the prefix and the length, and a 93 code longer
            // than 30 characters is not matched.
            if (code.StartsWith("93") & le <= 30)
            {
                rtn = "GS1-128";
            }

            if (code.StartsWith("240") & le >= 4)
            {
                rtn = "GS1-128";
            }

            if (code.StartsWith("+"))
            {
                rtn = "HIBC";
            }

            return rtn;
        }

        public string UoM(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string variante = Variante(code, typeBarcode);
            string rtn = UoM(code, typeBarcode, variante);

            return rtn;
        }

        /// <summary>
        /// The unit of measure is one character: the second to last of a primary code, or the one
        /// just before '/' in a combined code, so +A123PROD0C gives 0.
        /// </summary>
        public string UoM(string code, string type, string variante)
        {
            string rtn = "";
            code = Cleanse(code);
            if (type == "HIBC")
            {
                if (variante == "Primary")
                {
                    rtn = code.Substring(code.Length - 2, 1);
                }
                else if (variante.StartsWith("Primary/Secondary"))
                {
                    rtn = code.Substring(code.IndexOf("/") - 1, 1);
                }
            }

            return rtn;
        }

        public string Variante(string code)
        {
            code = Cleanse(code);
            string typeBarcode = Type(code);
            string rtn = Variante(code, typeBarcode);

            return rtn;
        }

        /// <summary>
        /// GS1-128 keys list the application identifiers in order, such as 01.17.10, and HIBC keys
        /// are Primary, Secondary or Primary/Secondary plus a suffix for the secondary layout.
        /// EAN-13 gives "" and anything unmatched gives "NaS". The extractors compare against these
        /// exact strings, so renaming a key means changing every branch that tests it.
        /// </summary>
        public string Variante(string code, string type)
        {
            code = Cleanse(code);
            string rtn = "NaS";
            if (type == "EAN 13")
            {
                rtn = "";
            }

            if (type == "GS1-128")
            {
                int le = code.Length;
                if (le >= 16 && code.Substring(0, 2) == "01")
                {
                    rtn = "01";
                }

                // With 18 or more characters the identifier after the GTIN decides the next part,
                // and anything other than 10, 15, 17 or 240 turns the key back into "NaS"; a 16-
                // or 17-character code stays "01".
                if (rtn == "01" & le >= 18)
                {
                    string str = code.Substring(16, 2);
                    string str1 = code.Substring(16, 3);
                    if (str == "10")
                    {
                        rtn += ".10";
                        // The lot after 10 has no fixed length, so an expiry date is looked for in
                        // the last eight characters, as "17" plus six digits:
                        // 010400638133393110LOT12317251231 becomes 01.10.17.
                        if (le >= 28)
                        {
                            str = code.Substring(le - 8, 2);
                            if (str == "17")
                            {
                                rtn += ".17";
                            }
                        }
                    }
                    else if (str == "15")
                    {
                        rtn += ".15";
                        // 15 and 17 are each followed by six date digits, so the next identifier
                        // starts at index 24.
                        if (le >= 26)
                        {
                            str = code.Substring(24, 2);
                            if (str == "10")
                            {
                                rtn += ".10";
                            }
                        }
                    }
                    else if (str == "17")
                    {
                        rtn += ".17";
                        if (le >= 26)
                        {
                            str = code.Substring(24, 2);
                            if (str == "10")
                            {
                                rtn += ".10";
                            }
                            else if (str == "21")
                            {
                                rtn += ".21";
                            }
                            else if (str == "30")
                            {
                                rtn += ".30";

                                // The lot identifier is tried at index 28 and then at 30, because
                                // the digits after 30 vary in length.
                                if (le >= 30)
                                {
                                    str = code.Substring(28, 2);
                                    if (str == "10")
                                    {
                                        rtn += ".10";
                                    }
                                    else if (le >= 32)
                                    {
                                        str = code.Substring(30, 2);
                                        if (str == "10")
                                        {
                                            rtn += ".10";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (str1 == "240")
                    {
                        rtn += ".240";
                    }
                    else
                    {
                        rtn = "NaS";
                    }
                }

                // & binds tighter than &&, so (rtn == "NaS" & le >= 4) is evaluated first, and
                // Substring runs only when that whole part is true.
                if (rtn == "NaS" & le >= 4 && code.Substring(0, 2) == "10")
                {
                    rtn = "10";
                }

                // A "10" code of 12 or more characters gets .17 when its last eight characters
                // start with 17, the same tail rule as 01.10.17.
                if (rtn == "10" & le >= 12)
                {
                    string str = code.Substring(le - 8, 2);
                    if (str == "17")
                    {
                        rtn += ".17";
                    }
                }

                // A "17" code has its date at indexes 2 to 7, so the following identifier sits at
                // index 8.
                if (rtn == "NaS" & le >= 8)
                {
                    string str = code.Substring(0, 2);
                    if (str == "17")
                    {
                        rtn = "17";
                        str = code.Substring(8, 2);
                        if (str == "10")
                        {
                            rtn += ".10";
                        }

                        if (str == "30")
                        {
                            rtn += ".30";
                        }
                    }
                }

                if (rtn == "NaS" & le <= 30 && code.Substring(0, 2) == "93")
                {
                    rtn = "93";
                }

                if (rtn == "NaS" & le >= 4 && code.Substring(0, 3) == "240")
                {
                    rtn = "240";
                }

                // This is the search Lot and Reference use: a "10" at index 4 or later with at
                // least one character after it adds .10, so 240ABC10LOT1 gives 240.10.
                if (rtn == "240" & le >= 6)
                {
                    int pos = code.Substring(4).IndexOf("10");
                    if (pos >= 0 & le > pos + 6)
                    {
                        rtn += ".10";
                    }
                }
            }

            // HIBC codes shorter than 8 characters stay "NaS". A capital letter after '+' marks a
            // primary code, and a '/' that is not the last character adds /Secondary. In that case
            // the analysis runs on the text from '/' onward, so index 1 is the first secondary
            // character, the same offset '+' gives elsewhere.
            if (type == "HIBC")
            {
                int le = code.Length;
                if (le >= 8)
                {
                    char[] codeArr = code.ToCharArray();
                    if (Alphabetic(codeArr[1]))
                    {
                        rtn = "Primary";
                        int pos = code.IndexOf('/');
                        if (!(pos == -1) & !(pos == code.Length - 1))
                        {
                            rtn += "/Secondary";
                            codeArr = code.Substring(pos).ToCharArray();
                        }
                    }
                    else
                    {
                        rtn = "Secondary";
                    }

                    if (rtn.EndsWith("Secondary") & codeArr.Length > 0)
                    {
                        // A digit gives .N, "$" gives .$, "$$" gives .$$, and a following digit
                        // from 2 to 9 is appended. After 8 or 9, a digit from 2 to 7 at index 6 or
                        // 9 is appended as well. le still measures the whole code, and
                        // +$$3251231LOT1XY becomes Secondary.$$.3.
                        if (Numeric(codeArr[1]))
                        {
                            rtn += ".N";
                        }
                        else if (codeArr[1] == '$')
                        {
                            rtn += ".$";
                            if (codeArr[2] == '$')
                            {
                                rtn += "$";
                                char c1 = codeArr[3];
                                if (c1 == '2' | c1 == '3' | c1 == '4' | c1 == '5' | c1 == '6' | c1 == '7')
                                {
                                    rtn = rtn + "." + c1;
                                }
                                else if (c1 == '8' | c1 == '9')
                                {
                                    rtn = rtn + "." + c1;
                                    if (c1 == '8' && le > 8)
                                    {
                                        char c11 = codeArr[6];
                                        if (c11 == '2' | c11 == '3' | c11 == '4' | c11 == '5' | c11 == '6' | c11 == '7')
                                        {
                                            rtn = rtn + "." + c11;
                                        }
                                    }

                                    if (c1 == '9' && le > 11)
                                    {
                                        char c11 = codeArr[9];
                                        if (c11 == '2' | c11 == '3' | c11 == '4' | c11 == '5' | c11 == '6' | c11 == '7')
                                        {
                                            rtn = rtn + "." + c11;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rtn;
        }

        /// <summary>
        /// Days per month in a common year, indexed by month - 1; ConvertDateTimeFromStr handles
        /// February 29 in leap years itself.
        /// </summary>
        private static int[] _month_days = new int[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    }
}
