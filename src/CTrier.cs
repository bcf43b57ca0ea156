/// <summary>
/// Calls the native trific function in trific.dll with cdecl interop, passing a file name and
/// returning its int result and two unsigned counts.
/// </summary>
public class CTrier
{
    [System.Runtime.InteropServices.DllImport("trific.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    private static extern int trific(string sNomFicSSP, out ulong dNbLigTT, out ulong dNbLigFilt);

    public int LanceTri(string sNomFicSSP, out ulong dNbLigTT, out ulong dNbLigFilt)
    {
        return trific(sNomFicSSP, out dNbLigTT, out dNbLigFilt);
    }
}
