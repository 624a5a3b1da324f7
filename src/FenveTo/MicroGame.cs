/*
 * A full-screen pick-one minigame drawn on the sub-HUD layer. On wake it freezes the player and
 * spawns a Jak companion entity, which plays an intro, slides in the choice row and runs a
 * five-second fuse timer. The constructor builds a drifting triangle backdrop and draws three
 * distinct choice images from a shuffled list, marking one as correct, with the random state
 * seeded from scene time. Update moves the backdrop, positions the choices and the cursor, and
 * reads left/right taps and a confirm press. A confirm starts Jak's win or lose sequence; the lose
 * and timeout sequences remove both entities, and Removed unfreezes the player and removes the
 * barrier.
 */
using Monocle;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Celeste.Mod.Entities;
using Celeste.Mod.UI;

namespace Celeste.Mod.FenveTo {

[CustomEntity("FenveTo/MicroGame")]
public class MicroGame : Entity
{
    /// <summary>
    /// A triangle stored in polar form around Center. Vertex k lies at angle Angles[k], at a radius
    /// of Distances[k] (0.5 to 1) times Scale pixels. Render turns these into vertex positions
    /// every frame.
    /// </summary>
    private struct FloatyTriangle
    {
        public float[] Angles, Distances;
        public Vector2 Center;
        public float Scale, RotationSpeed, Speed;

        /// <summary>
        /// The largest vertex radius in pixels. For distances 0.6, 0.9 and 0.7 at scale 100 this
        /// gives 90. Update uses it as the margin for when a triangle has fully left the screen and
        /// for where it respawns.
        /// </summary>
        public readonly float FarthestPoint => Distances.Max() * Scale; 
        
        /// <summary>
        /// Speed (80 to 480 px/s) and spin (-1 to 1 rad/s) are both multiplied by speedmul, so the
        /// constructor's slower layers drift more gently.
        /// </summary>
        public static FloatyTriangle Create(Vector2 pos, float scale, float speedmul)
        {
            FloatyTriangle tri = new()
            {
                Speed = Calc.Range(Calc.Random, 80f, 480f) * speedmul,
                RotationSpeed = Calc.Range(Calc.Random, -1f, 1f) * speedmul,
                Scale = scale,
                Center = pos,
                Angles = [Calc.NextAngle(Calc.Random), Calc.NextAngle(Calc.Random), Calc.NextAngle(Calc.Random)],
                Distances = [Calc.Range(Calc.Random, 0.5f, 1f), Calc.Range(Calc.Random, 0.5f, 1f), Calc.Range(Calc.Random, 0.5f, 1f)]
            };
            return tri;
        }
    }

    /// <summary>
    /// Runs the companion's timed sequence and draws the text, fuse, clock and end-screen overlays.
    /// It sits at depth -20000, which puts it above the parent's backdrop. IntroState starts Timer.
    /// The parent later adds WinState or LoseState on confirm, and Timer adds TimeOutState only if
    /// neither has begun.
    /// </summary>
    public class Jak : Entity
    {
        /// <summary>
        /// Height in pixels of each strip that MakeBanner cuts. Render stacks the strips at i *
        /// scale, which matches this value of 1.
        /// </summary>
        public const int SegmentSize = 1;
        public MTexture Normal = GFX.Game["objects/RoadTrip/soy/normal"];
        public MTexture Soy = GFX.Game["objects/RoadTrip/soy/soy"];
        public MTexture WrongTexture = GFX.Game["objects/RoadTrip/soy/wrong"];
        public MTexture Clock = GFX.Game["objects/RoadTrip/soy/time"];
        /// <summary>
        /// Opacity factor for the rope, fuse and clock. Timer fades it from 1 to 0 once the
        /// countdown ends.
        /// </summary>
        public float ClockPercent = 1f;
        public MTexture Rope = GFX.Game["objects/RoadTrip/soy/rope"];
        public MTexture Fuse = GFX.Game["objects/RoadTrip/soy/fuse"];
        public MicroGame Parent;
        public Wiggler Wiggy;
        public Vector2 Scale = Vector2.One;
        /// <summary>
        /// Opacity of the character sprite. WinState fades it to 0, and while it is below 1 the
        /// banner strips fade in at 1 - Alpha.
        /// </summary>
        public float Alpha = 1f;
        public float FadeOut = 0f;
        public List<MTexture> Segments = [];
        public bool SoyMode = false;
        public bool Wrong = false;
        public int TextState = 0;
        /// <summary>
        /// Seconds shown by the fuse, from 5 down to 0. Timer eases it in 0.25-second steps.
        /// </summary>
        public float ClockTime = 5f;
        public float ClockRotation = 0f;
        public bool BlackAllOver = false;
        public float Percent => 1 - Wiggy?.Counter ?? 0;

