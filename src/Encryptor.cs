using System;
using System.Security.Cryptography;
using System.Text;

public interface Encryptor
{
    string Encrypt(string plain);
    string Decrypt(string cipher);
}

/// <summary>
/// AES-256 (CBC) with the app's fixed key; a fresh IV is prepended to every message, and the whole is Base64.
/// It keeps local files from casual editing, nothing more.
/// </summary>
public class EncryptorImpl : Encryptor
{
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("city-builder local file key"));

    public string Encrypt(string plain)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
            byte[] all = new byte[aes.IV.Length + data.Length];
            aes.IV.CopyTo(all, 0);
            data.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }
    }

    public string Decrypt(string cipher)
    {
        byte[] all = Convert.FromBase64String(cipher);
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
        }
    }
}
