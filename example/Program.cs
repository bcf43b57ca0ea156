/*
 * Command-line run of one RSF check: it requires exactly four arguments (exit code 2 otherwise)
 * and creates the working and output folders. It then configures a ControlRSF and calls
 * VerifierRSF; a ControlRSFException is printed and gives exit code 1.
 */
using System;
using System.IO;
using QUATEVIA.API.PP.MCO.AGRAF;

// Usage : Example <fichier RSF> <dossier de travail> <dossier de sortie> <fichier resultat>
if (args.Length != 4)
{
    Console.Error.WriteLine("Usage : Example <fichier RSF> <dossier de travail> <dossier de sortie> <fichier resultat>");
    return 2;
}

Directory.CreateDirectory(args[1]);
Directory.CreateDirectory(args[2]);
// Reference tables and format descriptions are both read from the "data" folder beside the
// executable.
string donnees = Path.Combine(AppContext.BaseDirectory, "data");

ControlRSF controle = new ControlRSF();
controle.FileToControl = args[0];
controle.TemporyDir = args[1];
controle.OutputDir = args[2];
controle.ResultFile = args[3];
controle.ReferenceDir = donnees;
controle.FormatDescDir = donnees;

try
{
    controle.VerifierRSF();
}
catch (ControlRSFException e)
{
    Console.Error.WriteLine(e.Message);
    return 1;
}

Console.WriteLine("Fichier resultat  : {0}", controle.ResultFile);
Console.WriteLine("Rapports d'erreur : {0}", string.Join(", ", Directory.GetFiles(controle.OutputDir)));
// The log is OutputDir with "-log.txt" appended, a sibling of the output folder rather than a file
// inside it.
Console.WriteLine("Journal           : {0}-log.txt", controle.OutputDir);
return 0;
