// Stands in for Monocle, the engine of Celeste, which is not to be had here.
// Only what the mod and the example call; it draws nothing and prints what it would draw.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;

namespace Monocle;

public static class Engine {
    public static int Width { get; set; }
    public static int Height { get; set; }
    public static float DeltaTime { get; set; }
    public static Scene Scene { get; set; }
    public static Matrix ScreenMatrix { get; set; } = Matrix.Identity;
}

public class Scene {
    public readonly List<Entity> Entities = new();
    public float TimeActive;
    public Tracker Tracker { get; }
    private readonly List<Entity> toAdd = new(), toRemove = new();

    public Scene() {
        Tracker = new Tracker(this);
    }

    public void Add(Entity entity) => toAdd.Add(entity);

    public void Remove(Entity entity) => toRemove.Add(entity);

    public void Update() {
        Entity[] added = toAdd.ToArray();
        toAdd.Clear();
        Entities.AddRange(added);
        foreach (Entity entity in added)
            entity.Added(this);
        foreach (Entity entity in added)
            entity.Awake(this);
        foreach (Entity entity in Entities.ToArray())
            entity.Update();
        TimeActive += Engine.DeltaTime;
        while (toRemove.Count > 0) {
            Entity entity = toRemove[0];
            toRemove.RemoveAt(0);
            if (Entities.Remove(entity))
                entity.Removed(this);
        }
    }

    public void Render() {
        foreach (Entity entity in Entities.OrderByDescending(e => e.Depth))
            entity.Render();
    }
}

public class Tracker {
    private readonly Scene scene;

    public Tracker(Scene scene) {
        this.scene = scene;
    }

    /// <summary>
    /// This finds the first entity of type T whether or not the type is tracked, unlike Monocle's
    /// Tracker, which throws for a type not marked Tracked.
    /// </summary>
    public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}

public class Entity {
    public Vector2 Position;
    public int Depth { get; set; }
    public bool Collidable { get; set; } = true;
    public Scene Scene { get; private set; }
    private readonly List<Component> components = new();

    public Entity(Vector2 position) {
        Position = position;
    }

    public Entity() : this(Vector2.Zero) { }

    // The stand-in draws every entity on one layer.
    public void AddTag(int tag) { }

    public T SceneAs<T>() where T : Scene => Scene as T;

    public void Add(Component component) {
        components.Add(component);
        component.Entity = this;
    }

    public void Remove(Component component) {
        components.Remove(component);
        component.Entity = null;
    }

    public void RemoveSelf() => Scene?.Remove(this);

    public virtual void Added(Scene scene) => Scene = scene;

    public virtual void Awake(Scene scene) { }

    public virtual void Removed(Scene scene) => Scene = null;

    public virtual void Update() {
        foreach (Component component in components.ToArray())
            if (component.Active && component.Entity == this)
                component.Update();
    }

    public virtual void Render() {
        foreach (Component component in components.ToArray())
            if (component.Visible)
                component.Render();
    }
}

public class Component {
    public Entity Entity;
    public bool Active, Visible;

    public Component(bool active, bool visible) {
        Active = active;
        Visible = visible;
    }

    public void RemoveSelf() => Entity?.Remove(this);

    public virtual void Update() { }

    public virtual void Render() { }
}

/// <summary>
/// A yielded float waits that many seconds and anything else waits one frame; unlike Monocle's
/// Coroutine, a yielded IEnumerator is not run here as a nested routine.
/// </summary>
public class Coroutine : Component {
    private readonly IEnumerator routine;
    private float wait;

    public Coroutine(IEnumerator functionCall) : base(true, false) {
        routine = functionCall;
    }

    public override void Update() {
        wait -= Engine.DeltaTime;
        if (wait > 0f)
            return;
        if (!routine.MoveNext())
            RemoveSelf();
        else if (routine.Current is float seconds)
            wait = seconds;
    }
}

public class Tween : Component {
    public enum TweenMode { Oneshot }

    public float Percent, Eased;
    private readonly float duration;
    private readonly Ease.Easer easer;
    private readonly Action<Tween> onUpdate;
    private float time;

