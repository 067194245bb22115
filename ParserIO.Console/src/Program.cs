/*
 * Runs GetFullInformationSet on one hard-coded code string and prints each public property of the
 * returned InformationSet.
 */
using ParserIO.Core;
using ParserIO.DAO;
using System;

namespace ParserIO.Console
{
    class Program
    {
        static void Main(string[] args)
        {
            string code = "+M150AR1588RT2E";

            Core.Functions fnc = new Core.Functions();
            // The result is printed one value a line.
            InformationSet information = fnc.GetFullInformationSet(code);
            // Reflection finds the properties, so any added to InformationSet print without
            // changes here, and a null value prints as nothing after the colon.
            foreach (var p in typeof(InformationSet).GetProperties())
                System.Console.WriteLine(p.Name + ": " + p.GetValue(information));
        }
    }
}
