/*
 * Runs Convertisseur.ConversionPDF once per command-line path, in argument order, and prints the
 * path followed by the four fields of the returned ReponseConversion, each indented by two spaces.
 */
using System;
using DWGConverter;

namespace Exemple
{
    class Program
    {
        //Convertit chaque dessin passé en argument et affiche la réponse
        static void Main(string[] args)
        {
            // With no arguments the loop body never runs and nothing is printed.
            foreach (string Chemin in args)
            {
                ReponseConversion reponseConversion = Convertisseur.ConversionPDF(Chemin);
                Console.WriteLine(Chemin);
                Console.WriteLine("  IntRapport : " + reponseConversion.IntRapport);
                Console.WriteLine("  SuccesConversion : " + reponseConversion.SuccesConversion);
                Console.WriteLine("  MessageRetour : " + reponseConversion.MessageRetour);
                Console.WriteLine("  StrCheminPDF : " + reponseConversion.StrCheminPDF);
            }
        }
    }
}