        public Jak(MicroGame parent)
        {
            Parent = parent;
            // The wiggle squashes and stretches the sprite. At p = 1 the scale becomes (1.1, 0.9),
            // and at p = -1 it becomes (0.9, 1.1).
            Add(Wiggy = Wiggler.Create(0.4f, 4f, p => Scale = new Vector2(10f + p, 10f - p) / 10f));
            AddTag(TagsExt.SubHUD);
            Depth = -20000;
            Position = new Vector2(400f, 380f);
            Add(new Coroutine(IntroState()));
        }

        /// <summary>
        /// Cuts the texture into horizontal strips, one per pixel row, so Render can shift each row
        /// sideways to make a wave. A 200-row texture yields 200 segments. Each call appends to the
        /// list rather than replacing it.
        /// </summary>
        public void MakeBanner(MTexture texture)
        {
            for (int i = 0; i < texture.Height; i++)
            {
                Segments.Add(texture.GetSubtexture(0, i, texture.Width, SegmentSize));
            }
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Render()
        {
            base.Render();
            (SoyMode ? Soy : Normal).DrawCentered(SoyMode ? (Position - (Vector2.UnitY * 64f * ((-4f * ((1f - Wiggy.Counter - 0.5f) * ((1f - Wiggy.Counter - 0.5f)))) + 1))) : Position, Color.White * Alpha, Scale);
            if (Alpha < 1f)
            {
                float scale = 1.5f;
                for (int i = 0; i < Segments.Count; i++)
                {
                    // The strip stack is centred on Position at 1.5x scale. Each row is offset
                    // sideways by sin(2t + i/3.9) * 48 * Alpha, so the wave flattens as Alpha
                    // falls while the strips become more opaque.
                    Segments[i].Draw(Position - new Vector2(Segments[i].Width / 2 * scale, (Segments[i].Height * Segments.Count / 2) * scale) + new Vector2(MathF.Sin((Scene.TimeActive * 2f) + (i / 3.9f)) * 48f * Alpha, i * scale), Vector2.Zero, Color.White * (1f - Alpha), scale);
                }
            }
            switch (TextState)
            {
                case 1:
                ActiveFont.DrawEdgeOutline("I", Position + new Vector2(320f, -160f), Vector2.Zero, Vector2.One * 1.5f, Color.White, 4, Color.Black, 4, new());
                break;
                case 2:
                ActiveFont.DrawEdgeOutline("I like...", Position + new Vector2(320f, -160f), Vector2.Zero, Vector2.One * 1.5f, Color.White, 4, Color.Black, 4, new());
                break;
                case 3:
                ActiveFont.DrawEdgeOutline("I like...", Position + new Vector2(320f, -160f), Vector2.Zero, Vector2.One * 1.5f, Color.White, 4, Color.Black, 4, new());
                // The answer colour pulses between white and red. Cos(7t) is mapped into 0..1 and
                // eased, so one pulse lasts about 0.9 s.
                ActiveFont.DrawEdgeOutline(Parent.localeChoice[Parent.correctID], Position + new Vector2(320f, -80f), Vector2.Zero, Vector2.One * 1.25f, Color.Lerp(Color.White, Color.Red, Ease.CubeInOut(0.5f + 0.5f * MathF.Cos(Scene.TimeActive * 7f))), 4, Color.Black, 4, new());
                break;
            }
            // ClockTime 0..5 sets the visible rope width to 0..1747 px. The draw x moves right by
            // the same amount, so the rope burns from its left end while its right end stays near
            // x = 1826. At 2.5 s about 874 px remain.
            Rope.GetSubtexture(0, 0, (int)MathF.Round(Calc.ClampedMap(ClockTime, 0f, 5f, 0f, 1747f)), 141).Draw(new Vector2(79 + (int)MathF.Round(Calc.ClampedMap(ClockTime, 0f, 5f, 1747f, 0f)), 0f), Vector2.Zero, Color.White * ClockPercent);
            // The spark sits 34 px left of the rope's burning end. White with zero alpha makes it
            // draw additively under premultiplied blending.
            Fuse.Draw(new Vector2(79 + (int)MathF.Round(Calc.ClampedMap(ClockTime, 0f, 5f, 1747f, 0f)) - 34, 24f), Vector2.Zero, new Color(1f, 1f, 1f, 0f) * ClockPercent);
            Clock.DrawCentered(new Vector2(Engine.Width - 56 - 40, 96f), Color.White * ClockPercent, 2f, ClockRotation);
            // The overlays are drawn last so they cover everything this entity has drawn. The
            // zero-alpha red rect adds a red tint on top of the dark rect.
            if (Parent.outOfTime)
            {
                Draw.Rect(0f, 0f, Engine.Width + 1, Engine.Height + 1, new Color(0f, 0f, 0f, 0.8f));
                Draw.Rect(0f, 0f, Engine.Width + 1, Engine.Height + 1, new Color(0.5f, 0f, 0f, 0f));
                ActiveFont.DrawOutline("TOO SLOW", new Vector2(Engine.Width / 2, Engine.Height / 2), Vector2.One * 0.5f, Vector2.One * 6, Color.Red, 4, Color.Black);
            }
            if (Wrong)
            {
                Draw.Rect(0f, 0f, Engine.Width + 1, Engine.Height + 1, new Color(0f, 0f, 0f, 0.8f));
                Draw.Rect(0f, 0f, Engine.Width + 1, Engine.Height + 1, new Color(0.5f, 0f, 0f, 0f));
                WrongTexture.Draw(Vector2.Zero);
            }
            if (BlackAllOver)
            {
                Draw.Rect(0f, 0f, Engine.Width + 1, Engine.Height + 1, Color.Black);
            }
        }

        /// <summary>
        /// The path is the chosen image's atlas path, so the banner is cut from the same picture.
        /// The sprite hops for 1.2 s, fades out over 1 s, and 0.6 s into the fade a one-second
        /// heart wipe starts. When the wipe finishes it sets the session flag and blacks out the
        /// screen. This coroutine does not remove either entity.
        /// </summary>
        public IEnumerator WinState(string path)
        {
            MakeBanner(GFX.Game[path]);
            SoyMode = true;
            Wiggy.Start();
            // The looping alarm restarts the 0.4-second wiggle each time it ends, so the hopping
            // never settles.
            Alarm.Set(this, 0.4f, Wiggy.Start, Alarm.AlarmMode.Looping);
            Audio.Play("event:/modded/sunset_roadtrip/wilhelmscream");
            yield return 1.2f;
            Audio.Play("event:/modded/sunset_roadtrip/morph");
            Tween.Set(this, Tween.TweenMode.Oneshot, 1f, Ease.SineInOut, delegate (Tween t)
            {
                Alpha = 1f - t.Eased;
            });
            yield return 0.6f;
            new HeartWipe(Scene, false, delegate
            {
                SceneAs<Level>().Session.SetFlag("sunsetquasar");
                BlackAllOver = true;
            })
            {
                Duration = 1f
            };
        }

        /// <summary>
        /// Shows the wrong-choice overlay for one second, then removes both entities. The parent's
        /// Removed then unfreezes the player.
        /// </summary>
        public IEnumerator LoseState()
        {
            Wrong = true;
            Wiggy.Start();
            Alarm.Set(this, 0.4f, Wiggy.Start, Alarm.AlarmMode.Looping);
            Audio.Play("event:/modded/sunset_roadtrip/wrongchoice");
            yield return 1f;
            RemoveSelf();
            Parent.RemoveSelf();
        }

        /// <summary>
        /// Timings from the start: the timer begins at 0.5 s, and the text stages arrive at 0.75 s,
        /// 0.95 s and 1.7 s. The choice row then slides in until about 2.2 s, leaving roughly 3.3 s
        /// of the five-second timer for a choice.
        /// </summary>
        public IEnumerator IntroState()
        {
            yield return 0.5f;
            Add(new Coroutine(Timer()));
            yield return 0.25f;
            Wiggy.Start();
            Audio.Play("event:/modded/sunset_roadtrip/speech");
            TextState++;
            yield return 0.2f;
            Wiggy.Start();
            Audio.Play("event:/modded/sunset_roadtrip/speech");
            TextState++;
            yield return 0.75f;
            Wiggy.Start();
            Audio.Play("event:/modded/sunset_roadtrip/speech");
            TextState++;
            // The linear tween ends at exactly 1, which is the value canChangeChoice requires
            // before input is read.
            Tween.Set(this, Tween.TweenMode.Oneshot, 0.5f, Ease.Linear, delegate (Tween t)
            {
                Parent.choiceDisplay = t.Eased;
            });
        }

        /// <summary>
        /// Each pass of the loop covers two 0.25-second ticks, which rock the clock from -0.15 to
        /// 0.15 rad and back. Time goes 5, 4.75, 4.5 … 0, which takes ten passes or five seconds.
        /// </summary>
        public IEnumerator Timer()
        {
            float time = 5f;
            while (time > 0f)
            {
                time -= 0.25f;
                // Snapshots the value currently shown, so each tween eases from where the display
                // actually is rather than from the last target.
                float currentClock = ClockTime;
                Tween.Set(this, Tween.TweenMode.Oneshot, 0.25f, Ease.ExpoOut, delegate (Tween t)
                {
                    ClockRotation = Calc.LerpClamp(-0.15f, 0.15f, t.Eased);
                    ClockTime = Calc.LerpClamp(currentClock, time, t.Eased);
                });
                yield return 0.25f;
                time -= 0.25f;
                currentClock = ClockTime;
                Tween.Set(this, Tween.TweenMode.Oneshot, 0.25f, Ease.ExpoOut, delegate (Tween t)
                {
                    ClockRotation = Calc.LerpClamp(-0.15f, 0.15f, 1f - t.Eased);
                    ClockTime = Calc.LerpClamp(currentClock, time, t.Eased);
                });
                yield return 0.25f;
            }
            Tween.Set(this, Tween.TweenMode.Oneshot, 0.25f, Ease.SineOut, delegate (Tween t)
            {
                ClockPercent = 1f - t.Eased;
            });
            // SoyMode is set by WinState and Wrong by LoseState, so a confirmed choice prevents
            // the timeout sequence.
            if (!SoyMode && !Wrong)
            {
                Add(new Coroutine(TimeOutState()));
            }
        }

        public IEnumerator TimeOutState()
        {
            // Besides showing "TOO SLOW" in Render, this makes the parent's canChangeChoice false,
            // which blocks any late choice.
            Parent.outOfTime = true;
            Wiggy.Start();
            Alarm.Set(this, 0.4f, Wiggy.Start, Alarm.AlarmMode.Looping);
            Audio.Play("event:/modded/sunset_roadtrip/wrongchoice");
            yield return 1f;
            RemoveSelf();
            Parent.RemoveSelf();
        }
    }

