/*
 * Hashes a string's UTF-8 bytes with SHA-256 and returns lowercase hex, two digits per byte, so
 * the result is always 64 characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace App.Authentication;

public static class HashHelper
{
    public static string ComputeSha256Hex(string source)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(source);

        StringBuilder builder = new StringBuilder();
        using SHA256 sha256 = SHA256.Create();
        foreach (var hashByte in sha256.ComputeHash(bytes))
            builder.Append(hashByte.ToString("x2"));

        return builder.ToString();
    }
}
