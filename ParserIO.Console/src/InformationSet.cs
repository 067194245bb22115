namespace ParserIO.DAO
{
    /// <summary>
    /// Every value the parser gives for one code, named as the parser's methods.
    /// </summary>
    public class InformationSet
    {
        public string Type { get; set; }
        public string Variante { get; set; }
        public string Entreprise { get; set; }
        public string Produit { get; set; }
        public string GTIN { get; set; }
        public string LIC { get; set; }
        public string PCN { get; set; }
        public string UoM { get; set; }
        public string Lot { get; set; }
        public string DateBrute { get; set; }
        public string DateNormale { get; set; }
        public string Reference { get; set; }
    }
}
