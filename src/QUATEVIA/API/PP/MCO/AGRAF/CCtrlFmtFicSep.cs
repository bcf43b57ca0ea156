/*
 * Loads a fixed-width record layout from an XML description and reference lines from a text file
 * at construction, then checks each line of an input file against that layout. ValidFic takes the
 * first 10 characters of a line as its label and passes the rest to ValidFmtEnr, which cuts it
 * into fields by width and calls CtlChamp on each. CtlChamp rewrites the field into ResFmt by its
 * alignment and tests it by regex, date or reference-list lookup. MsgErr and ResFmt are instance
 * fields rebuilt for every record, so ValidFic reads them right after each ValidFmtEnr call to
 * write the output and log files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace QUATEVIA.API.PP.MCO.AGRAF
{
    //--------------------------------------------------------------------------
    public class CChampFmtFic
    {
        private string sNomChamp;
        private int iTaille;
        private string sTypeCtl;          //alphaNum , date , liste
        private string sRefCtl;           // panel d'expression reguliere / date / fichier ref
        /// <summary>
        /// Set to -1 when the RefCtl element has no TAILLE attribute; CtlChamp then looks the field
        /// up as a whole integer instead of by a fixed-length prefix.
        /// </summary>
        private int iTailleRefCtl;        // taille a tester dans la ref
        private string sCadrage;          // droit ,  gauche or none
        /// <summary>
        /// When true, CtlChamp reports success even after a failed check, but ErrMessage stays set,
        /// so the field still produces an error line that ValidFic counts as non-blocking.
        /// </summary>
        private bool optionnel;           // le champ peut etre null
        /// <summary>
        /// Cleared at the start of each CtlChamp call and filled with the raw field text, or a
        /// generic text, on failure; ValidFmtEnr writes an error line whenever it is not empty.
        /// </summary>
        public string errmess;
        public string codeErr;
        public string libErr;
        public int posEntree;

        //--------------------------------------------------------------------------
        public string NomChamp
        {
            get { return sNomChamp; }
            set { sNomChamp = value; }
        }

        //--------------------------------------------------------------------------
        public int Taille
        {
            get { return iTaille; }
            set { iTaille = value; }
        }

        //--------------------------------------------------------------------------
        public string TypeCtl
        {
            get { return sTypeCtl; }
            set { sTypeCtl = value; }
        }

        //--------------------------------------------------------------------------
        public string RefCtl
        {
            get { return sRefCtl; }
            set { sRefCtl = value; }
        }

        //--------------------------------------------------------------------------
        public int TailleRefCtl
        {
            get { return iTailleRefCtl; }
            set { iTailleRefCtl = value; }
        }

        //--------------------------------------------------------------------------
        public string Cadrage
        {
            get { return sCadrage; }
            set { sCadrage = value; }
        }

        //--------------------------------------------------------------------------
        public bool Optionnel
        {
            get { return optionnel; }
            set { optionnel = value; }
        }

        //--------------------------------------------------------------------------
        public string ErrMessage
        {
            get { return errmess; }
            set { errmess = value; }
        }

        //--------------------------------------------------------------------------
        public string CodeErreur
        {
            get { return codeErr; }
            set { codeErr = value; }
        }

        //--------------------------------------------------------------------------
        public string LibErreur
        {
            get { return libErr; }
            set { libErr = value; }
        }

        //--------------------------------------------------------------------------
        public int PositionErreur
        {
            get { return posEntree; }
            set { posEntree = value; }
        }

        //--------------------------------------------------------------------------
        public CChampFmtFic()
        {
            // Taille, TailleRefCtl and Optionnel keep their defaults of 0, 0 and false, and the
            // error fields stay null until InitFormat or CtlChamp sets them.
            sNomChamp = String.Empty;
            sTypeCtl = String.Empty;
            sRefCtl = String.Empty;
            sCadrage = String.Empty;
        }
    }

    //--------------------------------------------------------------------------
    public class CCtrlFmtFicSep
    {
        private string sLibelle;
        private string sMsgErr;
        private string sResFmt;
        public string RepRef;

        ArrayList FmtFic_A;
        ArrayList FmtFic_B;
        ArrayList FmtFic_C;
        ArrayList FmtFic_H;
        ArrayList FmtFic_I;
        ArrayList FmtFic_M;
        ArrayList FmtFic_P;
        /// <summary>
        /// Field descriptions in record order, filled by InitFormat in the constructor; ValidFic
        /// uses this list for both accepted record types.
        /// </summary>
        ArrayList FmtFic_L;

        /// <summary>
        /// Sum of Taille over every Champ that had a Taille element, counted even when the field is
        /// later dropped for a missing child element.
        /// </summary>
        int TailleEnrL;
        /// <summary>
        /// Offset, read from the POSENTREE attribute, of the 9 characters that ValidFmtEnr quotes
        /// in each error line, counted from the record after its 10-character label.
        /// </summary>
        int PosEntree;

        string CodeFmtL;

        /// <summary>
        /// One entry per line of the reference file; IsValDansRef compares whole lines exactly, so
        /// case and spacing must match the uppercased field value.
        /// </summary>
        List<string> nabm_ref;

        //--------------------------------------------------------------------------
        public string Libelle
        {
            get { return sLibelle; }
            set { sLibelle = value; }
        }

        //--------------------------------------------------------------------------
        public string MsgErr
        {
            get { return sMsgErr; }
            set { sMsgErr = value; }
        }

        //--------------------------------------------------------------------------
        public string ResFmt
        {
            get { return sResFmt; }
            set { sResFmt = value; }
        }

        //--------------------------------------------------------------------------
        public CCtrlFmtFicSep(string repref, string RepFmt)
        {
            sLibelle = String.Empty;
            sMsgErr = String.Empty;
            sResFmt = String.Empty;
            FmtFic_A = new ArrayList();
            FmtFic_B = new ArrayList();
            FmtFic_C = new ArrayList();
            FmtFic_H = new ArrayList();
            FmtFic_I = new ArrayList();
            FmtFic_M = new ArrayList();
            FmtFic_P = new ArrayList();
            FmtFic_L = new ArrayList();
            nabm_ref = new List<string>();

            RepRef = repref;

            // Only the L layout is loaded here; ValidFic accepts "RSS" and "Z" and validates them
            // against this layout.
            InitFormat(FmtFic_L, RepFmt + "//clsRSF905_L.xml",
                out TailleEnrL, out CodeFmtL, out PosEntree);

            // The reference list is read once here; a missing file makes the StreamReader throw,
            // so construction fails.
            InitRef(RepRef + "//clsRSF902_ref.txt", ref nabm_ref);
        }

        /// <summary>
        /// Clears the list and appends each line; an empty file leaves it empty, and a final line
        /// break adds no empty entry.
        /// </summary>
        void InitRef(string Ref,
                                 ref List<string> ChRef)
        {
            StreamReader refDat = new StreamReader(Ref, Encoding.Default);
            ChRef.Clear();
            string temp;
            while ((temp = refDat.ReadLine()) != null)
            {
                ChRef.Add(temp);
            }
            refDat.Close();
        }

        void InitRef(string Ref,
                                 out string ChRef)
        {
            StreamReader refDat = new StreamReader(Ref, Encoding.Default);
            ChRef = refDat.ReadToEnd();
            refDat.Close();
        }

        //--------------------------------------------------------------------------
        void InitFormat(ArrayList aDescFmt,
                                      string FileDesc,
                                      out int TailleEnr,
                                      out string CodeFmt,
                                      out int PosEntree)
        {
            // A missing description file throws; an existing one resets the out values and the
            // instance's MsgErr, ResFmt and Libelle before parsing.
            if (File.Exists(FileDesc))
            {
                aDescFmt.Clear();

                TailleEnr = 0;
                MsgErr = string.Empty;
                ResFmt = string.Empty;
                CodeFmt = string.Empty;
                Libelle = string.Empty;
                PosEntree = 0;

                using StreamReader myFmtFile = new StreamReader(FileDesc, Encoding.Default);
                using XmlTextReader myXmlFmt = new XmlTextReader(myFmtFile);
                // With no resolver the reader fetches no external DTD or entity the description
                // might reference.
                myXmlFmt.XmlResolver = null;

                // When the root element is not FORMAT nothing is loaded and no error is raised,
                // leaving an empty field list and a record size of 0.
                if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "FORMAT") == 0)
                {
                    Libelle = myXmlFmt.GetAttribute("LIBELLE");
                    CodeFmt = myXmlFmt.GetAttribute("FORMAT");
                    // Int32.Parse throws if POSENTREE is absent or not a number, so every
                    // description needs it.
                    PosEntree = Int32.Parse(myXmlFmt.GetAttribute("POSENTREE"));

                    // Each Champ must hold Taille, TypeCtl, RefCtl, Cadrage, CodeErreur and
                    // LibErreur in that order; it is added only when all six are found, otherwise
                    // the reader moves on one node and the partial field is dropped.
                    while (!myXmlFmt.EOF)
                    {
                        if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "Champ") == 0)
                        {
                            CChampFmtFic rst = new CChampFmtFic();
                            rst.NomChamp = myXmlFmt.GetAttribute("NOM");
                            myXmlFmt.Read();
                            if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "Taille") == 0)
                            {
                                rst.Taille = Convert.ToInt32(myXmlFmt.ReadElementString());
                                TailleEnr = TailleEnr + rst.Taille;
                                myXmlFmt.Read();
                                if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "TypeCtl") == 0)
                                {
                                    // OPTIONNEL is compared with OUI ignoring case, so oui also
                                    // makes the field optional; an absent or any other value gives
                                    // false.
                                    string temp = myXmlFmt.GetAttribute("OPTIONNEL");
                                    if (temp != null)
                                        rst.Optionnel = String.Compare(temp, "OUI", true) == 0;
                                    else
                                        rst.Optionnel = false;
                                    rst.TypeCtl = myXmlFmt.ReadElementString();
                                    myXmlFmt.Read();
                                    if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "RefCtl") == 0)
                                    {
                                        // Without TAILLE the reference width is -1, the marker
                                        // CtlChamp uses to choose the integer lookup.
                                        temp = myXmlFmt.GetAttribute("TAILLE");
                                        if (temp != null)
                                            rst.TailleRefCtl = Convert.ToInt32(temp);
                                        else
                                            rst.TailleRefCtl = -1;
                                        rst.RefCtl = myXmlFmt.ReadElementString();
                                        myXmlFmt.Read();
                                        if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "Cadrage") == 0)
                                        {
                                            rst.Cadrage = myXmlFmt.ReadElementString();
                                            myXmlFmt.Read();
                                            if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "CodeErreur") == 0)
                                            {
                                                rst.CodeErreur = myXmlFmt.ReadElementString();
                                                myXmlFmt.Read();
                                                if (myXmlFmt.MoveToContent() == XmlNodeType.Element && String.Compare(myXmlFmt.Name, "LibErreur") == 0)
                                                {
                                                    rst.LibErreur = myXmlFmt.ReadElementString();
                                                    aDescFmt.Add(rst);
                                                }
                                                else myXmlFmt.Read();
                                            }
                                            else myXmlFmt.Read();
                                        }
                                        else myXmlFmt.Read();
                                    }
                                    else myXmlFmt.Read();
                                }
                                else myXmlFmt.Read();
                            }
                            else myXmlFmt.Read();
                        }
                        else myXmlFmt.Read();
                    }
                }
                else myXmlFmt.Read();
                myXmlFmt.Close();
                myFmtFile.Close();
            }
            else
                throw new FileNotFoundException("Fichier Description absent:\r" + FileDesc + "\r");
        }

        //--------------------------------------------------------------------------
        public bool ValidFmtEnr(string sEnrFic,
                                              ArrayList aFmtFic,
                                              int TailleEnr,
                                              string CodeFmt,
                                              string sNumLigne)
        {
            // Both are rebuilt for this record: MsgErr collects one error line per flagged field,
            // and ResFmt ends as the concatenation of the reformatted fields.
            MsgErr = string.Empty;
            ResFmt = string.Empty;
            int pos = 0;
            int i = 0;
            bool flagOK = true;

            StringBuilder temp = new StringBuilder("", 50);
            StringBuilder ResAux = new StringBuilder("", 1000);

            // Stops at the first field whose check fails; an optional field never stops it.
            // Example: with three fields and a required second field failing, ResFmt holds fields
            // one and two and field three is not checked.
            while (i < aFmtFic.Count && flagOK != false)
            {
                // Fields are cut one after another by width; a record shorter than the widths it
                // reaches makes Substring throw, and the exception leaves ValidFic.
                temp.Append(sEnrFic.Substring(pos, ((CChampFmtFic)aFmtFic[i]).Taille));
                pos = pos + ((CChampFmtFic)aFmtFic[i]).Taille;
                flagOK = flagOK && CtlChamp(temp.ToString(), aFmtFic[i] as CChampFmtFic);
                ResAux.Append(ResFmt);

                // An optional field that fails still has ErrMessage set, so it adds an error line
                // even though flagOK stays true.
                if (String.Compare(((CChampFmtFic)aFmtFic[i]).ErrMessage, String.Empty) != 0)
                {
                    // Error line: record label, field error code, format code, the 9 characters at
                    // PosEntree, the fixed 123456789 literal, then the raw field text, each
                    // followed by a semicolon; several lines are joined by a carriage return only.
                    string msgaux = String.Format("{0};{1};{2};{3};123456789;{4};",
                                            sNumLigne,
                                            ((CChampFmtFic)aFmtFic[i]).CodeErreur,
                                            CodeFmt,
                                            sEnrFic.Substring(PosEntree, 9),
                                            ((CChampFmtFic)aFmtFic[i]).ErrMessage);
                    if (String.Compare(MsgErr, String.Empty) != 0)
                        MsgErr = MsgErr + "\r" + msgaux;
                    else
                        MsgErr = msgaux;
                }
                i++;
                temp.Remove(0, temp.Length);
            }
            // For droit and gauche fields each piece is padded to its Taille, so the output keeps
            // fixed widths for those fields.
            ResFmt = ResAux.ToString();
            ResAux.Remove(0, ResAux.Length);
            return flagOK;
        }

        //--------------------------------------------------------------------------
        public bool ValidFic(string TypeRSF,
                                      string sNomFic,
                                      string sFicLog,
                                      string sFicSor,
                                      out int iNbLu,
                                      out int iNbOK,
                                      out int iNbKO,
                                      out int iNbNonBloq)
        {
            string sEnrFic;
            bool ValRet = true;
            bool flag = true;
            iNbLu = iNbOK = iNbKO = iNbNonBloq = 0;

            ArrayList myFmtFic = new ArrayList();
            // Only types "RSS" and "Z" are handled; any other type returns false before any file
            // is opened.
            int TailleEnr = -1;
            string CodeFmt = string.Empty;

            switch (TypeRSF)
            {
                case "RSS":
                case "Z":
                    myFmtFic = FmtFic_L;
                    TailleEnr = TailleEnrL;
                    CodeFmt = CodeFmtL;
                    break;
                default:
                    MsgErr = "Type de traitement non reconnu";
                    return false;
            }

            // The input is opened first, so a missing input throws before the log and output files
            // are created; both are recreated empty when opened.
            try
            {
                using StreamReader FicHDossOri = new StreamReader(sNomFic, Encoding.Default);
                using FileStream fil1 = new FileStream(sFicLog, FileMode.Create, FileAccess.Write);
                using StreamWriter fLog = new StreamWriter(fil1, Encoding.Default);
                using FileStream fil2 = new FileStream(sFicSor, FileMode.Create, FileAccess.Write);
                using StreamWriter fSor = new StreamWriter(fil2, Encoding.Default);
                // Every line needs at least 10 characters: the first 10 are the label passed as
                // sNumLigne and the rest is the record; a shorter line makes Substring throw.
                while ((sEnrFic = FicHDossOri.ReadLine()) != null)
                {
                    iNbLu = iNbLu + 1;

                    ValRet = ValidFmtEnr(sEnrFic.Substring(10), myFmtFic,
                        TailleEnr, CodeFmt, sEnrFic.Substring(0, 10));
                    // An accepted record that still left MsgErr text had only optional fields
                    // fail, so it is also counted as non-blocking.
                    if (ValRet == true)
                    {
                        iNbOK = iNbOK + 1;
                        if ((string.Compare(MsgErr, String.Empty)) != 0)
                            iNbNonBloq = iNbNonBloq + 1;
                        // Accepted records are written with two spaces after the label, rejected
                        // ones with one.
                        fSor.WriteLine("{0}  {1}", sEnrFic.Substring(0, 10), ResFmt);
                    }
                    else
                    {
                        iNbKO = iNbKO + 1;
                        // A rejected record is written only when the fields checked up to and
                        // including the failing one produced text.
                        if (ResFmt != string.Empty)
                            fSor.WriteLine("{0} {1}", sEnrFic.Substring(0, 10), ResFmt);
                    }

                    if (string.Compare(MsgErr, String.Empty) != 0)
                        fLog.WriteLine(MsgErr);

                    // Reading continues after a rejected record; the result turns false once any
                    // record is rejected.
                    flag = flag && ValRet;
                }
                fSor.Close();
                fLog.Close();
                FicHDossOri.Close();
                fil2.Close();
                fil1.Close();
            }
            catch (Exception e)
            {
                // Rethrowing this way resets the stack trace. The files opened above are closed
                // before it, as the try block ends.
                throw (e);
            }
            // True for an empty input file or when every record was accepted.
            return (flag);
        }

        //--------------------------------------------------------------------------
        bool CtlChamp(string sChpATester, CChampFmtFic fmt)
        {
            string sChpATesterClose = string.Empty;
            bool flag = true;

            fmt.ErrMessage = "";

            // Example for Taille 5 and input " ab  ": droit checks AB and outputs "   AB", gauche
            // outputs "AB   ", and none or any other value checks and outputs " AB  ", only
            // uppercased.
            switch (fmt.Cadrage)
            {
                case "none":
                    sChpATesterClose = sChpATester.ToUpper();
                    ResFmt = sChpATester.ToUpper();
                    break;
                case "droit":
                    sChpATesterClose = sChpATester.Trim().ToUpper();
                    ResFmt = sChpATesterClose.PadLeft(fmt.Taille).ToUpper();
                    break;
                case "gauche":
                    sChpATesterClose = sChpATester.Trim().ToUpper();
                    ResFmt = sChpATesterClose.PadRight(fmt.Taille).ToUpper();
                    break;
                default:
                    sChpATesterClose = sChpATester.ToUpper();
                    ResFmt = sChpATester.ToUpper();
                    break;
            }

            switch (fmt.TypeCtl)
            {
                case "Date":
                    if (fmt.RefCtl == "Implicite")
                    {
                        // ne peut etre verifie
                        flag = true;
                    }
                    else if (fmt.RefCtl == "DATSUPERIEURE")
                    {
                        int intVal;
                        try
                        {
                            // A non-blank value must convert to an integer; 0, as in 00000000,
                            // passes, otherwise the first 8 characters are read as ddMMyyyy.
                            // Example: 31022020 becomes 31/02/2020, which ParseExact rejects; a
                            // value under 8 digits throws in Substring and also fails.
                            if (sChpATesterClose.Trim() != string.Empty)
                            {
                                intVal = Convert.ToInt32(sChpATesterClose);
                                if (intVal != 0)// version 18.1 : le systeme ne catalogue plus 00000000 comme date inconrrecte
                                    DateTime.ParseExact(
                                                sChpATesterClose.Substring(0, 2) + "/" +
                                                sChpATesterClose.Substring(2, 2) + "/" +
                                                sChpATesterClose.Substring(4, 4),
                                                "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                if (!fmt.Optionnel)
                                    flag = false;
                            }
                        }
                        catch
                        {
                            flag = false;
                        }
                    }
                    else
                    {
                        // An unknown date reference fails even for an optional field and sets
                        // MsgErr without ErrMessage, replacing any error lines from earlier
                        // fields, so ValidFic logs only this text.
                        MsgErr = "type/reference de controle inconnu";
                        return false;
                    }
                    break;
                case "expreg":
                    // IsMatch is unanchored, so the pattern matches anywhere in the uppercased
                    // value unless RefCtl uses ^ and $; the error text is the raw, untrimmed
                    // field.
                    flag = Regex.IsMatch(sChpATesterClose, fmt.RefCtl);
                    if (!flag)
                        fmt.ErrMessage = sChpATester;
                    break;
                case "liste":
                    // The file must exist under RepRef, but values are looked up in the list
                    // loaded at construction, and only the name clsRSF902_ref.txt is recognised;
                    // with any other file name every lookup fails.
                    if (File.Exists(RepRef + "/" + fmt.RefCtl))
                    {
                        if (fmt.TailleRefCtl != -1)
                        {
                            // Example with TailleRefCtl 4: AB12 is looked up as AB12, while AB
                            // followed by two spaces trims to AB and fails the length check in
                            // IsValDansRef.
                            if (sChpATesterClose.Length < fmt.TailleRefCtl)
                                flag = false;
                            else
                                flag = IsValDansRef(sChpATesterClose.Substring(0, fmt.TailleRefCtl).Trim(),
                                    fmt.RefCtl,
                                    fmt.TailleRefCtl);
                        }
                        else
                            if (sChpATesterClose != string.Empty)
                            {
                                int iRef = 0;
                                // The value is looked up as a number, so 00123 is searched as 123;
                                // 0 passes without lookup, and non-numeric text fails.
                                if (int.TryParse(sChpATesterClose, out iRef))
                                {
                                    if (iRef != 0)
                                        flag = IsValDansRef(iRef.ToString(), fmt.RefCtl);
                                }
                                else
                                    flag = false;
                            }
                            else
                            {
                                // An empty value passes only for an optional field, and then
                                // without an error message; with none alignment the value is not
                                // trimmed, so all-space values reach TryParse and fail.
                                if (!fmt.Optionnel)
                                    flag = false;

                            }

                        if (!flag)
                            fmt.ErrMessage = sChpATester;
                    }
                    else
                    {
                        // A missing reference file sets MsgErr and throws; ValidFic rethrows it,
                        // stopping the whole run.
                        MsgErr = "Fichier de reference absent dans :\r" + RepRef +
                            "\rnom du fichier: " + fmt.RefCtl + "\r";
                        throw new FileNotFoundException(
                            "Fichier de reference absent dans :\r" + RepRef +
                            "\rnom du fichier: " + fmt.RefCtl + "\r");
                    }
                    break;
                default:
                    // An unknown control type fails even for an optional field, with ErrMessage
                    // empty, so only MsgErr reports it.
                    MsgErr = "Type du controle inconnu: Voir la description du format de fichier";
                    return false;
            }
            // Gives failures without their own text, such as date errors, a message so ValidFmtEnr
            // still logs them.
            if (!flag && String.Compare(fmt.ErrMessage, String.Empty) == 0)
                fmt.ErrMessage = "Erreur classique";

            // Optional fields never block the record, yet keep any ErrMessage set above.
            return (flag || fmt.Optionnel);
        }

        //--------------------------------------------------------------------------
        string RecupChp(string sEnr,
                                 int iNoChp,
                                 ArrayList aFmtFic)
        {
            // The offset is the sum of the widths before field iNoChp. Example: widths 3, 5 and 2
            // with iNoChp 2 give offset 8 and length 2.
            int indice = 0;
            for (int i = 0; i < iNoChp; i++)
                indice += ((CChampFmtFic)aFmtFic[i]).Taille;
            return sEnr.Substring(indice, ((CChampFmtFic)aFmtFic[iNoChp]).Taille);
        }

        //--------------------------------------------------------------------------
        private bool IsValDansRef(string sValRech,
                                 string sFicRef)
        {
            // Only clsRSF902_ref.txt is known; its lines are matched whole and case-sensitively
            // against the uppercased value, and any other name returns false.
            switch (sFicRef)
            {
                case "clsRSF902_ref.txt":
                    if (nabm_ref.Contains(sValRech))
                        return true;
                    break;
            }
            return false;
        }

        //--------------------------------------------------------------------------
        private bool IsValDansRef(string sValRech,
                                 string sFicRef,
                                 int tailleCtl)
        {
            // Fails when the value is shorter than tailleCtl, so a prefix that trimming shortened
            // is rejected; longer values are cut to tailleCtl before the lookup.
            if (sValRech.Length < tailleCtl)
                return false;
            return IsValDansRef(sValRech.Substring(0, tailleCtl), sFicRef);
        }
    }
}
