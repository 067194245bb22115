/*
 * Exercises Parser_functions one field accessor at a time: each test hands a raw barcode string to
 * a method such as Type, Variante, Lot or DateNormale and compares the single string it returns.
 * Facts cover one sample of each kind of code, while theories walk the edge cases of key checking,
 * GS1 application-identifier chains, HIBC secondary flags and date normalisation. Parallel runs
 * are disabled for the whole test assembly, because the console and service tests swap
 * process-wide state such as Console.Out and the current directory.
 */
using ValdeDex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ParserTests
    {
        /// <summary>
        /// xUnit builds a new test-class object for every test, so this instance carries no state
        /// from one test to the next.
        /// </summary>
        private readonly Parser_functions P = new Parser_functions();

        [Fact]
        public void Type_names_each_kind_of_code()
        {
            Assert.Equal("EAN 13", P.Type("4006381333931"));
            Assert.Equal("GS1-128", P.Type("0103400930000120"));
            Assert.Equal("HIBC", P.Type("+M150AR1588RT2E"));
            // Input that fits none of the layouts is named "NaS" rather than raising an error.
            Assert.Equal("NaS", P.Type("XYZ"));
        }

        [Fact]
        public void Variante_lists_the_AIs_or_the_HIBC_layout()
        {
            // Variante joins the identifiers found, in order, with dots: 01, then 17, then 10
            // gives "01.17.10".
            Assert.Equal("01.17.10", P.Variante("0103400930000120171905311012"));
            Assert.Equal("Primary", P.Variante("+M150AR1588RT2E"));
            Assert.Equal("Secondary.$$.3", P.Variante("+$$3190531LOT12C"));
        }

        [Fact]
        public void Entreprise_and_Produit_split_an_EAN_13()
        {
            // The 13 digits split as 7 company digits, 5 product digits and a final key digit (the
            // trailing 1), which neither accessor returns.
            Assert.Equal("4006381", P.Entreprise("4006381333931"));
            Assert.Equal("33393", P.Produit("4006381333931"));
        }

        [Fact]
        public void GTIN_follows_AI_01()
        {
            Assert.Equal("03400930000120", P.GTIN("0103400930000120171905311012"));
        }

        [Fact]
        public void LIC_PCN_and_UoM_split_an_HIBC_primary_code()
        {
            Assert.Equal("M150", P.LIC("+M150AR1588RT2E"));
            Assert.Equal("AR1588RT", P.PCN("+M150AR1588RT2E"));
            Assert.Equal("2", P.UoM("+M150AR1588RT2E"));
        }

        [Fact]
        public void Lot_of_GS1_and_HIBC_codes()
        {
            // The GS1 lot is what follows AI 10, here "12"; in the HIBC code the date after flag
            // $$3 is skipped and the last two characters are left out of the lot.
            Assert.Equal("12", P.Lot("0103400930000120171905311012"));
            Assert.Equal("LOT7", P.Lot("+$$3190531LOT7QC"));
        }

        [Fact]
        public void DateBrute_and_DateNormale()
        {
            Assert.Equal("190531", P.DateBrute("0103400930000120171905311012"));
            // DateBrute keeps the six digits as written, while DateNormale widens the year to four
            // digits; the $$4 form also carries an hour, so its result has ten digits.
            Assert.Equal("20190531", P.DateNormale("0103400930000120171905311012"));
            Assert.Equal("2019053114", P.DateNormale("+$$419053114LOT7QC"));
        }

        [Fact]
        public void Reference_after_AI_240_or_the_whole_unknown_code()
        {
            Assert.Equal("REF", P.Reference("240REF"));
            // With no AI 240 in the input, the whole input comes back as the reference.
            Assert.Equal("XYZ", P.Reference("XYZ"));
        }

        /// <summary>
        /// Keys are verified: changing the last digit of a valid EAN 13 or GTIN gives NaS, as do a
        /// 17-character code and an identifier the parser does not know after the GTIN.
        /// </summary>
        [Theory]
        [InlineData("4006381333932", "NaS")]          // clé EAN 13 fausse
        [InlineData("0103400930000121", "NaS")]       // clé GS1 fausse
        [InlineData("01034009300001201", "NaS")]      // 17 caractères
        [InlineData("010340093000012099X", "NaS")]    // AI inconnu après le GTIN
        [InlineData("9312345678907", "EAN 13")]       // EAN 13 commençant par 93
        [InlineData("1012LOT", "GS1-128")]
        [InlineData("1719053110LOT12", "GS1-128")]
        [InlineData("(01)03400930000120(10)LOT12", "GS1-128")]
        [InlineData("*+M150AR1588RT2E*", "HIBC")]
        public void Type_checks_keys_and_what_follows_the_GTIN(string code, string type)
        {
            Assert.Equal(type, P.Type(code));
        }

        [Fact]
        public void Cleanse_drops_the_parentheses_and_the_asterisks()
        {
            // Parentheses around identifiers and the asterisks framing an HIBC code are removed
            // before decoding, so both forms give the same fields as the bare code.
            Assert.Equal("LOT12", P.Lot("(01)03400930000120(10)LOT12"));
            Assert.Equal("M150", P.LIC("*+M150AR1588RT2E*"));
        }

        /// <summary>
        /// AI 10 is variable-length: "LOT12" ends before the 17 that follows it, "12101" keeps
        /// every digit because nothing follows, and a 30 placed before 10 is recognised, so the lot
        /// is only "1234".
        /// </summary>
        [Theory]
        [InlineData("010340093000012010LOT1217190531", "01.10.17", "LOT12")]
        [InlineData("0103400930000120151905311012", "01.15.10", "12")]
        [InlineData("010340093000012015190531", "01.15", "")]
        [InlineData("0103400930000120171905311012101", "01.17.10", "12101")]
        [InlineData("0103400930000120171905313012101234", "01.17.30.10", "1234")]
        [InlineData("1719053110LOT12", "17.10", "LOT12")]
        [InlineData("1012LOT", "10", "12LOT")]
        public void Gs1_variants_and_lots(string code, string variante, string lot)
        {
            Assert.Equal(variante, P.Variante(code));
            Assert.Equal(lot, P.Lot(code));
        }

        /// <summary>
        /// AI 240 takes everything up to the end ("REF1", leaving Lot empty) or up to a following
        /// 10, as in "AB" then lot "12".
        /// </summary>
        [Theory]
        [InlineData("0103400930000120240REF1", "01.240", "REF1", "")]
        [InlineData("240AB1012", "240.10", "AB", "12")]
        public void Gs1_240_reference_and_lot(string code, string variante, string reference, string lot)
        {
            Assert.Equal(variante, P.Variante(code));
            Assert.Equal(reference, P.Reference(code));
            Assert.Equal(lot, P.Lot(code));
        }

        /// <summary>
        /// HIBC secondary data opens with a flag: $$ with an optional digit choosing the layout, a
        /// lone $ for a lot with no date, or a digit right after + (Secondary.N). A five-digit date
        /// such as 19151 is read as year 19, day 151, which gives 20190531; a slash joins a primary
        /// and a secondary part into one Variante.
        /// </summary>
        [Theory]
        [InlineData("+$$0519LOT7QC", "Secondary.$$", "20190531", "LOT7")]
        [InlineData("+$$2053119LOT7QC", "Secondary.$$.2", "20190531", "LOT7")]
        [InlineData("+$$519151LOT7QC", "Secondary.$$.5", "20190531", "LOT7")]
        [InlineData("+$$61915114LOT7QC", "Secondary.$$.6", "2019053114", "LOT7")]
        [InlineData("+$$7LOT7QC", "Secondary.$$.7", "", "LOT7")]
        [InlineData("+$$8100519LOT7QC", "Secondary.$$.8", "20190531", "LOT7")]
        [InlineData("+$$8103190531LOT7QC", "Secondary.$$.8.3", "20190531", "LOT7")]
        [InlineData("+$$9000103190531LOT7QC", "Secondary.$$.9.3", "20190531", "LOT7")]
        [InlineData("+19151LOT7QC", "Secondary.N", "20190531", "LOT7")]
        [InlineData("+$LOT7QC", "Secondary.$", "", "LOT7")]
        [InlineData("+M150AR1588RT2/$$3190531LOT7QC", "Primary/Secondary.$$.3", "20190531", "LOT7")]
        public void Hibc_flags_dates_and_lots(string code, string variante, string dateNormale, string lot)
        {
            Assert.Equal(variante, P.Variante(code));
            Assert.Equal(dateNormale, P.DateNormale(code));
            Assert.Equal(lot, P.Lot(code));
        }

        /// <summary>
        /// For 200200, day 00 of February 2020 becomes the 29th because the year is a leap year;
        /// 190431 becomes 20190430.
        /// </summary>
        [Theory]
        [InlineData("0103400930000120172019051012", "20190531")]   // AAAAMM
        [InlineData("0103400930000120172002001012", "20200229")]   // jour 00, année bissextile
        [InlineData("0103400930000120171904311012", "20190430")]   // jour après la fin du mois
        public void DateNormale_reads_day_00_and_YYYYMM_as_the_month_end(string code, string dateNormale)
        {
            Assert.Equal(dateNormale, P.DateNormale(code));
        }
    }
}
