using System.Security.Cryptography;

namespace FenleNex.Win.SharedDependencies.Utilities.Guids;

public static class GuidHelper
{
    #region Public Methods

    /// <summary>
    /// Shrinks a regular 36 character GUID to a shorter string without losing uniqueness.
    /// The resulting string is always exactly 22 characters in length.
    /// </summary>
    /// <param name="inputGuid">Input GUID to parse.</param>
    /// <returns>Parsed GUID in exactly 22 characters.</returns>
    public static string Shrink(Guid inputGuid)
    {
        // A GUID is 16 bytes, which Base64 encodes as 24 characters ending in "==", so the first
        // 22 keep all the data. Swapping '/' and '+' avoids a path separator and a plus sign in
        // the result.
        return Convert.ToBase64String(inputGuid.ToByteArray())[..22]
            .Replace("/", "_").Replace("+", "-");
    }

    /// <summary>
    /// Combines multiple GUID's in to one new unique GUID using MD5 hashing.
    /// The new GUID can be made visibly shorter with the Shrink method.
    /// </summary>
    /// <param name="guids">GUID's to combine.</param>
    /// <returns>Combined GUID.</returns>
    public static Guid Combine(params Guid[] guids)
    {
        var counter = 0;
        using var xmd = MD5.Create();
        // Every GUID but the last is fed as a block so the final one can close the hash. An empty
        // array fails at guids[^1]; a single GUID is hashed alone.
        while (counter < guids.Length - 1)
            xmd.TransformBlock(guids[counter++].ToByteArray(), 0, 16, null, 0);
        xmd.TransformFinalBlock(guids[^1].ToByteArray(), 0, 16);
        // The 16-byte MD5 hash is turned into 32 hex digits and parsed, so byte order follows GUID
        // text parsing rather than the raw hash bytes.
        return new Guid(BitConverter.ToString(xmd.Hash!).Replace("-", string.Empty));
    }

    #endregion
}
