// Stand-in for Unity Mod Manager, the host program that loads the mod: only what the mod and the example call.
using System;
using System.IO;
using System.Xml.Serialization;

namespace UnityModManagerNet
{
    public class UnityModManager
    {
        /// <summary>
        /// The mod's manifest, Info.json
        /// </summary>
        public class ModInfo
        {
            public string Id { get; set; }
            public string EntryMethod { get; set; }
            public string AssemblyName { get; set; }
        }

        public class ModEntry
        {
            public readonly ModInfo Info;
            public readonly string Path;
            public readonly ModLogger Logger;
            public Func<ModEntry, bool, bool> OnToggle;
            public Action<ModEntry> OnGUI;
            public Action<ModEntry> OnSaveGUI;

            public ModEntry(ModInfo info, string path)
            {
                Info = info;
                Path = path;
                Logger = new ModLogger(info.Id);
            }

            public class ModLogger
            {
                private readonly string id;

                public ModLogger(string id)
                {
                    this.id = id;
                }

                public void Log(string str)
                {
                    Console.WriteLine("[" + id + "] " + str);
                }
            }
        }

        /// <summary>
        /// Settings kept as XML in Settings.xml in the mod folder
        /// </summary>
        public class ModSettings
        {
            public virtual void Save(ModEntry modEntry)
            {
                Save(this, modEntry);
            }

            public static void Save<T>(T data, ModEntry modEntry) where T : ModSettings, new()
            {
                using (var writer = new StreamWriter(FileOf(modEntry)))
                {
                    new XmlSerializer(typeof(T)).Serialize(writer, data);
                }
            }

            public static T Load<T>(ModEntry modEntry) where T : ModSettings, new()
            {
                // A missing file gives fresh defaults, as in Unity Mod Manager; a file that cannot
                // be parsed throws here, whereas Unity Mod Manager logs the error and returns
                // fresh defaults.
                if (!File.Exists(FileOf(modEntry)))
                    return new T();
                using (var reader = File.OpenRead(FileOf(modEntry)))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }

            private static string FileOf(ModEntry modEntry)
            {
                return System.IO.Path.Combine(modEntry.Path, "Settings.xml");
            }
        }
    }
}