    private Tween(float duration, Ease.Easer easer, Action<Tween> onUpdate) : base(true, false) {
        this.duration = duration;
        this.easer = easer;
        this.onUpdate = onUpdate;
    }

    public static Tween Set(Entity entity, TweenMode tweenMode, float duration, Ease.Easer easer, Action<Tween> onUpdate) {
        Tween tween = new(duration, easer, onUpdate);
        entity.Add(tween);
        return tween;
    }

    public override void Update() {
        time += Engine.DeltaTime;
        Percent = Math.Min(time / duration, 1f);
        Eased = easer(Percent);
        onUpdate(this);
        if (Percent >= 1f)
            RemoveSelf();
    }
}

public class Alarm : Component {
    public enum AlarmMode { Looping }

    private readonly float duration;
    private readonly Action onComplete;
    private float time;

    private Alarm(float duration, Action onComplete) : base(true, false) {
        this.duration = duration;
        this.onComplete = onComplete;
    }

    public static Alarm Set(Entity entity, float duration, Action onComplete, AlarmMode alarmMode) {
        Alarm alarm = new(duration, onComplete);
        entity.Add(alarm);
        return alarm;
    }

    public override void Update() {
        time += Engine.DeltaTime;
        if (time >= duration) {
            time -= duration;
            onComplete();
        }
    }
}

public class Wiggler : Component {
    public float Counter;
    private readonly float duration, frequency;
    private readonly Action<float> onChange;
    private float time;

    private Wiggler(float duration, float frequency, Action<float> onChange) : base(false, false) {
        this.duration = duration;
        this.frequency = frequency;
        this.onChange = onChange;
    }

    public static Wiggler Create(float duration, float frequency, Action<float> onChange) => new(duration, frequency, onChange);

    public void Start() {
        time = 0f;
        Counter = 1f;
        Active = true;
    }

    public override void Update() {
        time += Engine.DeltaTime;
        Counter = Math.Max(1f - time / duration, 0f);
        onChange(MathF.Sin(time * frequency * MathF.Tau) * Counter);
        Active = Counter > 0f;
    }
}

public static class Ease {
    public delegate float Easer(float t);

    public static readonly Easer Linear = t => t;
    public static readonly Easer SineOut = t => MathF.Sin(t * MathF.PI / 2f);
    public static readonly Easer SineInOut = t => (1f - MathF.Cos(t * MathF.PI)) / 2f;
    public static readonly Easer CubeOut = t => 1f - MathF.Pow(1f - t, 3f);
    public static readonly Easer CubeInOut = t => t < 0.5f ? 4f * t * t * t : 1f - MathF.Pow(2f - 2f * t, 3f) / 2f;
    public static readonly Easer ExpoOut = t => t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
}

public static class Calc {
    public static Random Random = new();
    private static readonly Stack<Random> randomStack = new();

    public static void PushRandom(int seed) {
        randomStack.Push(Random);
        Random = new Random(seed);
    }

    public static void PopRandom() => Random = randomStack.Pop();

    public static float Range(this Random random, float min, float max) => min + random.NextSingle() * (max - min);

    public static int Range(this Random random, int min, int max) => random.Next(min, max);

    public static float NextAngle(this Random random) => random.NextSingle() * MathF.Tau;

    public static void Shuffle<T>(this List<T> list) => Random.Shuffle(CollectionsMarshal.AsSpan(list));

    public static float Approach(float value, float target, float maxMove) =>
        value > target ? Math.Max(value - maxMove, target) : Math.Min(value + maxMove, target);

    public static Vector2 Approach(Vector2 value, Vector2 target, float maxMove) =>
        Vector2.Distance(value, target) <= maxMove ? target : value + Vector2.Normalize(target - value) * maxMove;

    public static float LerpClamp(float value1, float value2, float lerp) => MathHelper.Lerp(value1, value2, MathHelper.Clamp(lerp, 0f, 1f));

    public static float ClampedMap(float value, float min, float max, float newMin, float newMax) =>
        LerpClamp(newMin, newMax, (value - min) / (max - min));

