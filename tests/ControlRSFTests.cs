/*
 * xUnit tests that run ControlRSF and CCtrlFmtFicSep on small inputs against the bundled data
 * folder and compare the exact files and messages produced. Each file-based test works in its own
 * fresh temporary folder.
 */
using System;
using System.Collections;
using System.IO;
using QUATEVIA.API.PP.MCO.AGRAF;
using Xunit;

public class ControlRSFTests
{
    static readonly string Donnees = Path.Combine(AppContext.BaseDirectory, "data");

    static string Dossier()
    {
        string d = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    /// <summary>
    /// TailleRefCtl -1 and Cadrage "none" keep the field plain, and CodeErreur "E"+size yields the
    /// codes E2 and E3 expected in MsgErr below.
    /// </summary>
    static CChampFmtFic Champ(int taille, string type, string refCtl, bool optionnel = false)
    {
        return new CChampFmtFic { Taille = taille, TypeCtl = type, RefCtl = refCtl, TailleRefCtl = -1, Cadrage = "none", Optionnel = optionnel, CodeErreur = "E" + taille };
    }

    [Fact]
    public void VerifierRSF_ControleTrieEtEcritLeResultat()
    {
        string d = Dossier();
        File.WriteAllLines(d + "/in.rsf", new[] {
            "000123456RSF20122012123100000000000000000000000000000000000",
            "B000000001 DUPONT",
            "Z00000000125122012055203",
            "Z00000000201122012999901",
            "H000000002 0102",
            "Z000000003011220121104AB",
            "Z00000000431022012055201",
            "X inconnu" });
        Directory.CreateDirectory(d + "/tmp");
        Directory.CreateDirectory(d + "/out");
        ControlRSF c = new ControlRSF { FileToControl = d + "/in.rsf", TemporyDir = d + "/tmp", OutputDir = d + "/out",
            ResultFile = d + "/res.txt", ReferenceDir = Donnees, FormatDescDir = Donnees };

        c.VerifierRSF();

        // The unknown "X" line is absent from the result and appears only in err_generic.txt.
        Assert.Equal(new[] { " 000123456RSF20122012123100000000000000000000000000000000000", " B000000001 DUPONT", "   Z00000000125122012055203", "  Z000000002011220129999",
            " H000000002 0102", "   Z000000003011220121104AB", "  Z00000000431022012" }, File.ReadAllLines(d + "/res.txt"));
        // Each report line holds the 10-digit line number, code, format, 9-character entry number,
        // a fixed value and the offending text or message.
        Assert.Equal(new[] { "0000000004;Z04;905;000000002;123456789;9999;", "0000000006;Z05;905;000000003;123456789;AB;",
            "0000000007;Z03;905;000000004;123456789;Erreur classique;" },
            File.ReadAllLines(d + "/out/err_rsfz.txt"));
        Assert.Equal(new[] { "0000000008 X inconnu" }, File.ReadAllLines(d + "/out/err_generic.txt"));
        string log = File.ReadAllText(d + "/out-log.txt");
        // Four Z records were read: one non-blocking anomaly (Z05) gives 1/4 = 25%, and two
        // blocking ones (Z04, Z03) give 2/4 = 50%.
        Assert.Contains("Longueur : 4", log);
        Assert.Contains("Anomalies non bloquantes.... 1 : 25%", log);
        Assert.Contains("Anomalies bloquantes.... 2 : 50%", log);
        // The working folder must be left empty after the run.
        Assert.Empty(Directory.GetFiles(d + "/tmp"));
    }

    [Fact]
    public void ValidFic_CompteEtFormate()
    {
        string d = Dossier();
        File.WriteAllLines(d + "/z.tav", new[] { "0000000001 Z00000000125122012055203", "0000000002 Z000000002011220121207AB",
            "0000000003 Z00000000300000000999901" });
        CCtrlFmtFicSep ctl = new CCtrlFmtFicSep(Donnees, Donnees);

        Assert.False(ctl.ValidFic("Z", d + "/z.tav", d + "/z.log", d + "/z.res", out int lu, out int ok, out int ko, out int avert));

        Assert.Equal((3, 2, 1, 1), (lu, ok, ko, avert));
        Assert.Equal(new[] { "0000000001   Z00000000125122012055203", "0000000002   Z000000002011220121207AB",
            "0000000003  Z000000003000000009999" }, File.ReadAllLines(d + "/z.res"));
        Assert.Equal(new[] { "0000000002;Z05;905;000000002;123456789;AB;", "0000000003;Z04;905;000000003;123456789;9999;" },
            File.ReadAllLines(d + "/z.log"));
    }

    [Fact]
    public void ValidFmtEnr_ArreteAuPremierChampBloquant()
    {
        CCtrlFmtFicSep ctl = new CCtrlFmtFicSep(Donnees, Donnees);
        // The first field is optional, so its failure is reported but checking goes on. The second
        // field is required and stops the record.
        ArrayList fmt = new ArrayList { Champ(2, "expreg", "^[A-Z]+$", true), Champ(3, "expreg", "^[0-9]+$"), Champ(1, "expreg", "^X$") };

        // The entry number is read at POSENTREE (2) of the loaded layout, over 9 characters.
        Assert.False(ctl.ValidFmtEnr("12abcX123456", fmt, 6, "F", "0000000001"));
        // Only the fields checked before the stop appear, and letters come out uppercased: "abc"
        // becomes "ABC".
        Assert.Equal("12ABC", ctl.ResFmt);
        // Messages for one record are joined by a carriage return.
        Assert.Equal("0000000001;E2;F;abcX12345;123456789;12;\r0000000001;E3;F;abcX12345;123456789;abc;", ctl.MsgErr);

        Assert.True(ctl.ValidFmtEnr("ab123X123456", fmt, 6, "F", "0000000002"));
        Assert.Equal("AB123X", ctl.ResFmt);
        // MsgErr is cleared on each call, so nothing carries over from the previous record.
        Assert.Equal(string.Empty, ctl.MsgErr);
    }

    /// <summary>
    /// An 8-digit date is read as day-month-year. 31/02/2012 does not exist, and all zeros is
    /// accepted.
    /// </summary>
    [Theory]
    [InlineData("25122012", true)]
    [InlineData("31022012", false)]
    [InlineData("00000000", true)]
    public void ValidFmtEnr_DateLueJourMoisAnnee(string date, bool valide)
    {
        CCtrlFmtFicSep ctl = new CCtrlFmtFicSep(Donnees, Donnees);
        ArrayList fmt = new ArrayList { Champ(8, "Date", "DATSUPERIEURE") };

        Assert.Equal(valide, ctl.ValidFmtEnr(date + "000", fmt, 8, "F", "0000000001"));
    }

    [Fact]
    public void CheminsDErreur()
    {
        string d = Dossier();
        CCtrlFmtFicSep ctl = new CCtrlFmtFicSep(Donnees, Donnees);
        // An unknown type returns false with a message and no exception, although the input path
        // does not exist.
        Assert.False(ctl.ValidFic("Y", d + "/absent", d + "/l", d + "/s", out _, out _, out _, out _));
        Assert.Equal("Type de traitement non reconnu", ctl.MsgErr);
        Assert.Throws<FileNotFoundException>(() => ctl.ValidFmtEnr("1", new ArrayList { Champ(1, "liste", "absent.txt") }, 1, "F", "1"));

        Assert.Throws<FileNotFoundException>(() => new CCtrlFmtFicSep(Donnees, d));
        File.Copy(Donnees + "/clsRSF905_L.xml", d + "/clsRSF905_L.xml");
        // The constructor still throws with only that one file present, so it needs more files
        // from these folders.
        Assert.Throws<FileNotFoundException>(() => new CCtrlFmtFicSep(d, d));

        ControlRSF c = new ControlRSF { FileToControl = d + "/absent.rsf", TemporyDir = d, OutputDir = d, ResultFile = d + "/r", ReferenceDir = Donnees, FormatDescDir = Donnees };
        // A missing input file surfaces from VerifierRSF as ControlRSFException.
        Assert.Throws<ControlRSFException>(() => c.VerifierRSF());
    }
}
