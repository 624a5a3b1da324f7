// Stands in for Everest, the mod loader of Celeste, which is not to be had here.
// Only what the mod and the example call.
using System;
using System.Collections.Generic;

namespace Celeste.Mod {
    public enum LogLevel { Verbose, Info }

    public static class Logger {
        private static readonly Dictionary<string, LogLevel> levels = new();

        public static void SetLogLevel(string tag, LogLevel level) => levels[tag] = level;

        public static void Log(LogLevel level, string tag, string message) {
            if (!levels.TryGetValue(tag, out LogLevel least) || level >= least)
                Console.WriteLine($"[{tag}] {message}");
        }
    }

    public class EverestModuleSettings { }

    public class EverestModuleSession { }

    public class EverestModuleSaveData { }

    public abstract class EverestModule {
        public abstract Type SettingsType { get; }
        public abstract Type SessionType { get; }
        public abstract Type SaveDataType { get; }
        public EverestModuleSettings _Settings { get; set; }
        public EverestModuleSession _Session { get; set; }
        public EverestModuleSaveData _SaveData { get; set; }

        public abstract void Load();

        public abstract void Unload();
    }
}

namespace Celeste.Mod.Entities {
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEntityAttribute : Attribute {
        public string[] IDs;

        public CustomEntityAttribute(params string[] ids) {
            IDs = ids;
        }
    }
}

namespace Celeste.Mod.UI {
    /// <summary>
    /// BeginRender and EndRender do nothing here, whereas Everest's begin and end the sprite batch
    /// that sub-HUD drawing goes through.
    /// </summary>
    public static class SubHudRenderer {
        public static bool DrawToBuffer;

        public static void BeginRender() { }

        public static void EndRender() { }
    }
}
