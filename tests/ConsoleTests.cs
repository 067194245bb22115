/*
 * Checks the console program's decoder from two sides: GetFullInformationSet is asked for every
 * field of one HIBC code and one GS1-128 code, and the assembly's entry point is run with standard
 * output captured, so its printed lines can be counted and matched.
 */
using System;
using System.IO;
using ParserIO.DAO;
using Xunit;

namespace Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void GetFullInformationSet_gives_every_value()
        {
            InformationSet hibc = new ParserIO.Core.Functions().GetFullInformationSet("+M150AR1588RT2E");
            Assert.Equal(new[] { "HIBC", "Primary", "M150", "AR1588RT", "2", "" }, new[] { hibc.Type, hibc.Variante, hibc.LIC, hibc.PCN, hibc.UoM, hibc.Lot });
            InformationSet gs1 = new ParserIO.Core.Functions().GetFullInformationSet("0103400930000120171905311012");
            Assert.Equal(new[] { "GS1-128", "03400930000120", "12", "190531", "20190531" }, new[] { gs1.Type, gs1.GTIN, gs1.Lot, gs1.DateBrute, gs1.DateNormale });
        }

        [Fact]
        public void The_program_prints_the_sample_values()
        {
            // Console.Out is shared by the whole process, so the previous writer is kept and
            // restored in finally even if the entry point throws; otherwise later tests would
            // write into this StringWriter.
            TextWriter previous = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                typeof(ParserIO.Core.Functions).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(previous);
            }
            // RemoveEmptyEntries drops blank lines, so the count of 12 covers only printed text;
            // "Lot: " with its trailing space is still a non-empty line and stays.
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(12, lines.Length);
            Assert.Contains("Type: HIBC", lines);
            Assert.Contains("LIC: M150", lines);
            Assert.Contains("PCN: AR1588RT", lines);
            Assert.Contains("UoM: 2", lines);
            Assert.Contains("Lot: ", lines);
        }
    }
}
