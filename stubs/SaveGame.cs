// Replacement for the Save Game Free library: each identifier a JSON file under Application.persistentDataPath.
using Newtonsoft.Json;
using UnityEngine;

namespace BayatGames.SaveGameFree {
    public static class SaveGame {
        static string PathOf(string identifier) => Path.Combine(Application.persistentDataPath, identifier);

        public static bool Exists(string identifier) => File.Exists(PathOf(identifier));

        /// <summary>
        /// Throws on a missing file; Save Game Free returns the default instead.
        /// </summary>
        public static T Load<T>(string identifier) => JsonConvert.DeserializeObject<T>(File.ReadAllText(PathOf(identifier)));

        public static void Save<T>(string identifier, T obj) {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(identifier), JsonConvert.SerializeObject(obj));
        }
    }
}
