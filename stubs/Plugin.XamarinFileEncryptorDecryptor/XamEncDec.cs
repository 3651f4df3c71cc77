// Stand-in for Plugin.XamarinFileEncryptorDecryptor: "XED1" + salt + IV + AES-256-CBC, key by PBKDF2-HMAC-SHA256.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Plugin.XamarinFileEncryptorDecryptor
{
    public static class XamEncDec
    {
        static readonly byte[] Magic = Encoding.ASCII.GetBytes("XED1");

        public static byte[] EncryptFile(byte[] plain, string password)
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            using (var aes = Aes.Create())
            {
                aes.Key = Key(password, salt);
                aes.GenerateIV();
                using (var enc = aes.CreateEncryptor())
                    return Magic.Concat(salt).Concat(aes.IV).Concat(enc.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
            }
        }

        public static Task<bool> DecryptFileAsNewFile(bool overwrite, string folder, string subfolder, string fileName, string password, string newFileName)
        {
            return Task.Run(() =>
            {
                string temp = null;
                try
                {
                    var target = Path.Combine(folder, subfolder, newFileName);
                    temp = target + ".part";
                    if (!overwrite && File.Exists(target))
                        return false;
                    using (var input = File.OpenRead(Path.Combine(folder, subfolder, fileName)))
                    using (var aes = Aes.Create())
                    {
                        var head = new byte[36];
                        if (input.Read(head, 0, 36) != 36 || !head.Take(4).SequenceEqual(Magic))
                            return false;
                        aes.Key = Key(password, head.Skip(4).Take(16).ToArray());
                        aes.IV = head.Skip(20).ToArray();
                        using (var output = File.Create(temp))
                        using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                            crypto.CopyTo(output);
                    }
                    File.Delete(target);
                    File.Move(temp, target);
                    return true;
                }
                catch (Exception)
                {
                    if (temp != null && File.Exists(temp))
                        File.Delete(temp);
                    return false;
                }
            });
        }

        static byte[] Key(string password, byte[] salt)
        {
            using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(password)))
            {
                var u = h.ComputeHash(salt.Concat(new byte[] { 0, 0, 0, 1 }).ToArray());
                var key = (byte[])u.Clone();
                for (var i = 1; i < 10000; i++)
                {
                    u = h.ComputeHash(u);
                    for (var j = 0; j < key.Length; j++)
                        key[j] ^= u[j];
                }
                return key;
            }
        }
    }
}
