/*
 * Implements the RC4 stream cipher with a configurable number of discarded keystream bytes. Static
 * helpers encrypt to Base64 text and decrypt from it through one shared instance that is created
 * on first use. Each constructor runs key scheduling and the drop once. Every Crypt call then
 * restarts from that saved state, so encryption and decryption are the same XOR.
 */
using System;
using System.Text;

public class RC4
{
    private uint BaseI = 0;
    private uint BaseJ = 0;

    static RC4 instance = null;

    /// <summary>
    /// Null or empty input is returned unchanged; otherwise the cipher bytes are Base64-encoded so
    /// they can be stored as text.
    /// </summary>
    public static string RC4Encrypt(string s){
        if(string.IsNullOrEmpty(s)) return s;

        if(instance == null) instance = new RC4("RC4_KEY_PLACEHOLDER");
        
        return System.Convert.ToBase64String(instance.Encrypt(s));
    }

    public static string RC4Decrypt(string s){
        if(string.IsNullOrEmpty(s)) return s;

        if(instance == null) instance = new RC4("RC4_KEY_PLACEHOLDER");
        
        return instance.DecryptString(System.Convert.FromBase64String(s));
    }

    private static void swap(byte[] S, uint x, uint y)
    {
        byte tmp = S[x];
        S[x] = S[y];
        S[y] = tmp;
    }

    /// <summary>
    /// Performs one keystream step. Masking keeps every index within 0..255; for example, S[i]=200
    /// and S[j]=100 give (300 &amp; 0xff) = 44.
    /// </summary>
    private static byte rc4_output(byte[] S, ref uint i, ref uint j)
    {

        i = (i + 1) & 0xff;
        j = (j + S[i]) & 0xff;

        swap(S, i, j);


        return S[(S[i] + S[j]) & 0xff];
    }


    /// <summary>
    /// S is already allocated here because field initializers run before constructor bodies. An
    /// empty key throws DivideByZeroException at the modulo.
    /// </summary>
    private void Init(byte[] Key, uint DropCount)
    {
        for (BaseI = 0; BaseI < 256; BaseI++)
            S[BaseI] = (byte)BaseI;


        BaseJ = 0;
        for (BaseI = 0; BaseI < 256; BaseI++)
        {
            BaseJ = (BaseJ + Key[BaseI % Key.Length] + S[BaseI]) & 0xff;
            swap(S, BaseI, BaseJ);
        }


        BaseI = BaseJ = 0;


        for (uint I = 0; I < DropCount; I++)
            rc4_output(S, ref BaseI, ref BaseJ);
    }


    #region "Encrypt/Decrypt"
    private byte[] S = new byte[256];

    public RC4(string Key, uint DropCount)
    {
        Init(Encoding.ASCII.GetBytes(Key), DropCount);
    }

    public RC4(string Key){
        Init(Encoding.ASCII.GetBytes(Key), 768);
    }


    public RC4(string Key, Encoding Encoding, uint DropCount)
    {
        Init(Encoding.GetBytes(Key), DropCount);
    }

    public RC4(string Key, Encoding Encoding)
    {
        Init(Encoding.GetBytes(Key), 768);
    }

    public RC4(byte[] Key, uint DropCount)
    {
        Init(Key, DropCount);
    }

    public RC4(byte[] Key)
    {
        Init(Key, 768);
    }

    /// <summary>
    /// Works on a copy of S and the saved indices, so the instance never advances and each input
    /// starts at the same keystream position.
    /// </summary>
    private byte[] Crypt(byte[] Input)
    {
        byte[] State = new byte[S.Length];
        S.CopyTo(State, 0);
        uint i = BaseI;
        uint j = BaseJ;
        byte[] Output = new byte[Input.Length];
        int K = 0;
        foreach (byte Plain in Input)
        {
            Output[K++] = (byte)(Plain ^ rc4_output(State, ref i, ref j));
        }
        return Output;
    }

    public byte[] Encrypt(String Input)
    {
        return Encrypt(Input, Encoding.UTF8);
    }

    public byte[] Encrypt(String Input, Encoding Encoding)
    {
        return Crypt(Encoding.GetBytes(Input));
    }

    public byte[] Encrypt(byte[] Input)
    {
        return Crypt(Input);
    }

    public string DecryptString(byte[] Input)
    {
        return DecryptString(Input, Encoding.UTF8);
    }

    public string DecryptString(byte[] Input, Encoding Encoding)
    {
        return Encoding.GetString(Crypt(Input));
    }

    public byte[] Decrypt(byte[] Input)
    {
        return Crypt(Input);
    }
    #endregion
}
