using ParserIO.DAO;

namespace ParserIO.Core
{
    /// <summary>
    /// The project's parser under the name the console uses.
    /// </summary>
    public class Functions : ValdeDex.Parser_functions
    {
        /// <summary>
        /// The type is worked out first, then the variant from it, and every other value with both,
        /// in the order Parse_11 uses.
        /// </summary>
        public InformationSet GetFullInformationSet(string code)
        {
            InformationSet rtn = new InformationSet();
            rtn.Type = Type(code);
            rtn.Variante = Variante(code, rtn.Type);
            rtn.Entreprise = Entreprise(code, rtn.Type);
            rtn.Produit = Produit(code, rtn.Type);
            rtn.GTIN = GTIN(code, rtn.Type, rtn.Variante);
            rtn.LIC = LIC(code, rtn.Type, rtn.Variante);
            rtn.PCN = PCN(code, rtn.Type, rtn.Variante);
            rtn.UoM = UoM(code, rtn.Type, rtn.Variante);
            rtn.Lot = Lot(code, rtn.Type, rtn.Variante);
            rtn.DateBrute = DateBrute(code, rtn.Type, rtn.Variante);
            rtn.DateNormale = DateNormale(code, rtn.Type, rtn.Variante);
            rtn.Reference = Reference(code, rtn.Type, rtn.Variante);

            return rtn;
        }
    }
}
