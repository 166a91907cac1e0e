// Stand-in for the managed MD5 HashAlgorithm: hands the hashing on to .NET's MD5.
using System.Security.Cryptography;

public class MD5Managed : HashAlgorithm
{
    readonly IncrementalHash mHash = IncrementalHash.CreateHash(HashAlgorithmName.MD5);

    public MD5Managed()
    {
        HashSizeValue = 128;
    }

    public override void Initialize()
    {
        // IncrementalHash starts over by itself after each GetHashAndReset.
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        mHash.AppendData(array, ibStart, cbSize);
    }

    protected override byte[] HashFinal()
    {
        return mHash.GetHashAndReset();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing) mHash.Dispose();
        base.Dispose(disposing);
    }
}
