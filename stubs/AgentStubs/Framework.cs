// Stand-in for the maker's framework, common and settings libraries, which cannot be had here:
// XML settings files, logging to standard error, and a symmetric cipher for stored credentials.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace PRIRONOR.Framework.Configuration
{
    public static class ConfigManager
    {
        /// <summary>Reads a settings file written by WriteConfig; a file not written yet reads as a new T.</summary>
        public static T ReadConfig<T>(string file) where T : new()
        {
            if (!File.Exists(file))
                return new T();
            using (FileStream stream = File.OpenRead(file))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        public static void WriteConfig<T>(string file, T settings)
        {
            using (FileStream stream = File.Create(file))
                new XmlSerializer(typeof(T)).Serialize(stream, settings);
        }
    }
}

namespace PRIRONOR.Framework.LogManager
{
    public enum LogLevel
    {
        Debug,
        Error
    }

    public static class MTLogger
    {
        public static void WriteLog(string message, LogLevel level)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, level, message);
        }

        public static void WriteLog(string message, Exception exception, LogLevel level)
        {
            WriteLog(message + " (" + exception.GetType().Name + ": " + exception.Message + ")", level);
        }
    }
}

namespace PRIRONOR.Common.Encrypt
{
    /// <summary>AES with the MD5 of the key as its key; the random IV leads the Base64 text.</summary>
    public static class EncryptManager
    {
        public static string Encrypt(string text, string key)
        {
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(string text, string key)
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = CreateAes(key))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (MD5 md5 = MD5.Create())
                aes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            return aes;
        }
    }
}

namespace PRIRONOR.Common.AgentParams
{
    /// <summary>The SqlServer database settings file.</summary>
    public class SqlServerSettings
    {
        public string Name { get; set; }
        public bool Used { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Enctypt { get; set; }
        public string MD5Key { get; set; } = "ReceiveTrade.SqlServer";
    }
}
