// Stands in for the asset-store SaveGameFree: objects saved to and loaded from XML files under persistentDataPath.
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace SaveGameFree {
    public static class Saver {
        private static string mySavingPath;

        // The folder of the save files, made by InitializeDefault
        public static string MySavingPath {
            get {
                if (mySavingPath == null) InitializeDefault();
                return mySavingPath;
            }
        }

        public static void InitializeDefault () {
            mySavingPath = Path.Combine(Application.persistentDataPath, "saves");
            Directory.CreateDirectory(mySavingPath);
        }

        // Writes _obj to <MySavingPath>/<_identifier>.sav
        public static void Save<T> (T _obj, string _identifier) {
            Directory.CreateDirectory(MySavingPath);
            using (FileStream stream = File.Create(FilePath(_identifier))) {
                new XmlSerializer(typeof(T)).Serialize(stream, _obj);
            }
        }

        // Reads <MySavingPath>/<_identifier>.sav; default when there is no such file
        public static T Load<T> (string _identifier) {
            string path = FilePath(_identifier);
            if (!File.Exists(path)) return default(T);
            using (FileStream stream = File.OpenRead(path)) {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static string FilePath (string _identifier) {
            return Path.Combine(MySavingPath, _identifier + ".sav");
        }
    }
}
