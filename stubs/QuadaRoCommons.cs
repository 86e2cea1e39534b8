// Stands in for com.quadaro.commons, the maker's helpers for logging, XML serialization and
// encryption: only the members that BribeRo calls.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using log4net;
using log4net.Config;

namespace com.quadaro.commons
{
    public static class Log4NetHelper
    {
        private static readonly Assembly RepositoryAssembly = typeof(Log4NetHelper).Assembly;

        public static ILog LogInstance { get; } = getLogInstance(typeof(Log4NetHelper));

        public static ILog getLogInstance(Type type)
        {
            return LogManager.GetLogger(RepositoryAssembly, type);
        }

        // loads the log4net XML config folder/filename into the repository of these loggers
        public static void ConfigureFromFile(String folder, String filename)
        {
            XmlConfigurator.Configure(LogManager.GetRepository(RepositoryAssembly), new FileInfo(Path.Combine(folder, filename)));
        }
    }

    public static class ReflectionHelper
    {
        public static String SerializeObject(Object obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        // obj becomes an object of obj's type read from the text
        public static void DeserializeObject(ref Object obj, String text)
        {
            using (var reader = new StringReader(text))
            {
                obj = new XmlSerializer(obj.GetType()).Deserialize(reader);
            }
        }
    }

    // AES with a key built into the class; the random IV is kept before the cipher text, all in Base64
    public static class EncryptionHelper
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("QuadaRo Agent settings key"));

        public static String Encrypt(String text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static String Decrypt(String text)
        {
            var data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var ivLength = aes.BlockSize / 8;
                var iv = data.AsSpan(0, ivLength);
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), iv));
            }
        }
    }
}
