/*
 * Splits an RSF text file into one work file per record type, chosen by each line's first
 * character. Only the Z records are validated against the format descriptions. The per-type error
 * work files are then merged, sorted through CTrier, and written out as the result file without
 * their line-number prefixes. The caller sets the six path properties and calls VerifierRSF, which
 * runs the private steps in a fixed order because each step reads files the previous one wrote in
 * TemporyDir. A failure in any step is rethrown as ControlRSFException, with a prefix naming that
 * step.
 */
using System;
using System.IO;
using System.Text;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
    /// <summary>
    /// Classe de contrôle de fichier RSF
    /// </summary>
    public class ControlRSF
    {
        #region Contructeur

        /// <summary>
        /// Every path starts empty, so the caller must set all six properties before calling
        /// VerifierRSF. With FileToControl left empty, File.Exists returns false and SeparerRSF
        /// throws FileNotFoundException before touching any directory.
        /// </summary>
        public ControlRSF()
        {
            FicRSF = string.Empty;
            RepTav = string.Empty;
            OutDir = string.Empty;
            OutFile = string.Empty;
            RefDir = string.Empty;
            FmtDir = string.Empty;
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Sépare le fichier RSF par type RSF
        /// </summary>
        private void SeparerRSF()
        {

            // Contrôles des paramètres d'entrée et sortie
            if (!System.IO.File.Exists(FileToControl))
                throw new System.IO.FileNotFoundException("Le fichier RSF source est introuvable", FileToControl);

            // All three inputs are checked before either folder is emptied, so a bad path deletes
            // nothing.
            if (!System.IO.Directory.Exists(TemporyDir))
                throw new System.IO.DirectoryNotFoundException();

            if (!System.IO.Directory.Exists(OutputDir))
                throw new System.IO.DirectoryNotFoundException();



            // Nettoyer le dossier temporay
            NettoyerDossier(TemporyDir);
            // Every file directly inside OutputDir is deleted here, not only the ones this class
            // writes.
            NettoyerDossier(OutputDir);


            // Reader and writers share Encoding.Default, so bytes pass through the split unchanged
            // in meaning and later steps read them back the same way.
            System.IO.StreamReader sr = new System.IO.StreamReader(FileToControl, Encoding.Default);

            // Création des fichiers intermédiaires
            System.IO.StreamWriter srA = new System.IO.StreamWriter(TemporyDir + "/rsfa.tav", false, Encoding.Default);
            System.IO.StreamWriter srB = new System.IO.StreamWriter(TemporyDir + "/rsfb.tav", false, Encoding.Default);
            System.IO.StreamWriter srD = new System.IO.StreamWriter(TemporyDir + "/rsfd.tav", false, Encoding.Default);
            System.IO.StreamWriter srE = new System.IO.StreamWriter(TemporyDir + "/rsfe.tav", false, Encoding.Default);
            System.IO.StreamWriter srH = new System.IO.StreamWriter(TemporyDir + "/rsfh.tav", false, Encoding.Default);
            System.IO.StreamWriter srM = new System.IO.StreamWriter(TemporyDir + "/rsfm.tav", false, Encoding.Default);
            System.IO.StreamWriter srP = new System.IO.StreamWriter(TemporyDir + "/rsfp.tav", false, Encoding.Default);
            System.IO.StreamWriter srT = new System.IO.StreamWriter(TemporyDir + "/rsft.tav", false, Encoding.Default);
            System.IO.StreamWriter srZ = new System.IO.StreamWriter(TemporyDir + "/rsfz.tav", false, Encoding.Default);

            // Lines whose type matches none of the known letters are kept in the output folder
            // rather than the temporary one, so they survive the final cleanup of TemporyDir.
            System.IO.StreamWriter srErr = new System.IO.StreamWriter(OutputDir + "/err_generic.txt", false, Encoding.Default);

            try
            {
                string sLigne = string.Empty;
                // Counts lines from 1, matching the numbering written into every work file.
                int nLigne = 0;

                while ((sLigne = sr.ReadLine()) != null)
                {
                    nLigne = nLigne + 1;

                    // Only the very first line can be an A record, and only when it is exactly 59
                    // characters long. A first line of any other length falls through to the
                    // switch and is routed by its first letter like any other line.
                    if (nLigne == 1 & sLigne.Length == 59)
                    {
                        srA.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                    }
                    else
                    {
                        // An empty line has no type and goes to err_generic.txt like an unknown
                        // type.
                        switch (sLigne.Length > 0 ? sLigne.Substring(0, 1) : string.Empty)
                        {
                            case "B":
                                srB.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "D":
                                srD.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "E":
                                srE.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "H":
                                srH.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "M":
                                srM.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "P":
                                srP.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "T":
                                srT.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            case "Z":
                                srZ.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                            default:
                                srErr.WriteLine("{0} {1}", Convert.ToString(nLigne).PadLeft(10, '0'), sLigne);
                                break;
                        }
                    }
                }
            }
            catch (Exception uneErreur)
            {
                // The new exception carries the caught exception's InnerException as its inner,
                // not the caught exception itself.
                throw new ControlRSFException("Séparation du fichier RSF - " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                // Ferme les fichiers
                srErr.Close();
                // Close flushes each writer's buffer, so the work files are complete only after
                // this block runs, including when the loop throws.
                srZ.Close();
                srT.Close();
                srP.Close();
                srM.Close();
                srH.Close();
                srE.Close();
                srD.Close();
                srB.Close();
                srA.Close();
                sr.Close();
            }
        }

        /// <summary>
        /// Contrôle le fichier RSF
        /// </summary>
        private void ControlerRSF()
        {

            // File.Delete does not throw when the log is absent, so a first run needs no existing
            // log.
            System.IO.File.Delete(OutputDir + "-log.txt");

            // Fichiers journaux
            System.IO.StreamWriter swLog =
                new System.IO.StreamWriter(OutputDir + @"-log.txt", false, Encoding.Default);

            try
            {
                // Vérification des répertoires de description du format
                if (!System.IO.Directory.Exists(ReferenceDir))
                    throw new System.IO.DirectoryNotFoundException("Répertoire des tables déclaratives introuvable");

                // Both description directories must exist before any type is processed, because
                // ControlerRSF_X hands them to CCtrlFmtFicSep.
                if (!System.IO.Directory.Exists(FormatDescDir))
                    throw new System.IO.DirectoryNotFoundException("Répertoire des formats de fichiers introuvable");


                swLog.WriteLine("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
                swLog.WriteLine("Année R.S.F. : 2012");
                swLog.WriteLine("Chargement du fichier en mémoire le : {0}", DateTime.Now);
                swLog.WriteLine("Fichier RSF              : {0}", FileToControl);
                swLog.WriteLine("++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");

                // Types A to T are not validated. Each gets an empty report, and its whole work
                // file is copied as its error file, so all its lines reach the merge in
                // ReconstituerRSF unchanged.
                PasDeControle_X("A");
                PasDeControle_X("B");
                PasDeControle_X("D");
                PasDeControle_X("E");
                PasDeControle_X("H");
                PasDeControle_X("M");
                PasDeControle_X("P");
                PasDeControle_X("T");

                // Z is the only type sent through CCtrlFmtFicSep, and the only one that adds
                // statistics to the log.
                ControlerRSF_X("Z", swLog);

            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Contrôle du fichier RSF : " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                swLog.Close();
            }
        }

        private void PasDeControle_X(string TypeRSF)
        {
            try
            {
                string sFic = "rsf" + TypeRSF.ToLower();

                // File.Create truncates any existing report. Closing the stream at once leaves an
                // empty file whose presence signals that the type was processed.
                FileStream f = System.IO.File.Create(OutputDir + "/err_" + sFic + ".txt");
                f.Close();

                // Overwrite is enabled, so an error file left from an earlier step is replaced
                // rather than causing an IOException.
                System.IO.File.Copy(TemporyDir + "/" + sFic + ".tav",
                                    TemporyDir + "/err_" + sFic + ".tav", true);
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Recuperer le fichier RSF : " + uneErreur.Message, uneErreur.InnerException);
            }
        }

        private void ControlerRSF_X(string TypeRSF, StreamWriter swLog)
        {
            string sFic = "rsf" + TypeRSF.ToLower();

            // Earlier outputs for this type are removed before ValidFic is given the same paths to
            // write.
            System.IO.File.Delete(OutputDir + "/err_" + sFic + ".txt");
            System.IO.File.Delete(TemporyDir + "/err_" + sFic + ".tav");

            CCtrlFmtFicSep unControlRSF = new CCtrlFmtFicSep(ReferenceDir, FormatDescDir);

            int NbrLigneLue = 0, NbrLigneAcceptee = 0, NbrErr = 0, NbrAvert = 0;

            try
            {
                // ValidFic reads the type's work file and receives the paths of the text report
                // and the error work file. Its four counts come back through out parameters.
                unControlRSF.ValidFic(TypeRSF,
                                   TemporyDir + "/" + sFic + ".tav",
                                   OutputDir + "/err_" + sFic + ".txt",
                                   TemporyDir + "/err_" + sFic + ".tav",
                                   out NbrLigneLue, out NbrLigneAcceptee, out NbrErr, out NbrAvert);

                // When no line was read, no statistics are written, so no percentage is divided by
                // zero.
                if (NbrLigneLue > 0)
                {
                    swLog.WriteLine("{0}", TypeRSF.ToUpper());
                    swLog.WriteLine("Longueur : {0}", NbrLigneLue);
                    // The percentage is accepted lines over lines read, rounded to two places. For
                    // example, 150 accepted out of 200 read gives 150 * 100 / 200 = 75.
                    swLog.WriteLine("Avec erreur {0} : {1}%", NbrLigneAcceptee, System.Math.Round((Double)(NbrLigneAcceptee * 100) / NbrLigneLue, 2));
                    swLog.WriteLine("Statistique");
                    // Accepted lines minus warnings. For example, 150 accepted with 20 warnings
                    // gives 130, which is 65% of 200 lines.
                    swLog.WriteLine("................ {0} : {1}%", (NbrLigneAcceptee - NbrAvert), System.Math.Round((Double)((NbrLigneAcceptee - NbrAvert) * 100) / NbrLigneLue, 2));
                    swLog.WriteLine("Anomalies non bloquantes.... {0} : {1}%", NbrAvert, System.Math.Round((Double)(NbrAvert * 100) / NbrLigneLue, 2));
                    swLog.WriteLine("Anomalies bloquantes.... {0} : {1}%", NbrErr, System.Math.Round((Double)(NbrErr * 100) / NbrLigneLue, 2));
                    swLog.WriteLine();
                }
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Contrôle du fichier RSF " + uneErreur.Message, uneErreur.InnerException);
            }
        }

        private void RecupRSF_X(string TypeRSF, StreamWriter sw)
        {
            string sFic = "err_rsf" + TypeRSF.ToLower();

            // The reader is opened before the try, so a missing error file raises
            // FileNotFoundException straight to ReconstituerRSF, which wraps it.
            System.IO.StreamReader srErr = new System.IO.StreamReader(TemporyDir + "/" + sFic + ".tav", Encoding.Default);

            try
            {
                string sLigne = string.Empty;

                // Lines are copied verbatim, keeping their ten-digit line-number prefix for the
                // sort and the final stripping.
                while ((sLigne = srErr.ReadLine()) != null)
                    sw.WriteLine(sLigne);
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Fusionner les fichiers d'erreurs de contôle .TAV - " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                srErr.Close();
            }
        }

        /// <summary>
        /// Fusionner les fichiers d'erreurs de contrôle .TAV résultant du contrôle de chaque
        /// type de fichier du RSF
        /// </summary>
        private void ReconstituerRSF()
        {

            // Ouverture du fichier de sortie
            System.IO.StreamWriter swErr = new StreamWriter(TemporyDir + "/err.tav", true, Encoding.Default);

            // The file is opened in append mode, but SeparerRSF empties TemporyDir at the start of
            // each run, so err.tav begins empty. The nine types are appended in this fixed order.
            try
            {
                // Fichiers erreurs .TAV A, B, D, E, H, M, P, T, Z
                RecupRSF_X("A", swErr);
                RecupRSF_X("B", swErr);
                RecupRSF_X("D", swErr);
                RecupRSF_X("E", swErr);
                RecupRSF_X("H", swErr);
                RecupRSF_X("M", swErr);
                RecupRSF_X("P", swErr);
                RecupRSF_X("T", swErr);
                RecupRSF_X("Z", swErr);
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Fusionner les fichiers d'erreurs de contrôle .TAV - " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                swErr.Close();
            }
        }

        private void CreerSSP()
        {
            // Stale outputs from an earlier sort are removed so they cannot be mistaken for this
            // run's results.
            System.IO.File.Delete(TemporyDir + "/err.trt");
            System.IO.File.Delete(TemporyDir + "/err.res");

            System.IO.StreamWriter ssp =
                new System.IO.StreamWriter(TemporyDir + "/err.ssp", false, Encoding.Default);

            try
            {
                // The first line pairs "default.def" with the merged error file built by
                // ReconstituerRSF. The next line names err.tri in the same folder.
                ssp.WriteLine("default.def " + TemporyDir + "/err.tav");
                ssp.WriteLine(TemporyDir + "/err.tri");
                // The quote characters are literal separators inside the line. The line is written
                // exactly as built here and read by CTrier through the err.ssp path given in
                // TrierRSF.
                ssp.WriteLine("5" + '"' + "0" + '"' + "9" + '"' + "0" + '"' + "9");
                ssp.WriteLine("3 0");
                ssp.Close();
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Traitement de l'anomalie - " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                ssp.Close();
            }


        }

        /// <summary>
        /// Supprimer les fichiers contenus dans un dossier
        /// </summary>
        private void NettoyerDossier(string Dossier)
        {
            try
            {
                // Directory.GetFiles is not recursive, so subfolders and their contents are left
                // in place.
                foreach (string file in Directory.GetFiles(Dossier))
                    System.IO.File.Delete(file);
            }
            catch (Exception uneErreur)
            {
                // Any deletion failure stops the cleanup; files not yet reached stay in the
                // folder.
                throw new ControlRSFException("Nettoyer le dossier temporay - " + uneErreur.Message, uneErreur.InnerException);
            }
        }

        /// <summary>
        /// Trier le fichier des erreurs
        /// </summary>
        private void TrierRSF()
        {

            try
            {
                // The control file must exist before LanceTri runs, because its path is the only
                // input passed to the sort.
                CreerSSP();

                CTrier leTrier = new CTrier();
                ulong NbreErrTrt = 0;
                ulong NbreErrFin = 0;

                leTrier.LanceTri(TemporyDir + "/err.ssp", out NbreErrTrt, out NbreErrFin);

                // A zero count from LanceTri is treated as failure. The exception thrown here is
                // caught just below and wrapped again with the same prefix.
                if (NbreErrTrt == 0)
                    throw new ControlRSFException("Trier le fichier des erreurs");
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Trier le fichier des erreurs - " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                // Nettoyer le dossier temporay
                System.IO.File.Delete(TemporyDir + "/err.ssp");
            }
        }

        /// <summary>
        /// Créer la sortie du contrôle en supprimant les numéros d'enregistrement
        /// </summary>
        private void CreerRSFFinal()
        {

            // The result file is rebuilt from scratch on every run.
            System.IO.File.Delete(ResultFile);

            System.IO.StreamWriter rslt =
                new StreamWriter(ResultFile, false, Encoding.Default);

            // Reads err.res in TemporyDir, the file CreerSSP cleared before the sort.
            System.IO.StreamReader srErrFin =
                new System.IO.StreamReader(TemporyDir + @"/err.res", Encoding.Default);

            try
            {
                String sLigne = string.Empty;

                while ((sLigne = srErrFin.ReadLine()) != null)
                {
                    // Lines of ten characters or fewer are dropped. Longer lines lose exactly
                    // their first ten characters. For example, "0000000007 Z..." becomes " Z...",
                    // keeping the separating space.
                    if (sLigne.Length > 10)
                    {
                        rslt.WriteLine(sLigne.Substring(10));
                    }
                }
            }
            catch (Exception uneErreur)
            {
                throw new ControlRSFException("Création du fichier final de sortie - " + uneErreur.Message, uneErreur.InnerException);
            }
            finally
            {
                srErrFin.Close();
                rslt.Close();
            }
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Backing fields for the six path properties. The setters store values without any checks;
        /// existence is tested only when the steps run.
        /// </summary>
        private string FicRSF;         // Fichier RSF à contrôler
        private string RepTav;         // Répertoire des fichiers de travail
        private string OutDir;          // Répertoire du fichier de sortie
        private string OutFile;         // Fichier de sortie interprétable
        private string RefDir;         // Répertoire de description binaire du format 
        private string FmtDir;         // Répertoire de description texte du format

        public string ReferenceDir
        {
            set { RefDir = value; }
            get { return RefDir; }
        }

        public string FormatDescDir
        {
            set { FmtDir = value; }
            get { return FmtDir; }
        }

        public string FileToControl
        {
            set { FicRSF = value; }
            get { return FicRSF; }
        }

        /// <summary>
        /// Every file directly in this folder is deleted at the start of SeparerRSF and again after
        /// a successful run.
        /// </summary>
        public string TemporyDir
        {
            set { RepTav = value; }
            get { return RepTav; }
        }

        public string OutputDir
        {
            set { OutDir = value; }
            get { return OutDir; }
        }

        /// <summary>
        /// Written by CreerRSFFinal only after the split, control, merge and sort have all
        /// succeeded.
        /// </summary>
        public string ResultFile
        {
            set { OutFile = value; }
            get { return OutFile; }
        }

        #endregion

        #region méthodes publiques

        /// <summary>
        /// Contrôle du fichier RSF
        /// </summary>
        public void VerifierRSF()
        {
            try
            {
                // Each step depends on files the previous one wrote, so this order cannot change.
                SeparerRSF();
                ControlerRSF();
                ReconstituerRSF();
                TrierRSF();
                CreerRSFFinal();
                // Cleanup happens only on success. After a failure, the work files remain in
                // TemporyDir until the next run clears them.
                NettoyerDossier(TemporyDir);
            }
            catch (Exception uneErreur)
            {
                // Messages accumulate one prefix per level. A missing source file, for example,
                // reads "Controler le fichier RSF - Séparation du fichier RSF - " followed by the
                // original text.
                throw new ControlRSFException("Controler le fichier RSF - " + uneErreur.Message, uneErreur.InnerException);
            }
        }

        #endregion
    }
}
