/*
 * Adds no members; FenveToModule returns this type as its SettingsType.
 */
namespace Celeste.Mod.FenveTo;

public class FenveToModuleSettings : EverestModuleSettings {
   
}
