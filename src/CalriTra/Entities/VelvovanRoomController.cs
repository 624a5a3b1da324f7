using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using System.Collections;
using System.Linq;

namespace Celeste.Mod.CalriTra.Entities;

[CustomEntity("CalriTra/VelvovanRoomController")]
public class VelvovanRoomController : Entity
{
	private bool hasBeaten;

	public VelvovanRoomController(EntityData data, Vector2 offset) : base(data.Position + offset) { }

	/// <summary>
	/// Tile coordinates inside the room, e.g. world 896,416 in a room at 640,360 gives 32,7.
	/// </summary>
	private Vector2 GetTile(Vector2 worldPos) {
		Level level = Scene as Level;
		return (worldPos - new Vector2(level.Bounds.Left, level.Bounds.Top)) / 8;
	}

	private IEnumerator WinRoutine() {
		// The second flag follows 3.5 seconds after the solved flag.
		yield return 3.5f;

		(Scene as Level).Session.SetFlag("valderen-unionize", true);
	}

	public override void Update() {
		base.Update();
		// Once solved, the checks stop, so the flags and the coroutine happen once.
		if (hasBeaten)
			return;

		// win if all these conditions are true
		bool[] conditionsMet = new bool[] {
			false, // solid at 32,7
			false, // solid at 35,7
			false, // solid at 35,10
			true,  // no collidable refill
			true,  // all falling blocks are at y=12
		};

		foreach (Entity e in Scene.Entities) {
			Vector2 pos = GetTile(e.Position);

			// Only 24-pixel squares count; those at tile x 30 or less are shifted right by 10s,
			// e.g. x 12 or 22 becomes 32.
			if (e is Solid solid && (int)solid.Width == 24 && (int)solid.Height == 24) {
				// normalize the x pos if theyre in the wrong area
				if (pos.X > 30)
					continue;
				while (pos.X < 30)
					pos.X += 10;

				if (pos.Equals(new Vector2(32, 7)))
					conditionsMet[0] = true;
				else if (pos.Equals(new Vector2(35, 7)))
					conditionsMet[1] = true;
				else if (pos.Equals(new Vector2(35, 10)))
					conditionsMet[2] = true;
			}
			else if (e is Refill refill) {
				// once theres a refill, always an condition fail
				if (refill.Collidable)
					conditionsMet[3] = false;
			}
			else if (e is FallingBlock) {
				// Falling blocks count by whole tile row, so any y from 12 to just under 13
				// passes.
				if ((int)pos.Y != 12)
					conditionsMet[4] = false;
			}
		}

		string debug = conditionsMet[0].ToString();
		for (int i = 1; i < conditionsMet.Length; ++i) {
			debug += ", " + conditionsMet[i].ToString();
		}
		Logger.Log(LogLevel.Info, "valderen", debug);
		if (conditionsMet.All(x => x == true)) {
			hasBeaten = true;
			(Scene as Level).Session.SetFlag("valderen_solved", true);

			Add(new Coroutine(WinRoutine()));
		}
	}
}
