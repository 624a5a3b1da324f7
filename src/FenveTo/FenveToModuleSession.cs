/*
 * Adds no members; FenveToModule returns this type as its SessionType.
 */
namespace Celeste.Mod.FenveTo;

public class FenveToModuleSession : EverestModuleSession {
   
}
