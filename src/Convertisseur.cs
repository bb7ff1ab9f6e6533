using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;

namespace DWGConverter
{
    /// <summary>
    /// Wraps one run of the external converter per call and turns its report file into a
    /// ReponseConversion.
    /// </summary>
    public class Convertisseur
    {
        #region Propriétés

        public ReponseConversion reponseConversion { get; set; }

        #endregion Propriétés

        public Convertisseur()
        {
            reponseConversion = new ReponseConversion();
        }

        /// <summary>
        /// Returns a result for every input instead of throwing, since any exception is caught
        /// below and becomes a failed response with IntRapport at -1.
        /// </summary>
        public static ReponseConversion ConversionPDF(string _Chemin)
        {
            try
            {
                //AcmeCADConverter devient le convertisseur
                string FilePath = Path.Combine(Application.StartupPath, "AcmeCadConverter.exe");
                ReponseConversion reponseConversion = new ReponseConversion();

                //Si le fichier n'existe pas
                if (!File.Exists(_Chemin) || !File.Exists(FilePath))
                {
                    // Code 4 covers both a missing drawing and a missing converter executable, so
                    // the caller cannot tell them apart.
                    reponseConversion.IntRapport = 4;
                    reponseConversion.StrCheminPDF = null;
                    reponseConversion.MessageRetour = "Le fichier est invalide (Code rapport 4)";
                    return reponseConversion;
                }

                //Execution du convertisseur
                using (var Conversion = new Process())
                {
                    Conversion.StartInfo.RedirectStandardOutput = true;
                    Conversion.StartInfo.UseShellExecute = false;
                    Conversion.StartInfo.CreateNoWindow = true;

                    //on indique le chemin de l'executable
                    Conversion.StartInfo.FileName = FilePath;//On affecte le fichier de la conversion

                    //on rajoute les arguments             
                    //à la fin du rapport de conversion une ligne indique le resultat de la conversion
                    string CheminPdfTemporaire = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    // GetRandomFileName creates no file, and only the path is renamed here, so
                    // the converter writes to a .pdf path that does not exist yet.
                    CheminPdfTemporaire = Path.ChangeExtension(CheminPdfTemporaire, ".pdf");
                    Conversion.StartInfo.Arguments = ($"/r" +
                            $" /l \"{Path.Combine(Application.StartupPath, "LogConvertisseur.txt")}\" " +//On précise le fichier rapport de conversion
                            $"/e " +//on précise d'écrire le résultat de la conversion dans le rapport de conversion
                            $"/ls " +//indique le chemin de PDF généré (nécessaire pour lancer le fichier PDF avec StartFile)
                            $"/res 4000 " +
                            $"/a -2 " +
                            $"/f 105 " +
                            $"/key YOUR-LICENSE-KEY" +
                            $" /d \"{CheminPdfTemporaire}\" " +
                            $"\"{_Chemin}\"");

                    //Un convertisseur arrêté sans écrire de rapport ne doit pas laisser relire celui de la conversion précédente
                    File.Delete(Path.Combine(Application.StartupPath, "LogConvertisseur.txt"));
                    Conversion.Start();

                    try
                    {
                        // Throws InvalidOperationException when the process has no graphical
                        // interface; every catch rethrows, so that case ends in the outer catch.
                        Conversion.WaitForInputIdle();
                    }
                    catch (InvalidOperationException ex)
                    {
                        Console.WriteLine(ex.Message);
                        throw ex;
                    }
                    catch (Win32Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        throw ex;
                    }

                    // The loop only ends once the process has exited, so after a close or kill it
                    // goes around again and waits up to another 45 seconds before asking again.
                    while (!Conversion.HasExited)
                    {
                        // The user is asked only after 45000 ms with no exit; Retry keeps waiting,
                        // and Cancel is the default button.
                        if (!Conversion.WaitForExit(45000) && MessageBox.Show("Le convertisseur de fichier vectoriel semble de plus répondre.", "Pas de réponse", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Retry)
                        {
                            //Permet de rentrer dans le HasExited et de passer à la prochaine conversion
                            if (Conversion.Responding) //Convertisseur qui a un UI il faut le close (extraDWF)
                            {
                                // CloseMainWindow only asks the process to close, so if it ignores
                                // the request the loop keeps running.
                                Conversion.CloseMainWindow();
                            }
                            else //Convertisseur sans UI il faut le Kill
                            {
                                Conversion.Kill();
                            }
                        }
                    }

                    /*  Le logCodeRetour contient : 

                        0. l'opération est un succès.
                        1. l'opération a échouée à cause d'une mémoire insuffisante.
                        2. le dessin a échoué.
                        3. échec d'ouverture de fichier.
                    */

                    int _logCodeRetour = int.Parse(File.ReadAllText(Path.Combine(Application.StartupPath, "LogConvertisseur.txt")));

                    // Any code other than 0 to 3 leaves MessageRetour null and SuccesConversion
                    // false.
                    switch (_logCodeRetour)
                    {
                        case 0:
                            {
                                reponseConversion.MessageRetour = "L'opération est un succès et le fichier PDF se trouve en " + CheminPdfTemporaire + " (Code rapport 0)";
                                reponseConversion.SuccesConversion = true;
                                break;
                            }
                        case 1:
                            {
                                reponseConversion.MessageRetour = "L'opération a échouée à cause d'une mémoire insuffisante (Code rapport 1)";
                                break;
                            }
                        case 2:
                            {
                                reponseConversion.MessageRetour = "Le dessin a échoué (Code rapport 2)";
                                break;
                            }
                        case 3:
                            {
                                reponseConversion.MessageRetour = "L'ouverture du fichier a échouée (Code rapport 3)";
                                break;
                            }
                    }
                    // The path is set even when conversion fails, so callers should check
                    // SuccesConversion before opening it.
                    reponseConversion.IntRapport = _logCodeRetour;
                    reponseConversion.StrCheminPDF = CheminPdfTemporaire;

                    return reponseConversion;
                }
            }
            catch (Exception ex)//AcmeCADConverter est introuvable
            {
                Console.WriteLine("AcmeCADConverter est introuvable . " + ex.Message);
                // This also catches a report file that cannot be read or parsed, not only a
                // missing converter, so the message can be misleading.
                return new ReponseConversion()
                {
                    SuccesConversion = false,
                    IntRapport = -1,
                    MessageRetour = "AcmeCADConverter est introuvable . " + ex.Message
                };
            }
        }
    }
}