    private FloatyTriangle[] tris;
    /// <summary>
    /// Holds three vertices per triangle (75 × 3 = 225). Colours are set once in the constructor,
    /// and positions are rewritten on every Render.
    /// </summary>
    private VertexPositionColor[] verts;
    private Player player;
    private List<Image> choices;
    private List<float> choicePercents;
    private Jak jak;
    /// <summary>
    /// The selection starts at index 1, the middle of the three. correctChoice indexes both choices
    /// and the shuffled ID list.
    /// </summary>
    private int choice = 1, correctChoice;
    private string correctID;
    /// <summary>
    /// choiceDisplay runs from 0 (row hidden) to 1 (fully shown). Jak's intro tweens it up and a
    /// confirm tweens it back down.
    /// </summary>
    private float choiceDisplay = 0f, choiceSmooth = 0f;
    private int choiceCount => choices.Count;
    private bool outOfTime = false;
    
    private MTexture cursor = GFX.Gui["textboxbutton"];
    private Vector2 cursorTarget;
    /// <summary>
    /// Display text for each choice ID. Jak looks up correctID here, so every ID in the
    /// constructor's list needs a key or the lookup throws.
    /// </summary>
    private Dictionary<string, string> localeChoice = new Dictionary<string, string>
    {
        { "apples", "Apples!" },
        { "brushingteeth", "Brushing my teeth!" },
        { "canada", "Being canadian!" },
        { "crying", "Crying!" },
        { "fungames", "Having fun with friends!" },
        { "gem", "Shiny gemstones!" },
        { "lawn", "Mowing my lawn!" },
        { "lithium", "All sorts of flashy technology!" },
        { "motifs", "Songs with common motifs!" },
        { "notmad", "Not being mad at all!" },
        { "pear", "Pears!" },
        { "rain", "Going outside in the rain!" },
        { "recursion", "Myself!" },
        { "spork", "The ever-reliable spork!" },
        { "vaguepost", "Something but I won't tell you!" },
        { "splendor", "The Nexus by Quaberix19!" },
        { "hr", "Working at Human Resources!" },
        { "mahjong", "Playing Mahjong!" },
        { "halflife", "The Half-Life series!" },
        { "weed", "Smoking lots of weed!" },
    };

