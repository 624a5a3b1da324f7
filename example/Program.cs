// The start: plays the host's part (Everest and Celeste) for the mod, and no more.
// Usage: dotnet run --project example -- STEP...  (steps as in the README)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Celeste;
using Celeste.Mod;
using Celeste.Mod.CalriTra;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

// The command-line arguments are the steps. After they run, End unloads the modules and prints the
// flags, the player's state and the entities left.
Host.Play(args);
Host.End();

/// <summary>
/// Every method and the tests share this static state. Start fills Modules, Enter sets Level and
/// Player, and Step, Frame and End read them, so Start and Enter must run before any step.
/// </summary>
public static class Host {
    public static List<EverestModule> Modules;
    public static Level Level;
    public static Player Player;

    // Sets up the game and loads every EverestModule of the mod's assembly, as Everest does.
    public static void Start() {
        Engine.Width = 1920;
        Engine.Height = 1080;
        Engine.DeltaTime = 1f / 60f;
        string atlases = Path.Combine(AppContext.BaseDirectory, "Graphics", "Atlases");
        GFX.Game = new Atlas(Path.Combine(atlases, "Gameplay"));
        GFX.Gui = new Atlas(Path.Combine(atlases, "Gui"));
        Modules = [];
        foreach (Type type in typeof(CalriTraModule).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(EverestModule)))) {
            EverestModule module = (EverestModule) Activator.CreateInstance(type);
            // Settings, session and save data are built from the types each module names and are
            // set before Load, so Load can already use them.
            module._Settings = (EverestModuleSettings) Activator.CreateInstance(module.SettingsType);
            module._Session = (EverestModuleSession) Activator.CreateInstance(module.SessionType);
            module._SaveData = (EverestModuleSaveData) Activator.CreateInstance(module.SaveDataType);
            module.Load();
            Modules.Add(module);
            Console.WriteLine($"loaded {type.Name}");
        }
    }

    // A level with one room, whose top-left is not the origin, and a player in it.
    public static void Enter() {
        // The room spans 640..960 across and 360..544 down, so the player at (680,520) starts
        // inside it.
        Engine.Scene = Level = new Level { Session = new Session(), Bounds = new Rectangle(640, 360, 320, 184) };
        Level.Add(Player = new Player(new Vector2(680, 520)));
        // Add only queues, so this update is what puts the player into Level.Entities before the
        // first step.
        Level.Update();
    }

    public static void Play(params string[] steps) {
        Start();
        Enter();
        foreach (string step in steps)
            Step(step);
    }

    public static void Step(string step) {
        Console.WriteLine($"> {step}");
        // A placing step reads as name@x,y or name@x,y,w,h; with two numbers Width and Height stay
        // 0. For example, "solid@176,56,24,24" gives Position (176,56) and a 24 by 24 size, and
        // the room's top-left moves it to (816,416).
        if (step.Contains('@')) {
            float[] numbers = step[(step.IndexOf('@') + 1)..].Split(',').Select(float.Parse).ToArray();
            EntityData data = new() { Position = new Vector2(numbers[0], numbers[1]) };
            if (numbers.Length == 4)
                (data.Width, data.Height) = ((int) numbers[2], (int) numbers[3]);
            // The entity only joins the level on the next update, so a wait or input step must
            // follow before it acts.
            Level.Add(Place(step[..step.IndexOf('@')], data, new Vector2(Level.Bounds.Left, Level.Bounds.Top)));
        }
        else if (step.StartsWith("wait:")) {
            // Seconds become frames at 60 per second: "wait:2.5" runs 150 frames, "wait:0.02"
            // rounds 1.2 down to one frame, and "wait:0" runs none.
            for (int frames = (int) MathF.Round(float.Parse(step[5..]) * 60f); frames > 0; frames--)
                Frame(Vector2.Zero, null);
        }
        else if (step is "left" or "right")
            Frame(new Vector2(step == "left" ? -1f : 1f, 0f), null);
        else
            Frame(Vector2.Zero, step);
        // Drawing happens once per step, after all its frames, so a wait prints only its last
        // frame.
        Level.Render();
    }

    public static Entity Place(string name, EntityData data, Vector2 offset) {
        switch (name) {
            case "solid":
                return new Solid(data.Position + offset, data.Width, data.Height);
            case "fallingBlock":
                return new FallingBlock(data, offset);
            case "refill":
                return new Refill(data, offset);
        }
        // Other names go to the mod class whose CustomEntity IDs contain them. First throws when
        // no class matches, and the class needs an (EntityData, Vector2) constructor.
        Type type = typeof(CalriTraModule).Assembly.GetTypes().First(t => t.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(name) == true);
        return (Entity) Activator.CreateInstance(type, data, offset);
    }

    // One frame: the host's input, then the level's update.
    public static void Frame(Vector2 aim, string button) {
        // Every input is set on every frame, so a button is pressed only on the frame its step
        // names, and Aim's PreviousValue is the aim of the frame before.
        Input.Aim.Update(aim);
        Input.Dash.Update(button == "dash");
        Input.Jump.Update(button == "jump");
        Input.MenuConfirm.Update(button == "confirm");
        Input.Grab.Update(button == "grab");
        Input.Talk.Update(button == "talk");
        Level.Update();
    }

    public static void End() {
        foreach (EverestModule module in Modules)
            module.Unload();
        Console.WriteLine("unloaded " + string.Join(", ", Modules.Select(m => m.GetType().Name)));
        Console.WriteLine("flags: " + string.Join(", ", Level.Session.Flags));
        Console.WriteLine($"player state: {Player.StateMachine.State}");
        Console.WriteLine("entities: " + string.Join(", ", Level.Entities.Select(e => e.GetType().Name)));
    }
}
