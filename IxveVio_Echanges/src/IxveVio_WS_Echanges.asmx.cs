/*
 * Exposes an ASMX web service whose ArtInt operation takes an article record with up to two
 * suppliers as 46 strings, checks and trims them, and writes them as one pipe-separated line into
 * a new text file on the server. The work runs as ordered stages guarded by a shared ok flag:
 * required fields, truncation to fixed widths, number and date formats, choice of output folder,
 * file name and collision check, separator check, then the write. Once a stage fails, the later
 * stages are skipped, and the integer result plus the accumulated Erreurs text report why.
 * Test_ArtInt drives ArtInt with only the required fields filled and empty strings everywhere
 * else.
 */
using System;
using System.IO;

namespace IxveVio_Echanges
{
    using System.Web.Services;

    /// <summary>
    /// Summary description for IxveVio_Echanges
    /// </summary>
    [System.Web.Services.WebServiceAttribute(Namespace = "http://www.Elvivio.fr/RLIO/IxveVio", Description = "Elvivio IxveVio Echanges - version 1.1.9.1 du 16/04/10 à 11:52")]
    public class IxveVio_Echanges : System.Web.Services.WebService
    {
        /// <summary>
        /// Holds no state, so each call to ArtInt depends only on its parameters and the file
        /// system.
        /// </summary>
        public IxveVio_Echanges()
        {
        }

        #region INIT

        /// <summary>
        /// Only forwards to InitializeComponent, whose body is empty, so calling it has no effect.
        /// </summary>
        public void Echanges()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Empty, so nothing is prepared before ArtInt runs.
        /// </summary>
        private void InitializeComponent() 
        {
        }
		
        protected override void Dispose( bool disposing )
        {
        }
        #endregion

        #region Méthodes pour Echanges EL hors REF

