/*
 * Saves an object as encrypted serialized text and restores it into an existing instance. Reading
 * reverses the store steps: decrypt with EncryptionHelper, then deserialize with ReflectionHelper.
 */
using System;
using System.Linq;
using System.IO;

using com.quadaro.commons;

namespace BribeRo.commonutils
{
    public class PersistanceUtility
    {
        public static void StoreObject(Object obj, String filename)
        {
            var serializedObject = ReflectionHelper.SerializeObject(obj);
            var encryptedObject = EncryptionHelper.Encrypt(serializedObject);
            // Overwrites any existing file, and the target directory must already exist.
            System.IO.File.WriteAllText(filename, encryptedObject);
        }

        public static void ReadObject(ref Object obj, String filename)
        {
            // The caller must supply a non-null instance for DeserializeObject to fill through
            // ref; a missing file throws FileNotFoundException.
            if (obj == null)
            {
                throw new NullReferenceException("object to be read into it is null");
            }
            else if (File.Exists(filename))
            {
                var encryptedObject = File.ReadAllText(filename);
                var serializedObject = EncryptionHelper.Decrypt(encryptedObject);
                ReflectionHelper.DeserializeObject(ref obj, serializedObject);
            }
            else
            {
                throw new FileNotFoundException("Could not read object from file " + filename + ". File doesn't exist.");
            }
        }
    }
}
