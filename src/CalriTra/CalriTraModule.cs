/*
 * Registers the mod with Everest, naming its settings, session and save data classes and exposing
 * them as typed statics through the instance that the constructor stores.
 */
using System;

namespace Celeste.Mod.CalriTra;

public class CalriTraModule : EverestModule {
    public static CalriTraModule Instance { get; private set; }

    public override Type SettingsType => typeof(CalriTraModuleSettings);
    /// <summary>
    /// Each of these casts needs the constructor to have run first, since Instance is null until
    /// then.
    /// </summary>
    public static CalriTraModuleSettings Settings => (CalriTraModuleSettings) Instance._Settings;

    public override Type SessionType => typeof(CalriTraModuleSession);
    public static CalriTraModuleSession Session => (CalriTraModuleSession) Instance._Session;

    public override Type SaveDataType => typeof(CalriTraModuleSaveData);
    public static CalriTraModuleSaveData SaveData => (CalriTraModuleSaveData) Instance._SaveData;

    public CalriTraModule() {
        Instance = this;
        Logger.SetLogLevel(nameof(CalriTraModule), LogLevel.Verbose);
    }
    #region Hooks

    public override void Load() {
    }

    public override void Unload() {
    }
    #endregion
}
