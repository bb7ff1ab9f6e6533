// Stand-in (remplaçant) du convertisseur extérieur AcmeCadConverter.exe, qui n'est pas servi ici.
// Il ne fait pas de rendu : il lit seulement ce que Convertisseur lui passe (/l rapport, /d PDF,
// le chemin du dessin en dernier), vérifie l'en-tête DWG et écrit un PDF d'une page portant le
// nom du dessin, puis le code de retour seul dans le rapport. Les autres options sont ignorées.
using System;
using System.IO;
using System.Text;

namespace AcmeCadConverter
{
    class Program
    {
        static void Main(string[] args)
        {
            string CheminRapport = null;
            string CheminPDF = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "/l") CheminRapport = args[i + 1];
                if (args[i] == "/d") CheminPDF = args[i + 1];
            }
            string CheminDessin = args[args.Length - 1];

            //0 : succès ; 3 : échec d'ouverture de fichier (illisible ou sans en-tête DWG "AC10")
            bool EstDessin = false;
            byte[] Entete = new byte[4];
            try
            {
                using (var Dessin = File.OpenRead(CheminDessin))
                {
                    EstDessin = Dessin.Read(Entete, 0, 4) == 4 && Encoding.ASCII.GetString(Entete) == "AC10";
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }

            if (EstDessin)
            {
                EcrirePDF(CheminPDF, Path.GetFileName(CheminDessin));
            }
            File.WriteAllText(CheminRapport, EstDessin ? "0" : "3");
        }

        //PDF minimal d'une page, le nom du dessin en Helvetica
        static void EcrirePDF(string _CheminPDF, string _Texte)
        {
            string Texte = _Texte.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            string Contenu = "BT /F1 24 Tf 72 760 Td (" + Texte + ") Tj ET";
            string[] Objets =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Contenu.Length + " >>\nstream\n" + Contenu + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };

            //Latin-1 : un caractère par octet, les positions de la table xref restent justes
            var PDF = new StringBuilder("%PDF-1.4\n");
            var Xref = new StringBuilder("xref\n0 " + (Objets.Length + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < Objets.Length; i++)
            {
                Xref.Append(PDF.Length.ToString("D10") + " 00000 n \n");
                PDF.Append((i + 1) + " 0 obj\n" + Objets[i] + "\nendobj\n");
            }
            int DebutXref = PDF.Length;
            PDF.Append(Xref);
            PDF.Append("trailer\n<< /Size " + (Objets.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + DebutXref + "\n%%EOF\n");
            File.WriteAllText(_CheminPDF, PDF.ToString(), Encoding.GetEncoding(28591));
        }
    }
}
