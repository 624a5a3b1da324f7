// Stands in for Celeste, the game, which is not to be had here.
// Only what the mod and the example call; it draws nothing and prints what it would draw or play.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Monocle;

namespace Celeste;

public static class GFX {
    public static Atlas Game, Gui;

    public static void DrawVertices(Matrix matrix, VertexPositionColor[] vertices, int vertexCount) { }
}

public static class ActiveFont {
    public static void DrawOutline(string text, Vector2 position, Vector2 justify, Vector2 scale, Color color, float stroke, Color strokeColor) =>
        Console.WriteLine($"text \"{text}\" at {position.X:0.#},{position.Y:0.#}");

    public static void DrawEdgeOutline(string text, Vector2 position, Vector2 justify, Vector2 scale, Color color, float edgeDepth, Color edgeColor, float stroke, Color strokeColor) =>
        DrawOutline(text, position, justify, scale, color, stroke, strokeColor);
}

public static class Audio {
    public static void Play(string path) => Console.WriteLine($"sound {path}");
}

public static class TagsExt {
    public static int SubHUD = 1;
}

public static class Input {
    public static VirtualJoystick Aim = new();
    public static VirtualButton Dash = new(), Jump = new(), MenuConfirm = new(), Grab = new(), Talk = new();
}

public class EntityData {
    public Vector2 Position;
    public int Width, Height;
}

public class Session {
    public HashSet<string> Flags = new();

    public void SetFlag(string flag, bool setTo = true) {
        if (setTo)
            Flags.Add(flag);
        else
            Flags.Remove(flag);
    }

    public bool GetFlag(string flag) => Flags.Contains(flag);
}

/// <summary>
/// Bounds is a plain field that the host sets here, whereas Celeste's Level takes it from the
/// session's current room.
/// </summary>
public class Level : Scene {
    public Session Session;
    public Rectangle Bounds;
}

public class Player : Entity {
    public const int StNormal = 0;
    public const int StFrozen = 11;
    public StateMachine StateMachine = new();

    public Player(Vector2 position) : base(position) { }
}

public class Solid : Entity {
    public float Width, Height;

    public Solid(Vector2 position, float width, float height) : base(position) {
        Width = width;
        Height = height;
    }
}

public class SeekerBarrier : Solid {
    public SeekerBarrier(Vector2 position, float width, float height) : base(position, width, height) { }
}

public class FallingBlock : Solid {
    public FallingBlock(EntityData data, Vector2 offset) : base(data.Position + offset, data.Width, data.Height) { }
}

public class Refill : Entity {
    public Refill(EntityData data, Vector2 offset) : base(data.Position + offset) { }
}

// Runs for its Duration, then calls onComplete; draws nothing.
public class HeartWipe : Entity {
    public float Duration;
    private readonly Action onComplete;
    private float time;

    public HeartWipe(Scene scene, bool wipeIn, Action onComplete) {
        this.onComplete = onComplete;
        scene.Add(this);
    }

    public override void Update() {
        time += Engine.DeltaTime;
        if (time >= Duration) {
            onComplete();
            RemoveSelf();
        }
    }
}
