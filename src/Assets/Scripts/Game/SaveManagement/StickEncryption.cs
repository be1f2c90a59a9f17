using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Keyed hashes of the save data, so a save file can be checked against the hash stored when it was written.
/// </summary>
public static class StickEncryption
{
    const string Secret = "StickSprintSaveSecret";

    public static string GenerateContentHashWithSecret(string content)
    {
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Secret)))
        {
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(content)));
        }
    }

    public static string GenerateFileHashWithSecret(string path)
    {
        return GenerateContentHashWithSecret(File.ReadAllText(path));
    }
}
