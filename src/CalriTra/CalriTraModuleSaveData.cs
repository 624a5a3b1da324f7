/*
 * Declares no fields; the module names it as its save data type.
 */
namespace Celeste.Mod.CalriTra;

public class CalriTraModuleSaveData : EverestModuleSaveData {
}