    public static Vector2 AngleToVector(float angleRadians, float length) =>
        new(MathF.Cos(angleRadians) * length, MathF.Sin(angleRadians) * length);

    public static Color HexToColor(string hex) {
        int rgb = Convert.ToInt32(hex, 16);
        return new Color((rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255);
    }

    public static float Max(float a, float b) => Math.Max(a, b);
}

public static class Draw {
    public static void Rect(float x, float y, float width, float height, Color color) { }

    public static void Rect(Vector2 position, float width, float height, Color color) { }
}

// A texture of an atlas (AtlasPath set) or a part of one (AtlasPath null); drawing prints the former.
public class MTexture {
    public string AtlasPath;
    public int Width, Height;

    public MTexture(string atlasPath, int width, int height) {
        AtlasPath = atlasPath;
        Width = width;
        Height = height;
    }

    public MTexture GetSubtexture(int x, int y, int width, int height) => new(null, width, height);

    public void Draw(Vector2 position, Vector2 origin, Color color, Vector2 scale, float rotation) {
        if (AtlasPath != null)
            Console.WriteLine($"draw {AtlasPath} at {position.X:0.#},{position.Y:0.#}");
    }

    public void Draw(Vector2 position, Vector2 origin, Color color, float scale) => Draw(position, origin, color, Vector2.One * scale, 0f);

    public void Draw(Vector2 position, Vector2 origin, Color color) => Draw(position, origin, color, 1f);

    public void Draw(Vector2 position) => Draw(position, Vector2.Zero, Color.White);

    public void DrawCentered(Vector2 position, Color color, Vector2 scale) => Draw(position, new Vector2(Width, Height) / 2f, color, scale, 0f);

    public void DrawCentered(Vector2 position, Color color, float scale, float rotation) =>
        Draw(position, new Vector2(Width, Height) / 2f, color, Vector2.One * scale, rotation);

    public void DrawCentered(Vector2 position) => DrawCentered(position, Color.White, Vector2.One);
}

// Takes each texture's size from the PNG at the asked path below its folder.
public class Atlas {
    private readonly string directory;
    private readonly Dictionary<string, MTexture> textures = new();

    public Atlas(string directory) {
        this.directory = directory;
    }

    public MTexture this[string id] {
        get {
            if (textures.TryGetValue(id, out MTexture texture))
                return texture;
            string file = Path.Combine(directory, id + ".png");
            if (!File.Exists(file))
                throw new KeyNotFoundException($"No texture '{id}' in atlas {directory}");
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
                stream.ReadExactly(header);
            return textures[id] = new MTexture(id, BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)));
        }
    }
}

public class Image : Component {
    public MTexture Texture;
    public Vector2 Position, Origin, Scale = Vector2.One;
    public Color Color = Color.White;

    public Image(MTexture texture) : base(false, true) {
        Texture = texture;
    }

    public float X { get => Position.X; set => Position.X = value; }
    public float Y { get => Position.Y; set => Position.Y = value; }
    public float Height => Texture.Height;

    public Image CenterOrigin() {
        Origin = new Vector2(Texture.Width, Texture.Height) / 2f;
        return this;
    }

    public override void Render() => Texture.Draw(Entity.Position + Position, Origin, Color, Scale, 0f);
}

/// <summary>
/// State is a plain field here, so setting it runs none of the end or begin callbacks that
/// Monocle's StateMachine calls on a change of state.
/// </summary>
public class StateMachine {
    public int State;
}

/// <summary>
/// Pressed is whatever the host passed for the frame, with no buffer and no check that the button
/// was up the frame before. Monocle's VirtualButton reports Pressed only on the frame a press
/// starts or within its buffer.
/// </summary>
public class VirtualButton {
    public bool Pressed { get; private set; }

    // The host's input for this frame.
    public void Update(bool pressed) => Pressed = pressed;

    public void ConsumePress() => Pressed = false;
}

public class VirtualJoystick {
    public Vector2 Value, PreviousValue;

    // The host's input for this frame; the last one becomes PreviousValue.
    public void Update(Vector2 value) {
        PreviousValue = Value;
        Value = value;
    }
}
