/*
 * Checks that Host.Start loads exactly one FenveToModule and one CalriTraModule, that each
 * module's static Instance is the object Host made, and that Settings, Session and SaveData have
 * the types each module declares.
 */
using System.Linq;
using Celeste.Mod.CalriTra;
using Celeste.Mod.FenveTo;
using Xunit;

// The stand-in game has static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModuleTests {
    [Fact]
    public void TheHostLoadsBothModulesWithTheSettingsSessionAndSaveDataTheyDeclare() {
        Host.Start();

        Assert.Same(FenveToModule.Instance, Host.Modules.OfType<FenveToModule>().Single());
        Assert.Same(CalriTraModule.Instance, Host.Modules.OfType<CalriTraModule>().Single());
        Assert.IsType<FenveToModuleSettings>(FenveToModule.Settings);
        Assert.IsType<FenveToModuleSession>(FenveToModule.Session);
        Assert.IsType<FenveToModuleSaveData>(FenveToModule.SaveData);
        Assert.IsType<CalriTraModuleSettings>(CalriTraModule.Settings);
        Assert.IsType<CalriTraModuleSession>(CalriTraModule.Session);
        Assert.IsType<CalriTraModuleSaveData>(CalriTraModule.SaveData);
    }
}
