/*
 * Drives the two service classes directly. Parse_11 returns the decoded fields through out
 * parameters along with a status: 0 on success, or -1 with a message in erreurs. Each ArtInt test
 * runs in a fresh temporary working folder and fills the method's many string parameters by
 * reflection. It then checks the status: 0 when one 46-field line is written, -2 when required
 * fields are missing, -3 for a bad value, and -4 from Test_ArtInt when nothing has been deployed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ParserServiceTests
    {
        [Fact]
        public void Parse_11_decodes_a_code()
        {
            int res = new IxveVio_WS_Parser.IxveVio_WS_Parser().Parse_11("+M150AR1588RT2E", out string type, out string variante,
                out string entreprise, out string produit, out string gtin, out string lic, out string pcn, out string lot,
                out string dateBrute, out string dateNormale, out string reference, out string erreurs);
            Assert.Equal(0, res);
            Assert.Equal(new[] { "HIBC", "Primary", "M150", "AR1588RT", "" }, new[] { type, variante, lic, pcn, erreurs });
        }

        [Fact]
        public void Parse_11_answers_minus_one_with_the_message()
        {
            // A null code is answered with a status, not an exception, and the reason is given in
            // erreurs.
            int res = new IxveVio_WS_Parser.IxveVio_WS_Parser().Parse_11(null, out string type, out string variante,
                out string entreprise, out string produit, out string gtin, out string lic, out string pcn, out string lot,
                out string dateBrute, out string dateNormale, out string reference, out string erreurs);
            Assert.Equal(-1, res);
            Assert.NotEmpty(erreurs);
        }
    }

    /// <summary>
    /// Each test runs in an empty working folder; Deploy lays there the names that ArtInt looks for.
    /// </summary>
    public class EchangesServiceTests : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;
        private readonly IxveVio_Echanges.IxveVio_Echanges service = new IxveVio_Echanges.IxveVio_Echanges();

        public EchangesServiceTests()
        {
            // The constructor runs once per test, so each test gets its own GUID-named folder
            // under the temp path.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        public void Dispose()
        {
            string folder = Environment.CurrentDirectory;
            // The working directory is moved back first, so the folder is no longer current when
            // it is deleted recursively, along with everything ArtInt wrote.
            Environment.CurrentDirectory = previous;
            Directory.Delete(folder, true);
        }

        private static void Deploy()
        {
            // These paths are relative to the working folder; without them ArtInt cannot determine
            // its path, as the Test_ArtInt case shows.
            File.WriteAllText("C:\\Dev_Hdr\\Hdr_Sweb\\Bin\\IxveVio_WS_Echanges.dll", "");
            Directory.CreateDirectory("C:\\Dev_Hdr\\Hdr_Sweb\\Txt\\");
        }

        /// <summary>
        /// ArtInt with its required fields filled, every other one empty, then the given name/value pairs.
        /// </summary>
        private int ArtInt(out string erreurs, params string[] nameValues)
        {
            // Every parameter starts as an empty string; the required defaults and then the
            // caller's pairs are applied in order, so later pairs overwrite earlier ones and a
            // test can blank or spoil a required field.
            var method = typeof(IxveVio_Echanges.IxveVio_Echanges).GetMethod("ArtInt");
            var names = method.GetParameters().Select(p => p.Name).ToList();
            object[] args = names.Select(n => (object)"").ToArray();
            string[] values = { "CodCliEdt", "CLI01", "ArtCodInt", "A1", "ArtCondNiv", "UN", "TimeStampEdt", "20261215011754",
                "ArtLib1", "Article", "Fou1CodInt", "F1", "Fou1Lib1", "Fournisseur" };
            values = values.Concat(nameValues).ToArray();
            for (int i = 0; i < values.Length; i += 2) args[names.IndexOf(values[i])] = values[i + 1];
            int res = (int)method.Invoke(service, args);
            // The last parameter is the out erreurs, which Invoke writes back into the args array,
            // so it is read from there after the call.
            erreurs = (string)args[args.Length - 1];
            return res;
        }

        [Fact]
        public void ArtInt_writes_the_46_fields_on_one_line()
        {
            Deploy();
            Assert.Equal(0, ArtInt(out string erreurs, "ArtCondQty", "12", "EdtTxt", "texte"));
            Assert.Equal("", erreurs);
            // Single asserts that there is exactly one export file for client CLI01; the regex
            // checks that its name ends with the Txt path, the ARTINT prefix and a 14-digit stamp.
            string file = Directory.GetFiles(".").Single(f => f.Contains("CLI01_ARTINT_"));
            Assert.Matches(@"C:\\Dev_Hdr\\Hdr_Sweb\\Txt\\CLI01_ARTINT_\d{14}\.txt$", file);
            // TrimEnd removes the line ending from the last field; 46 fields means 45 separators,
            // and the last field carries EdtTxt.
            string[] fields = File.ReadAllText(file).TrimEnd().Split('|');
            Assert.Equal(46, fields.Length);
            Assert.Equal(new[] { "CLI01", "A1", "UN", "12", "texte" }, new[] { fields[0], fields[1], fields[2], fields[3], fields[45] });
        }

        [Fact]
        public void Test_ArtInt_answers_minus_four_without_a_deployed_dll()
        {
            Assert.Equal("-4" + Environment.NewLine + "Erreur interne : la détermination du chemin d'accès a échoué",
                service.Test_ArtInt("CLI01", "A1", "UN", "20261215011754", "Article", "F1", "Fournisseur"));
        }

        [Fact]
        public void ArtInt_names_each_missing_required_field()
        {
            // Blanking every required field, with a single space for CodCliEdt, checks that
            // whitespace counts as missing and that all seven names are reported together.
            Assert.Equal(-2, ArtInt(out string erreurs, "CodCliEdt", " ", "ArtCodInt", "", "ArtCondNiv", "", "TimeStampEdt", "",
                "ArtLib1", "", "Fou1CodInt", "", "Fou1Lib1", ""));
            foreach (string name in new[] { "CodCliEdt", "ArtCodInt", "ArtCondNiv", "TimeStampEdt", "ArtLib1", "Fou1CodInt", "Fou1Lib1" })
                Assert.Contains("Le paramètre " + name + " est obligatoire", erreurs);
        }

        /// <summary>
        /// Each row spoils one value: a non-integer quantity, month 13, hour 24, a slash in the
        /// client code, and a | inside a label, which would break the one-line format.
        /// </summary>
        [Theory]
        [InlineData("ArtCondQty", "12a", "ArtCondQty n'est pas un nombre entier valide")]
        [InlineData("DateDerCde1", "20261332", "DateDerCde1 n'est pas une date valide")]
        [InlineData("TimeStampEdt", "20261215246000", "TimeStampEdt n'est pas une date-heure valide")]
        [InlineData("CodCliEdt", "CLI/01", "CodCliEdt contient des caractères non autorisés")]
        [InlineData("ArtLib1", "Article|1", "contient le séparateur | ou un saut de ligne")]
        public void ArtInt_answers_minus_three_on_a_bad_value(string name, string value, string message)
        {
            Deploy();
            Assert.Equal(-3, ArtInt(out string erreurs, name, value));
            Assert.Contains(message, erreurs);
        }
    }
}