    /// <summary>
    /// A confirm's tween drops choiceDisplay below 1 on the next update, so only the first confirm
    /// is ever handled.
    /// </summary>
    private bool canChangeChoice => choiceDisplay >= 1f && !outOfTime;
    private SeekerBarrier barrier;
    private MTexture chosenImg = null;
    private float chosenImgPercent = 0f;

    /// <summary>
    /// The entity sits at the origin because it draws in screen space; the map position is used
    /// only to place the barrier.
    /// </summary>
    public MicroGame(EntityData data, Vector2 offset) : base(Vector2.Zero)
    {
        Depth = -10000;
        // The seed is scene time truncated to whole seconds. PopRandom at the end of the
        // constructor restores the previous random state.
        Calc.PushRandom((int)Engine.Scene.TimeActive);
        AddTag(TagsExt.SubHUD);
        
        tris = new FloatyTriangle[75];
        verts = new VertexPositionColor[225];
        // There are three layers of 25 triangles. They have scales of 32–127, 48–191 and 64–255
        // (Next excludes the upper bound) and speed factors of 0.5, 0.75 and 1, so the bigger
        // layers move faster. All are drawn at half opacity.
        for (int i = 0; i < tris.Length; i++)
        {
            if (i < 25)
            {
                tris[i] = FloatyTriangle.Create(new Vector2(Calc.Random.Next(Engine.Width), Calc.Random.Next(Engine.Height)), Calc.Random.Next(32, 128), 0.5f);
                verts[3 * i].Color = Calc.HexToColor("2F464F") * 0.5f;
                verts[3 * i + 1].Color = verts[3 * i].Color;
                verts[3 * i + 2].Color = verts[3 * i].Color;
            }
            else if (i < 50)
            {
                tris[i] = FloatyTriangle.Create(new Vector2(Calc.Random.Next(Engine.Width), Calc.Random.Next(Engine.Height)), Calc.Random.Next(48, 192), 0.75f);
                verts[3 * i].Color = Calc.HexToColor("3B4D51") * 0.5f;
                verts[3 * i + 1].Color = verts[3 * i].Color;
                verts[3 * i + 2].Color = verts[3 * i].Color;
            }
            else
            {
                tris[i] = FloatyTriangle.Create(new Vector2(Calc.Random.Next(Engine.Width), Calc.Random.Next(Engine.Height)), Calc.Random.Next(64, 256), 1f);
                verts[3 * i].Color = Calc.HexToColor("485454") * 0.5f;
                verts[3 * i + 1].Color = verts[3 * i].Color;
                verts[3 * i + 2].Color = verts[3 * i].Color;
            }
        }
        // Each ID names a texture under objects/RoadTrip/soy/ and is also a key in localeChoice.
        var choiceIDs = new List<string>(20)
        {
            "apples",
            "brushingteeth",
            "canada",
            "crying",
            "fungames",
            "gem",
            "lawn",
            "lithium",
            "motifs",
            "notmad",
            "pear",
            "rain",
            "recursion",
            "spork",
            "vaguepost",
            "splendor",
            "hr",
            "mahjong",
            "weed",
            "halflife",
        };
        // Shuffling and then taking the first three guarantees three different choices.
        Calc.Shuffle(choiceIDs);

        choices = [];
        choicePercents = [];
        for (int i = 0; i < 3; i++)
        {
            choices.Add(new Image(GFX.Game["objects/RoadTrip/soy/" + choiceIDs[i]]) { Scale = Vector2.One * 0.5f }.CenterOrigin());
            choicePercents.Add(0f);
        }
        foreach (var image in choices)
        {
            // Parks the images far below the screen; Update sets their real positions on the first
            // frame.
            image.Position.Y = Engine.Height * 10;
            Add(image);
        }
        // The cursor starts off-screen to the lower right, so it flies in toward the first target.
        cursorTarget = new Vector2(Engine.Width * 2, Engine.Height * 2);
        correctChoice = Calc.Random.Range(0, 3);
        correctID = choiceIDs[correctChoice];
        Calc.PopRandom();
        // A 32×32 barrier centred on the map position. Added puts it in the scene and Removed
        // takes it out.
        barrier = new SeekerBarrier(data.Position + offset - Vector2.One * 16, 32, 32);
    }

