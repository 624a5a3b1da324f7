/*
 * Adds no members; FenveToModule returns this type as its SaveDataType.
 */
namespace Celeste.Mod.FenveTo;

public class FenveToModuleSaveData : EverestModuleSaveData {
   
}
