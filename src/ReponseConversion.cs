namespace DWGConverter
{
    /// <summary>
    /// Holds the outcome of one conversion; each property is only set along the code paths that use
    /// it.
    /// </summary>
    public class ReponseConversion
    {
        public string StrCheminPDF { get; set; }//Chemin du fichier sortie PDF
        /// <summary>
        /// The values 0 to 3 come from the converter's report file.
        /// </summary>
        public int IntRapport { get; set; }//lié au fichier de rapport de conversion (4 = fichier invalide)
        public bool SuccesConversion { get; set; }//succes (true)/echec (false) de la conversion
        public string MessageRetour { get; set; }//message générique en fonction du erreur

    }
}