        /// <summary>
        /// Returns 0 when the line was written, and Erreurs then stays empty. On failure, Erreurs
        /// collects one message per failed check, joined by the server newline. The return value is
        /// the code of the last check that failed in the stage that stopped the run. A null
        /// argument that reaches a Trim call throws, and the outer catch turns that into -1.
        /// </summary>
        [WebMethod(Description = "Crée un fichier Echanges XXX_ARTINT_AAAAMMJJHHMNSS.txt")]
        public int ArtInt(
            string CodCliEdt,			// CodCliEdt <=> PhaDuo17E.Constante("SCLIODMCODCLI1")  NE PAS UTILISER Concepteur17E.Constante("SCLIODMCODCLI1") 'saisi dans globales sur PC Concepteur
            string ArtCodInt,			// Ref Article interne de l'éditeur
            string ArtCondNiv,			// Niveau de Conditionnement
            string ArtCondQty,			// Qantité dans condt (vide par defaut si non  numerique)
            string ArtIdEdt,			// Identifiant Editeur
            string ArtIdNumEdt,			// Identifiant Numérique editeur
            string TimeStampEdt,		// Horodatage de la requête format aaaammjjhhmnss
            string ArtIdCIO,			// Identifiant IxveVio si l'article existe déjà
            string ArtIdNum,			// Identifiant numérique interne article dans IxveVio
            string TimeStampCIO,		// horodatage de la réponse
            string ArtLib1,				// Libellé article
            string ArtLib2,				// Complément de libellé article
            string Fou1CodInt,
            string Fou1Lib1,
            string Fou1Lib2,
            string Fou1Siren,
            string Fou1Ville,
            string Fou1Cpost,
            string Fou1Adresse,
            string Fou1Tel,
            string Fou1Fax,
            string Fou1Ref,
            string Fou1CB,
            string Fou1CBCalc,
            string DateDerCde1,
            string DateFinMar1,
            string Fou2CodInt,
            string Fou2Lib1,
            string Fou2Lib2,
            string Fou2Siren,
            string Fou2Ville,
            string Fou2Cpost,
            string Fou2Adresse,
            string Fou2Tel,
            string Fou2Fax,
            string Fou2Ref,
            string Fou2CB,
            string DateDerCde2,
            string DateFinMar2,
            string ArtClass1,
            string ArtClass2,
            string ArtClass3,
            string ArtCodAcl,
            string ArtCodCdm,
            string ArtCodLpp,
            string EdtTxt,				// Texte libre libre pour l'éditeur, la manière dont il est géré sera à définir 
            out string Erreurs			//erreurs rencontrées
        )		// Retourne 0 si ok, -1 si erreur inattendue, -2 si paramètre obligatoire manquant, -3 si numérique invalide, -4 si erreur interne, -5 si erreur d'enregistrement FIchier
        {
            // Stays 0 only if no check fails. Codes: -1 unexpected, -2 missing required field, -3
            // bad number, date, file name or separator, -4 path or existing file, -5 write failure.
            int retour = 0;
            // Gate shared by every stage after the required-field checks: once it is false no
            // later stage runs, so messages from different stages never mix in one reply.
            bool ok = true;

            // Used both between messages in Erreurs and as the end of the written line; on Windows
            // it is CRLF.
            string CR = Environment.NewLine;

            // Filled only after all checks pass; it holds the 46 fields joined by |.
            string sLignedetail = "";

            // Output folder, chosen by probing for a known DLL location; it stays empty if neither
            // probe matches.
            string cheminaccesTexte = "";
            string nomfichierTexte = "";
            string nomfichiercomplet = "";
            // An out parameter must be assigned on every path, so it starts empty and grows as
            // checks fail.
            Erreurs = "";

            //*********************************** VERIFICATION DES PARAMETRES D'ENTREE


            try
            {
                #region  PartieDeCodeActif   // Pour vérifier que les paramères obligatoires sont bien renseignés | Longueur respectée | Valeurs critères valides

                // All seven required-field checks run even after one fails, so a caller missing
                // several fields gets one -2 message per field in a single reply. A value made
                // only of spaces counts as missing because of Trim.
                if (CodCliEdt.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    // Adds a newline only when a message already exists, so Erreurs never starts
                    // with a blank line; every later check uses the same pattern.
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre CodCliEdt est obligatoire";
                }

                if (ArtCodInt.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre ArtCodInt est obligatoire";
                }

                if (ArtCondNiv.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre ArtCondNiv est obligatoire";
                }

                // TimeStampEdt is required here and its format is checked later, whereas
                // TimeStampCIO is only format-checked.
                if (TimeStampEdt.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre TimeStampEdt est obligatoire";
                }

                if (ArtLib1.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre ArtLib1 est obligatoire";
                }

                // Only the first supplier is required; every Fou2 field may be empty.
                if (Fou1CodInt.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre Fou1CodInt est obligatoire";
                }

                if (Fou1Lib1.Trim().Length <= 0)
                {
                    retour = -2;
                    ok = false;
                    if (Erreurs.Length > 0) Erreurs += CR;
                    Erreurs += "Le paramètre Fou1Lib1 est obligatoire";
                }

                // Tronquer les valeurs des paranètres pour qu'elles tiennent dans la table si nécessaire 
                if (ok)
                {
                    // Trims each field and cuts it to a fixed width, dropping the extra characters
                    // without reporting them; for example, a 20-character CodCliEdt keeps its
                    // first 17. ArtCondQty is not touched here, and ArtIdNumEdt and ArtIdNum are
                    // trimmed but have no length cap.
                    CodCliEdt = CodCliEdt.Trim();
                    if (CodCliEdt.Length > 17) CodCliEdt = CodCliEdt.Substring(0, 17);
                    ArtCodInt = ArtCodInt.Trim();
                    if (ArtCodInt.Length > 17) ArtCodInt = ArtCodInt.Substring(0, 17);
                    ArtCondNiv = ArtCondNiv.Trim();
                    if (ArtCondNiv.Length > 35) ArtCondNiv = ArtCondNiv.Substring(0, 35);
                    ArtIdEdt = ArtIdEdt.Trim();
                    if (ArtIdEdt.Length > 7) ArtIdEdt = ArtIdEdt.Substring(0, 7);
                    ArtIdNumEdt = ArtIdNumEdt.Trim();
                    TimeStampEdt = TimeStampEdt.Trim();
                    // Truncation happens before the format check below, so a 16-digit value is cut
                    // to its first 14 digits and then validated, and the trailing extra digits
                    // pass unnoticed.
                    if (TimeStampEdt.Length > 14) TimeStampEdt = TimeStampEdt.Substring(0, 14);
                    ArtIdCIO = ArtIdCIO.Trim();
                    if (ArtIdCIO.Length > 7) ArtIdCIO = ArtIdCIO.Substring(0, 7);
                    ArtIdNum = ArtIdNum.Trim();
                    TimeStampCIO = TimeStampCIO.Trim();
                    if (TimeStampCIO.Length > 14) TimeStampCIO = TimeStampCIO.Substring(0, 14);
                    ArtLib1 = ArtLib1.Trim();
                    if (ArtLib1.Length > 255) ArtLib1 = ArtLib1.Substring(0, 255);
                    ArtLib2 = ArtLib2.Trim();
                    if (ArtLib2.Length > 255) ArtLib2 = ArtLib2.Substring(0, 255);
                    Fou1CodInt = Fou1CodInt.Trim();
                    if (Fou1CodInt.Length > 17) Fou1CodInt = Fou1CodInt.Substring(0, 17);
                    Fou1Lib1 = Fou1Lib1.Trim();
                    if (Fou1Lib1.Length > 255) Fou1Lib1 = Fou1Lib1.Substring(0, 255);
                    Fou1Lib2 = Fou1Lib2.Trim();
                    if (Fou1Lib2.Length > 255) Fou1Lib2 = Fou1Lib2.Substring(0, 255);
                    Fou1Siren = Fou1Siren.Trim();
                    if (Fou1Siren.Length > 17) Fou1Siren = Fou1Siren.Substring(0, 17);
                    Fou1Ville = Fou1Ville.Trim();
                    if (Fou1Ville.Length > 255) Fou1Ville = Fou1Ville.Substring(0, 255);
                    Fou1Cpost = Fou1Cpost.Trim();
                    if (Fou1Cpost.Length > 17) Fou1Cpost = Fou1Cpost.Substring(0, 17);
                    Fou1Adresse = Fou1Adresse.Trim();
                    if (Fou1Adresse.Length > 255) Fou1Adresse = Fou1Adresse.Substring(0, 255);
                    Fou1Tel = Fou1Tel.Trim();
                    if (Fou1Tel.Length > 21) Fou1Tel = Fou1Tel.Substring(0, 21);
                    Fou1Fax = Fou1Fax.Trim();
                    if (Fou1Fax.Length > 21) Fou1Fax = Fou1Fax.Substring(0, 21);
                    Fou1Ref = Fou1Ref.Trim();
                    if (Fou1Ref.Length > 35) Fou1Ref = Fou1Ref.Substring(0, 35);
                    Fou1CB = Fou1CB.Trim();
                    if (Fou1CB.Length > 35) Fou1CB = Fou1CB.Substring(0, 35);
                    Fou1CBCalc = Fou1CBCalc.Trim();
                    if (Fou1CBCalc.Length > 255) Fou1CBCalc = Fou1CBCalc.Substring(0, 255);
                    DateDerCde1 = DateDerCde1.Trim();
                    // Dates keep 8 characters, so a dashed 10-character value becomes 8 characters
                    // ending in a dash and then fails the yyyyMMdd check with -3.
                    if (DateDerCde1.Length > 8) DateDerCde1 = DateDerCde1.Substring(0, 8);
                    DateFinMar1 = DateFinMar1.Trim();
                    if (DateFinMar1.Length > 8) DateFinMar1 = DateFinMar1.Substring(0, 8);
                    Fou2CodInt = Fou2CodInt.Trim();
                    if (Fou2CodInt.Length > 17) Fou2CodInt = Fou2CodInt.Substring(0, 17);
                    Fou2Lib1 = Fou2Lib1.Trim();
                    if (Fou2Lib1.Length > 255) Fou2Lib1 = Fou2Lib1.Substring(0, 255);
                    Fou2Lib2 = Fou2Lib2.Trim();
                    if (Fou2Lib2.Length > 255) Fou2Lib2 = Fou2Lib2.Substring(0, 255);
                    Fou2Siren = Fou2Siren.Trim();
                    if (Fou2Siren.Length > 17) Fou2Siren = Fou2Siren.Substring(0, 17);
                    Fou2Ville = Fou2Ville.Trim();
                    if (Fou2Ville.Length > 255) Fou2Ville = Fou2Ville.Substring(0, 255);
                    Fou2Cpost = Fou2Cpost.Trim();
                    if (Fou2Cpost.Length > 17) Fou2Cpost = Fou2Cpost.Substring(0, 17);
                    Fou2Adresse = Fou2Adresse.Trim();
                    if (Fou2Adresse.Length > 255) Fou2Adresse = Fou2Adresse.Substring(0, 255);
                    Fou2Tel = Fou2Tel.Trim();
                    if (Fou2Tel.Length > 21) Fou2Tel = Fou2Tel.Substring(0, 21);
                    Fou2Fax = Fou2Fax.Trim();
                    if (Fou2Fax.Length > 21) Fou2Fax = Fou2Fax.Substring(0, 21);
                    Fou2Ref = Fou2Ref.Trim();
                    if (Fou2Ref.Length > 35) Fou2Ref = Fou2Ref.Substring(0, 35);
                    Fou2CB = Fou2CB.Trim();
                    if (Fou2CB.Length > 35) Fou2CB = Fou2CB.Substring(0, 35);
                    DateDerCde2 = DateDerCde2.Trim();
                    if (DateDerCde2.Length > 8) DateDerCde2 = DateDerCde2.Substring(0, 8);
                    DateFinMar2 = DateFinMar2.Trim();
                    if (DateFinMar2.Length > 8) DateFinMar2 = DateFinMar2.Substring(0, 8);
                    ArtClass1 = ArtClass1.Trim();
                    if (ArtClass1.Length > 17) ArtClass1 = ArtClass1.Substring(0, 17);
                    ArtClass2 = ArtClass2.Trim();
                    if (ArtClass2.Length > 17) ArtClass2 = ArtClass2.Substring(0, 17);
                    ArtClass3 = ArtClass3.Trim();
                    if (ArtClass3.Length > 17) ArtClass3 = ArtClass3.Substring(0, 17);
                    ArtCodAcl = ArtCodAcl.Trim();
                    if (ArtCodAcl.Length > 35) ArtCodAcl = ArtCodAcl.Substring(0, 35);
                    ArtCodCdm = ArtCodCdm.Trim();
                    if (ArtCodCdm.Length > 35) ArtCodCdm = ArtCodCdm.Substring(0, 35);
                    ArtCodLpp = ArtCodLpp.Trim();
                    if (ArtCodLpp.Length > 35) ArtCodLpp = ArtCodLpp.Substring(0, 35);
                    EdtTxt = EdtTxt.Trim();
                    // The free text allows up to 999 characters, the widest field.
                    if (EdtTxt.Length > 999) EdtTxt = EdtTxt.Substring(0, 999);
                }
                #endregion
                #region  PartieDeCodePermanent   // Pour vérifier que les valeurs des paramètres de type numérique sont valides et dans les intervalles définis

                // Runs only when every required field was present, so the checks see the trimmed
                // and truncated values.
                if (ok)
                {
                    // ArtCondQty is optional, and an empty or blank value skips the check.
                    // int.Parse with default styles accepts surrounding spaces and a leading sign,
                    // so 12 or -4 pass while 1.5 or 2 000 give -3. The value written to the file
                    // is the original, untrimmed string.
                    if (ArtCondQty.Trim().Length > 0)
                    {
                        try
                        {
                            // The parsed number is discarded; the call only validates.
                            int.Parse(ArtCondQty);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre ArtCondQty n'est pas un nombre entier valide : " + e.Message;
                        }
                    }

                    // One culture object serves every date check below; the patterns are made only
                    // of digits.
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("fr-FR");

                    if (TimeStampEdt.Length > 0)
                    {
                        try
                        {
                            // ParseExact needs exactly 14 digits in year, month, day, hour,
                            // minute, second order, with real calendar values. A month of 13 or a
                            // 13-digit value throws, which gives -3 with the exception text
                            // appended.
                            DateTime.ParseExact(TimeStampEdt, "yyyyMMddHHmmss", culture);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre TimeStampEdt n'est pas une date-heure valide : " + e.Message;
                        }
                    }
                    // TimeStampCIO is optional, so an empty value skips validation.
                    if (TimeStampCIO.Length > 0)
                    {
                        try
                        {
                            DateTime.ParseExact(TimeStampCIO, "yyyyMMddHHmmss", culture);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre TimeStampCIO n'est pas une date-heure valide : " + e.Message;
                        }
                    }
                    // The four supplier dates are optional and checked independently, so each bad
                    // one adds its own message.
                    if (DateDerCde1.Length > 0)
                    {
                        try
                        {
                            DateTime.ParseExact(DateDerCde1, "yyyyMMdd", culture);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre DateDerCde1 n'est pas une date valide : " + e.Message;
                        }
                    }
                    if (DateFinMar1.Length > 0)
                    {
                        try
                        {
                            DateTime.ParseExact(DateFinMar1, "yyyyMMdd", culture);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre DateFinMar1 n'est pas une date valide : " + e.Message;
                        }
                    }
                    if (DateDerCde2.Length > 0)
                    {
                        try
                        {
                            DateTime.ParseExact(DateDerCde2, "yyyyMMdd", culture);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre DateDerCde2 n'est pas une date valide : " + e.Message;
                        }
                    }
                    if (DateFinMar2.Length > 0)
                    {
                        try
                        {
                            DateTime.ParseExact(DateFinMar2, "yyyyMMdd", culture);
                        }
                        catch (Exception e)
                        {
                            retour = -3;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Le paramètre DateFinMar2 n'est pas une date valide : " + e.Message;
                        }
                    }
                }
                #endregion

                #region Enregistrement du fichier texte
                if (ok)
                {
                    // The folder is chosen by probing two fixed locations for the service DLL. The
                    // second probe runs after the first, so if both exist the second folder wins.
                    if (File.Exists("C:\\Dev_Hdr\\Hdr_Sweb\\Bin\\IxveVio_WS_Echanges.dll"))
                        cheminaccesTexte = "C:\\Dev_Hdr\\Hdr_Sweb\\Txt\\";

                    if (File.Exists("W:\\elvivio.fr\\extension.elvivio.fr\\WebServices\\IxveVio\\Bin\\IxveVio_WS_Echanges.dll"))
                        cheminaccesTexte = "W:\\elvivio.fr\\extension.elvivio.fr\\WebServices\\IxveVio\\Txt\\";

                    // No match gives -4, and a match whose Txt folder is absent also gives -4.
                    if (cheminaccesTexte.Length > 0)
                    {
                        if (!Directory.Exists(cheminaccesTexte))
                        {
                            retour = -4;
                            ok = false;
                            if (Erreurs.Length > 0) Erreurs += CR;
                            Erreurs += "Erreur interne : le chemin d'accès n'existe pas";
                        }
                    }
                    else
                    {
                        retour = -4;
                        ok = false;
                        if (Erreurs.Length > 0) Erreurs += CR;
                        Erreurs += "Erreur interne : la détermination du chemin d'accès a échoué";
                    }
                }

                // The name is built from the trimmed and truncated CodCliEdt, so at most 17 of its
                // characters come from the caller.
                if (ok)
                {
                    // Uses local server time to the second: a CodCliEdt of ABC gives ABC_ARTINT_
                    // followed by 14 digits and .txt.
                    DateTime myDateTime = DateTime.Now;
                    string horodatage = myDateTime.ToString("yyyyMMddHHmmss");
                    nomfichierTexte = CodCliEdt.Trim() + "_ARTINT_" + horodatage + ".txt";
                    nomfichiercomplet = cheminaccesTexte + nomfichierTexte;
                    // CodCliEdt is the only caller value in the name, so a value holding / or : is
                    // refused here as -3 before any path is used.
                    if (nomfichierTexte.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        retour = -3;
                        ok = false;
                        if (Erreurs.Length > 0) Erreurs += CR;
                        Erreurs += "Le paramètre CodCliEdt contient des caractères non autorisés dans un nom de fichier";
                    }
                    else if (File.Exists(nomfichiercomplet))
                    {
                        // Two calls with the same CodCliEdt in the same second map to the same
                        // name, and the later one is refused here with -4.
                        retour = -4;
                        ok = false;
                        if (Erreurs.Length > 0) Erreurs += CR;
                        Erreurs += "Erreur interne : le fichier existe déjà";
                    }
                }

                if (ok)
                {
                    // Fields follow the parameter order, with ArtCondQty as received and the rest
                    // trimmed. Empty optional values leave adjacent separators such as ||.
                    sLignedetail = CodCliEdt
                    + "|" + ArtCodInt
                    + "|" + ArtCondNiv
                    + "|" + ArtCondQty
                    + "|" + ArtIdEdt
                    + "|" + ArtIdNumEdt
                    + "|" + TimeStampEdt
                    + "|" + ArtIdCIO
                    + "|" + ArtIdNum
                    + "|" + TimeStampCIO
                    + "|" + ArtLib1
                    + "|" + ArtLib2
                    + "|" + Fou1CodInt
                    + "|" + Fou1Lib1
                    + "|" + Fou1Lib2
                    + "|" + Fou1Siren
                    + "|" + Fou1Ville
                    + "|" + Fou1Cpost
                    + "|" + Fou1Adresse
                    + "|" + Fou1Tel
                    + "|" + Fou1Fax
                    + "|" + Fou1Ref
                    + "|" + Fou1CB
                    + "|" + Fou1CBCalc
                    + "|" + DateDerCde1
                    + "|" + DateFinMar1
                    + "|" + Fou2CodInt
                    + "|" + Fou2Lib1
                    + "|" + Fou2Lib2
                    + "|" + Fou2Siren
                    + "|" + Fou2Ville
                    + "|" + Fou2Cpost
                    + "|" + Fou2Adresse
                    + "|" + Fou2Tel
                    + "|" + Fou2Fax
                    + "|" + Fou2Ref
                    + "|" + Fou2CB
                    + "|" + DateDerCde2
                    + "|" + DateFinMar2
                    + "|" + ArtClass1
                    + "|" + ArtClass2
                    + "|" + ArtClass3
                    + "|" + ArtCodAcl
                    + "|" + ArtCodCdm
                    + "|" + ArtCodLpp
                    + "|" + EdtTxt
                    ;

                    // A value holding the separator or a line break would shift the columns or
                    // start another line, so the call is refused as bad input (-3).
                    if (sLignedetail.Split('|').Length != 46 || sLignedetail.IndexOfAny(new char[] { '\r', '\n' }) >= 0)
                    {
                        // For instance, an ArtLib1 of A|B splits into 47 pieces instead of 46 and
                        // lands here.
                        retour = -3;
                        ok = false;
                        if (Erreurs.Length > 0) Erreurs += CR;
                        Erreurs += "Un paramètre contient le séparateur | ou un saut de ligne";
                    }
                }

                if (ok)
                {
                    try
                    {
                        // CreateNew creates the file and fails if a call within the same second
                        // has just made it. The line ends with the server newline, so each file
                        // holds one line. Any I/O failure is returned as -5 with the exception
                        // message.
                        using (StreamWriter sw = new StreamWriter(new FileStream(nomfichiercomplet, FileMode.CreateNew)))
                            sw.Write(sLignedetail + CR);
                    }
                    catch (Exception e)
                    {
                        // The -5 message puts the exception text on its own line after the fixed
                        // message.
                        retour = -5;
                        ok = false;
                        if (Erreurs.Length > 0) Erreurs += CR;
                        Erreurs += "Erreur interne : l'enregistrement du fichier a échoué" + CR
                            + e.Message;
                    }
                }
                #endregion FIN Enregistrement du fichier texte
            }

            catch (Exception e)
            {
                // Reached only by exceptions not caught inside, such as a null argument at a Trim
                // call. The full exception text, including its stack trace, is appended, and -1
                // replaces any earlier code.
                retour = -1;
                if (Erreurs.Length > 0) Erreurs += CR;
                Erreurs += "Erreur inattendue : " + e.ToString();
            }

            // Single exit point; retour holds the last code that was set.
            return retour;
        }
        #endregion

        #region Méthodes de test



        /// <summary>
        /// Carries no WebMethod attribute, so ASMX does not publish it as an operation. It fills
        /// the seven required fields from its arguments and passes empty strings for the other 39.
        /// It returns the code, a newline and Erreurs in one string, so success reads 0 followed by
        /// an empty line.
        /// </summary>
        public string Test_ArtInt(
            string CodCliEdt,
            string ArtCodInt,
            string ArtCondNiv,
            string TimeStampEdt,
            string ArtLib1,
            string Fou1CodInt,
            string Fou1Lib1
        ) { string Erreurs; return ArtInt(CodCliEdt, ArtCodInt, ArtCondNiv, "", "", "", TimeStampEdt, "", "", "", ArtLib1, "", Fou1CodInt, Fou1Lib1, "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", out Erreurs).ToString() + Environment.NewLine + Erreurs; }

        #endregion

    }
}