    /// <summary>
    /// Returns a non-negative remainder, so moving left from index 0 wraps to the last choice:
    /// Mod(-1, 3) is 2.
    /// </summary>
    public static int Mod(int x, int m)
    {
        return (x % m + m) % m;
    }

    public override void Added(Scene scene)
    {
        base.Added(scene);
        scene.Add(barrier);
    }

    public override void Awake(Scene scene)
    {
        base.Awake(scene);
        player = scene.Tracker.GetEntity<Player>();
        if (player != null)
        {
            player.StateMachine.State = Player.StFrozen;
        }
        Scene.Add(jak = new Jak(this));
    }

    public override void Update()
    {
        base.Update();

        // Each triangle spins and drifts left. Once it is wholly past the left edge it gets a new
        // shape and respawns one FarthestPoint beyond the right edge, keeping its Y, speed and
        // scale.
        for (int i = 0; i < tris.Length; i++)
        {
            tris[i].Angles[0] += tris[i].RotationSpeed * Engine.DeltaTime;
            tris[i].Angles[1] += tris[i].RotationSpeed * Engine.DeltaTime;
            tris[i].Angles[2] += tris[i].RotationSpeed * Engine.DeltaTime;
            tris[i].Center.X -= tris[i].Speed * Engine.DeltaTime;
            if (tris[i].Center.X + tris[i].FarthestPoint < 0f)
            {
                tris[i].Angles = [Calc.NextAngle(Calc.Random), Calc.NextAngle(Calc.Random), Calc.NextAngle(Calc.Random)];
                tris[i].Distances = [Calc.Range(Calc.Random, 0.5f, 1f), Calc.Range(Calc.Random, 0.5f, 1f), Calc.Range(Calc.Random, 0.5f, 1f)];
                tris[i].Center.X = Engine.Width + tris[i].FarthestPoint;
            }
        }
        
        for (int i = 0; i < choiceCount; i++)
        {
            // With three choices the centres fall at 1/6, 1/2 and 5/6 of the screen width.
            choices[i].X = Engine.Width * ((i + 0.5f) / choiceCount);
            // The row slides from below the bottom edge to its resting height as choiceDisplay
            // eases. The highlighted image rises 32 px further, scaled by its highlight amount.
            choices[i].Y = Calc.LerpClamp(Engine.Height + (choices[i].Height / 2), Engine.Height - (choices[i].Height / 4) - 32, Ease.CubeOut(choiceDisplay))
                - 32 * Ease.CubeInOut(choicePercents[i]) * Ease.CubeOut(choiceDisplay);
            // The highlight rises at 8 per second (about 0.125 s to reach full) and falls at 4 per
            // second.
            if(choice == i)
            {
                choicePercents[i] = Calc.Approach(choicePercents[i], 1, Engine.DeltaTime * 8);
            }
            else
            {
                choicePercents[i] = Calc.Approach(choicePercents[i], 0, Engine.DeltaTime * 4);
            }
        }
        // Moves at least 1 unit per second, plus a quarter of the remaining gap.
        choiceSmooth = Calc.Approach(choiceSmooth, choice, Calc.Max(1, Math.Abs(choiceSmooth - choice) / 4) * Engine.DeltaTime);
        var target = new Vector2(choices[choice].X, choices[choice].Y - 32 - choices[choice].Height / 4);
        // The step is eight times the distance per second, with a floor of 8 px. From 400 px away
        // at 60 fps the cursor moves about 53 px in one frame.
        cursorTarget = Calc.Approach(cursorTarget, target, Calc.Max(8, Vector2.Distance(cursorTarget, target)) * Engine.DeltaTime * 8);
        if (canChangeChoice)
        {
            // Acts only when the horizontal sign changes to non-zero, so a held direction moves
            // the selection once per tap.
            if (Input.Aim.Value.X != 0 && Math.Sign(Input.Aim.Value.X) != Math.Sign(Input.Aim.PreviousValue.X))
            {
                choice = Mod(choice + Math.Sign(Input.Aim.Value.X), choiceCount);
            }
            // Every pressed button among the five is consumed, so the same press is not also acted
            // on elsewhere this frame.
            if (canChangeChoice && (
                Input.Dash.Pressed ||
                Input.Jump.Pressed ||
                Input.MenuConfirm.Pressed ||
                Input.Grab.Pressed ||
                Input.Talk.Pressed
                ))
            {
                if (Input.Dash.Pressed)
                {
                    Input.Dash.ConsumePress();
                }
                if (Input.Jump.Pressed)
                {
                    Input.Jump.ConsumePress();
                }
                if (Input.MenuConfirm.Pressed)
                {
                    Input.MenuConfirm.ConsumePress();
                }
                if (Input.Grab.Pressed)
                {
                    Input.Grab.ConsumePress();
                }
                if (Input.Talk.Pressed)
                {
                    Input.Talk.ConsumePress();
                }
                // Snaps the smoothed values to the final selection before the exit animations
                // begin.
                choiceSmooth = choice;
                cursorTarget = target;
                chosenImg = choices[choice].Texture;
                Tween.Set(this, Tween.TweenMode.Oneshot, 0.5f, Ease.CubeOut, delegate (Tween t)
                {
                    choiceDisplay = 1f - t.Eased;
                });
                Tween.Set(this, Tween.TweenMode.Oneshot, 0.75f, Ease.ExpoOut, delegate (Tween t)
                {
                    chosenImgPercent = t.Eased;
                });
                if (choice == correctChoice)
                {
                    // Passes the chosen texture's atlas path so the banner matches the picture
                    // that was picked.
                    jak.Add(new Coroutine(jak.WinState(choices[choice].Texture.AtlasPath)));
                }
                else
                {
                    jak.Add(new Coroutine(jak.LoseState()));
                }
            }
        }
    }

