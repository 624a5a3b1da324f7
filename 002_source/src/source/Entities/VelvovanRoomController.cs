using System.Collections;
using System.Linq;
using Celeste.Mod.Entities;
using Monocle;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.CalriTra.Entities;

[CustomEntity("CalriTra/VelvovanRoomController")]
public class VelvovanRoomController : Entity {

    bool hasBeaten = false;

    public VelvovanRoomController(EntityData data, Vector2 offset) : base(data.Position + offset) {

    }

    private Vector2 GetTile(Vector2 worldPos) {
        var level = Scene as Level;
        Vector2 roomPos = worldPos - new Vector2(level.Bounds.Left, level.Bounds.Top);
        return roomPos / 8;
    }

    private IEnumerator WinRoutine() {
        yield return 3.5f;
        (Scene as Level).Session.SetFlag("valderen-unionize");
    }


    public override void Update() {
        base.Update();
        if (hasBeaten) return;
        bool[] tripleOn = {false, false, false, true, true};
        foreach (Entity e in Scene.Entities) {
            Vector2 tile = GetTile(e.Position);
            if (e is Solid && (int)e.Width == 24 && (int)e.Height == 24) {
                if (tile.X > 30)
                    continue;
                while (tile.X < 30)
                    tile.X += 10;
                if (tile.Equals(new Vector2(32, 7)))
                    tripleOn[0] = true;
                else if (tile.Equals(new Vector2(35, 7)))
                    tripleOn[1] = true;
                else if (tile.Equals(new Vector2(35, 10)))
                    tripleOn[2] = true;
            }
            else if (e is Refill r) {
                if (r.Collidable)
                    tripleOn[3] = false;
            }
            else if (e is FallingBlock) {
                if ((int)tile.Y != 12) {
                    tripleOn[4] = false;
                }
            }
        }
        string debug = tripleOn[0].ToString();
        for (int i = 1; i < tripleOn.Length; ++i) {
            debug += ", " + tripleOn[i].ToString();
        }
        Logger.Log(LogLevel.Info, "valderen", debug);
        if (tripleOn.All(x => x)) {
            hasBeaten = true;
            (Scene as Level).Session.SetFlag("valderen_solved");
            Add(new Coroutine(WinRoutine()));
        }
    }
    
}
