/*
 * Declares no fields; the module names it as its settings type.
 */
namespace Celeste.Mod.CalriTra;

public class CalriTraModuleSettings : EverestModuleSettings {
}