    public override void Render()
    {
        Draw.Rect(Vector2.Zero, Engine.Width + 1, Engine.Height + 1, Calc.HexToColor("162128"));
        // Turns each triangle's polar vertices into screen positions.
        for (int i = 0; i < tris.Length; i++)
        {
            verts[3 * i + 0].Position = new(tris[i].Center + (Calc.AngleToVector(tris[i].Angles[0], tris[i].Distances[0]) * tris[i].Scale), 0);
            verts[3 * i + 1].Position = new(tris[i].Center + (Calc.AngleToVector(tris[i].Angles[1], tris[i].Distances[1]) * tris[i].Scale), 0);
            verts[3 * i + 2].Position = new(tris[i].Center + (Calc.AngleToVector(tris[i].Angles[2], tris[i].Distances[2]) * tris[i].Scale), 0);
        }
        // DrawVertices renders outside the sprite batch, so the batch is ended before it and begun
        // again after it. The matrix is identity when drawing to the buffer and the screen matrix
        // otherwise.
        SubHudRenderer.EndRender();
        GFX.DrawVertices(SubHudRenderer.DrawToBuffer ? Matrix.Identity : Engine.ScreenMatrix, verts, verts.Length);
        SubHudRenderer.BeginRender();
        // A 320-px dark panel slides up from the bottom together with choiceDisplay.
        Draw.Rect(new(0f, Engine.Height - (320 * Ease.CubeOut(choiceDisplay))), Engine.Width + 1, 321f, Color.Black * 0.5f);
        // base.Render draws the images normally. The loop then overdraws each one additively with
        // a white pulse (14 rad/s) scaled by its highlight, and resets the colour so the next
        // base.Render is not tinted.
        base.Render();
        for (int i = 0; i < choiceCount; i++)
        {
            choices[i].Color = new Color(1f, 1f, 1f, 0f) * (0.5f + 0.5f * MathF.Sin(Scene.TimeActive * 14)) * choicePercents[i];
            choices[i].Render();
            choices[i].Color = Color.White;
        }
        cursor.DrawCentered(cursorTarget);
        // The picked image slides in from just past x = 1921 to 24 px from the right edge, at
        // two-thirds scale.
        chosenImg?.Draw(new Vector2(
            Calc.LerpClamp(1921f, 1920 - chosenImg.Width - 24, chosenImgPercent),
            chosenImg.Height + 64),
            Vector2.Zero, Color.White, 0.666666f);
    }
    
    /// <summary>
    /// Returns the player to the normal state that Awake took away and removes the barrier added in
    /// Added.
    /// </summary>
    public override void Removed(Scene scene)
    {
        base.Removed(scene);
        if (player != null)
        {
            player.StateMachine.State = Player.StNormal;
        }
        barrier?.RemoveSelf();
    }
}
}
