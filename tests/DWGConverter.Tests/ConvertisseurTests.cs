/*
 * xUnit tests that call Convertisseur.ConversionPDF on temporary files and check the returned
 * report code, success flag, PDF path and exact French message. The inputs are an absent path, a
 * file with a DWG header, a plain text file, an executable that cannot start and a path whose
 * opening never completes. The last two change the environment (the executable beside the tests,
 * dialog boxes) and undo or answer those changes themselves.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DWGConverter.Tests
{
    //Tous les appels partagent LogConvertisseur.txt : ils restent dans cette seule classe
    public class ConvertisseurTests
    {
        [Fact]
        public void DessinAbsentDonneLeCode4()
        {
            // No file is created at this path, so the call must report code 4 and leave
            // StrCheminPDF null.
            ReponseConversion reponse = Convertisseur.ConversionPDF(Path.Combine(Path.GetTempPath(), "absent.dwg"));

            Assert.Equal(4, reponse.IntRapport);
            Assert.False(reponse.SuccesConversion);
            Assert.Null(reponse.StrCheminPDF);
            Assert.Equal("Le fichier est invalide (Code rapport 4)", reponse.MessageRetour);
        }

        [Fact]
        public void DessinDWGConvertiEnPDF()
        {
            string dessin = Path.GetTempFileName();
            // Only the text AC1032 is written; its first four bytes, AC10, are the header the
            // converter reads to accept a drawing.
            File.WriteAllText(dessin, "AC1032");

            ReponseConversion reponse = Convertisseur.ConversionPDF(dessin);

            Assert.True(reponse.SuccesConversion);
            Assert.Equal(0, reponse.IntRapport);
            Assert.StartsWith("%PDF", File.ReadAllText(reponse.StrCheminPDF));
            Assert.Equal("L'opération est un succès et le fichier PDF se trouve en " + reponse.StrCheminPDF + " (Code rapport 0)", reponse.MessageRetour);
        }

        [Fact]
        public void FichierNonDessinDonneLeCode3()
        {
            string texte = Path.GetTempFileName();
            // Text without the AC10 header is rejected with code 3, the same code used when the
            // file cannot be read.
            File.WriteAllText(texte, "pas un dessin");

            ReponseConversion reponse = Convertisseur.ConversionPDF(texte);

            Assert.Equal(3, reponse.IntRapport);
            Assert.False(reponse.SuccesConversion);
            Assert.Equal("L'ouverture du fichier a échouée (Code rapport 3)", reponse.MessageRetour);
        }

        [Fact]
        public void ConvertisseurQuiNePeutTournerDonneLeMessageIntrouvable()
        {
            string dessin = Path.GetTempFileName();
            File.WriteAllText(dessin, "AC1032");
            string convertisseur = Path.Combine(Application.StartupPath, "AcmeCadConverter.exe");
            // The executable is looked up beside the running test binaries; moving it keeps the
            // real file so the finally block can restore it for the other tests.
            File.Move(convertisseur, convertisseur + ".bak");
            try
            {
                File.WriteAllText(convertisseur, "pas un programme");

                ReponseConversion reponse = Convertisseur.ConversionPDF(dessin);

                Assert.False(reponse.SuccesConversion);
                Assert.StartsWith("AcmeCADConverter est introuvable . ", reponse.MessageRetour);
            }
            finally
            {
                File.Delete(convertisseur);
                File.Move(convertisseur + ".bak", convertisseur);
            }
        }

        //Le convertisseur reste bloqué à l'ouverture d'un tube nommé sans écrivain :
        //Réessayer attend encore 45 s, puis le bouton par défaut (Annuler) l'arrête ;
        //le rapport d'une conversion réussie juste avant n'est pas repris
        [Fact]
        public void ConvertisseurQuiNeRepondPlusEstArreteApresAnnuler()
        {
            string dessin = Path.GetTempFileName();
            File.WriteAllText(dessin, "AC1032");
            // Runs before the blocked call so that a code 0 report already exists, letting the
            // final SuccesConversion check tell a stale report from a fresh one.
            Assert.True(Convertisseur.ConversionPDF(dessin).SuccesConversion);
            string tube = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg");
            // Waits for mkfifo so the pipe exists before any conversion opens it; the quotes keep
            // a temp path containing spaces as one argument.
            Process.Start("mkfifo", "\"" + tube + "\"").WaitForExit();
            int boites = 0;
            string titre = null;
            // Polls every 500 ms for the first open form and counts each new form instance only
            // once, so a box seen twice is not counted twice; stops after the second box.
            var reponses = new Thread(() =>
            {
                Form derniere = null;
                while (boites < 2)
                {
                    Thread.Sleep(500);
                    Form boite = Application.OpenForms.Cast<Form>().FirstOrDefault();
                    if (boite == null || boite == derniere)
                        continue;
                    derniere = boite;
                    boites++;
                    titre = boite.Text;
                    //Réessayer la première fois, puis le bouton par défaut
                    boite.Invoke(new Action(() => (boites == 1 ? boite.Controls.OfType<Button>().First(b => b.Text == "Retry") : (Button)boite.ActiveControl).PerformClick()));
                }
            });
            reponses.IsBackground = true;
            try
            {
                reponses.Start();
                ReponseConversion reponse = null;
                // Runs on its own thread because the call does not return until the boxes are
                // answered.
                var conversion = new Thread(() => reponse = Convertisseur.ConversionPDF(tube));
                conversion.IsBackground = true;
                conversion.Start();

                // Waits at most 150 000 ms; false means the conversion was still blocked, and
                // titre holds the text of the last box clicked.
                Assert.True(conversion.Join(150000));
                Assert.Equal(2, boites);
                Assert.Equal("Pas de réponse", titre);
                Assert.False(reponse.SuccesConversion);
            }
            finally
            {
                File.Delete(tube);
            }
        }
    }
}
