/*
 * Exposes a single SOAP web method that splits a barcode string into its fields and returns them
 * through out parameters, with an integer status as the return value. The parsing itself is
 * delegated to ValdeDex.Parser_functions. The barcode type is derived first, then the variant from
 * the type, and every other field from the barcode together with those two. Any exception becomes
 * status -1 with its message in Erreurs; otherwise the status is 0 and Erreurs is empty.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;

namespace IxveVio_WS_Parser
{
    [WebService(Namespace = "http://www.Elvivio.example/RLIO/IxveVio",
        Description = "Elvivio IxveVio Parser - version 0.10 du 18/10/10 à 18:00")]
    public class IxveVio_WS_Parser : System.Web.Services.WebService
    {
        public IxveVio_WS_Parser()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
        }

        private void InitializeComponent()
        {
        }

        protected override void Dispose(bool disposing)
        {
            //CODEGEN: This procedure is required by the ASP.NET Web Services Designer
            //Do not modify it using the code editor.
        }

        /// <summary>
        /// The eleven values are Type through Reference; Erreurs is a twelfth out parameter that
        /// carries only the failure message.
        /// </summary>
        [WebMethod
        (
            Description = "Prend en entrée un code-barres et fournit en sortie 11 valeurs"
        )]
        public int Parse_11(
                string Code_barres,
                out string Type,
                out string Variante,
                out string Entreprise,
                out string Produit,
                out string GTIN,
                out string LIC,
                out string PCN,
                out string Lot,
                out string DateBrute,
                out string DateNormale,
                out string Reference,
                out string Erreurs
            )
        {
            int res = 0;

            // Out parameters must be assigned before the method returns. Presetting them here
            // means fields not yet reached when an exception occurs come back empty, while fields
            // already filled keep their values.
            Type = "";
            Variante = "";
            Entreprise = "";
            Produit = "";
            GTIN = "";
            LIC = "";
            PCN = "";
            Lot = "";
            DateBrute = "";
            DateNormale = "";
            Reference = "";

            Erreurs = "";

            try
            {
                ValdeDex.Parser_functions pf = new ValdeDex.Parser_functions();

                String CB = Code_barres;

                // The type must come first, because the variant and all field extractors take it;
                // the variant in turn feeds GTIN and every call after it.
                String type = pf.Type(CB);
                String variante = pf.Variante(CB, type);

                Type = type;
                Variante = variante;
                Entreprise = pf.Entreprise(CB, type);
                Produit = pf.Produit(CB, type);
                GTIN = pf.GTIN(CB, type, variante);
                LIC = pf.LIC(CB, type, variante);
                PCN = pf.PCN(CB, type, variante);
                Lot = pf.Lot(CB, type, variante);
                DateBrute = pf.DateBrute(CB, type, variante);
                DateNormale = pf.DateNormale(CB, type, variante);
                Reference = pf.Reference(CB, type, variante);
            }
            catch (Exception ex1)
            {
                res = -1;
                Erreurs = ex1.Message;
            }

            return res;
        }
    }
}
