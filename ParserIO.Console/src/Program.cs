using ParserIO.Core;
using ParserIO.DAO;
using System;

namespace ParserIO.Console
{
    class Program
    {
        static void Main(string[] args)
        {
            // Fixed sample input, parsed once per run.
            string code = "+M150AR1588RT2E";

            Core.Functions fnc = new Core.Functions();
            InformationSet information = new InformationSet();
            // The InformationSet created above is replaced here by the result, printed one value a line.
            information = fnc.GetFullInformationSet(code);
            foreach (var p in typeof(InformationSet).GetProperties())
                System.Console.WriteLine(p.Name + ": " + p.GetValue(information));
        }
    }
}
