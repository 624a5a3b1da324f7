/*
 * Declares no fields; the module names it as its session type.
 */
namespace Celeste.Mod.CalriTra;

public class CalriTraModuleSession : EverestModuleSession {
}
