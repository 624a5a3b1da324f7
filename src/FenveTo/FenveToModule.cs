/*
 * Defines the mod's Everest module, naming its settings, session and save-data types and exposing
 * each through a static property that casts the matching stored instance from the base class.
 */
using System;

namespace Celeste.Mod.FenveTo;

public class FenveToModule : EverestModule {
    public static FenveToModule Instance { get; private set; }

    public override Type SettingsType => typeof(FenveToModuleSettings);
    public static FenveToModuleSettings Settings => (FenveToModuleSettings) Instance._Settings;

    public override Type SessionType => typeof(FenveToModuleSession);
    public static FenveToModuleSession Session => (FenveToModuleSession) Instance._Session;

    public override Type SaveDataType => typeof(FenveToModuleSaveData);
    public static FenveToModuleSaveData SaveData => (FenveToModuleSaveData) Instance._SaveData;

    public FenveToModule() {
        // Instance has to be set here, since the static Settings, Session and SaveData properties
        // all read through it.
        Instance = this;
        Logger.SetLogLevel(nameof(FenveToModule), LogLevel.Info);
    }

    public override void Load() {
    }

    public override void Unload() {
    }
}
