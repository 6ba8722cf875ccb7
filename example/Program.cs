/*
 * Runs the tower-defence game without a window, driven from the console. The constructor registers
 * four scene builders with Host and loads scene 0. Main then passes each typed line to Run until
 * Host reports a quit or input ends. Run turns a command into Host input, a direct button action,
 * or a dropdown or zoom change, then advances one 1/60-second frame; wait runs many frames and
 * look prints every active object. Each scene builder clears the button registry and assembles
 * objects with Obj and Add, which sets serialized fields by reflection from name and value pairs.
 * Level also builds the map, enemy, projectile, tower and preview prefabs and the level profiles
 * that reference them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Splines;
using UnityEngine.UI;

/// <summary>
/// Does what Unity and the project's scenes would: builds the four scenes and their prefabs in code,
/// runs the frames and turns typed commands into input. Art is blank: placeholders only.
/// </summary>
public class Game
{
    /// <summary>
    /// Printed for an unknown command, for an empty line, or when a command's arguments throw one
    /// of the exceptions that Run catches.
    /// </summary>
    public const string Usage = "commands: wait S | key K | mouse X Y | down | up | click NAME | select A B | zoom D | look";
    /// <summary>
    /// Layer numbers that the constructor registers under names; Tower puts each tower body on
    /// UnitLayer, Map puts the ground on PlaceZone, and Preview's mask 1 &lt;&lt; 8 selects
    /// UnitLayer.
    /// </summary>
    const int UnitLayer = 8, PlaceZone = 9;

    /// <summary>
    /// Maps a click command word to the label object that serves as the button and the action to
    /// run; every scene builder clears it and refills it through Button.
    /// </summary>
    readonly Dictionary<string, (GameObject button, Action action)> buttons = new();
    /// <summary>
    /// Set by MainMenu: index 0 is the dropdown without a placeholder and index 1 the one with it;
    /// the select command writes A and B into them.
    /// </summary>
    TMP_Dropdown[] dropdowns;
    CameraRig cameraRig;
    /// <summary>
    /// The last pointer position, kept so that key, down and up commands resend the same position;
    /// it starts at the screen centre.
    /// </summary>
    Vector3 mouse = new(Host.ScreenWidth / 2, Host.ScreenHeight / 2, 0);

    public static void Main()
    {
        // Reads commands until standard input ends or Host reports a quit; each line runs to
        // completion, frames included, before the next is read.
        var game = new Game(null);
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null) game.Run(line);
    }

    /// <summary>Starts the game on scene 0, keeping save.json in savePath (the program's folder when null).</summary>
    public Game(string savePath)
    {
        Host.Reset();
        Host.PersistentDataPath = savePath;
        Host.Layers["Unit"] = UnitLayer;
        Host.Layers["Unit Place Zone"] = PlaceZone;
        // Scenes are builder delegates keyed by build index, which Look prints back through
        // SceneManager; scenes 2 and 3 share EndScreen and differ only in the title.
        Host.Scenes[0] = MainMenu;
        Host.Scenes[1] = Level;
        Host.Scenes[2] = () => EndScreen("VICTORY");
        Host.Scenes[3] = () => EndScreen("DEFEAT");
        Host.LoadScene(0);
        Host.SetInput(mouse);
        Host.Frame(1 / 60f);
    }

    public void Run(string line)
    {
        // Splits on runs of spaces, so extra spaces between words do no harm; Number uses the
        // invariant culture, so decimals always take a dot, as in wait 0.5.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            // An empty or all-space line gives null here and falls to default, which prints the
            // usage.
            switch (words.FirstOrDefault())
            {
                case "wait":
                    // Runs round(S × 60) frames of 1/60 s, e.g. wait 0.5 gives 30 and wait 0.01
                    // gives 1; it stops early once a quit is requested and returns without the
                    // extra frame below.
                    for (int i = (int)Math.Round(Number(1) * 60); i > 0 && !Host.QuitRequested; i--) Host.Frame(1 / 60f);
                    return;
                // The key name is matched to KeyCode ignoring case; an unknown name throws
                // ArgumentException, which ends in the usage message.
                case "key": Host.SetInput(mouse, Enum.Parse<KeyCode>(words[1], true)); break;
                // The new position is stored in mouse, so later key, down and up commands keep it.
                case "mouse": Host.SetInput(mouse = new Vector3(Number(1), Number(2), 0)); break;
                case "down": Host.SetInput(mouse, buttonDown: true); break;
                case "up": Host.SetInput(mouse, buttonUp: true); break;
                // A button counts only while its object is active in the hierarchy; otherwise this
                // falls to the next case. The action is called directly, then one frame runs. A
                // missing NAME throws IndexOutOfRangeException here and prints the usage.
                case "click" when buttons.TryGetValue(words[1], out var b) && b.button.activeInHierarchy: b.action(); break;
                // Reports the missing button and returns without advancing a frame.
                case "click": Host.Out.WriteLine($"no {words[1]} button on the screen"); return;
                // Casting truncates, so select 1.9 0 picks option 1 in the first dropdown and
                // option 0 in the second.
                case "select": dropdowns[0].value = (int)Number(1); dropdowns[1].value = (int)Number(2); break;
                // cameraRig is set only when Level is built; before that this throws
                // NullReferenceException, which is caught and prints the usage.
                case "zoom": cameraRig.SetVirtualCameraOffset(Number(1)); break;
                // look only prints, like wait and an unknown command, and does not advance the
                // extra frame.
                case "look": Look(); return;
                default: Host.Out.WriteLine(Usage); return;
            }
            // Every command that changes input or state reaches this line and advances exactly one
            // 1/60 s frame.
            Host.Frame(1 / 60f);
        }
        catch (Exception e) when (e is FormatException or ArgumentException or IndexOutOfRangeException or NullReferenceException)
        {
            // Only these argument and parsing errors become the usage text; any other exception,
            // including one thrown during a frame, still propagates out of Run.
            Host.Out.WriteLine(Usage);
        }
    }

    void Look()
    {
        // The scene index comes first, then one line per active object, in Host.Objects order.
        Host.Out.WriteLine($"scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex}");
        foreach (var o in Host.Objects.Where(o => o.activeInHierarchy))
        {
            var line = $"  {o.name} {o.transform.position}";
            // Newlines in the text are printed as a backslash and n, so each object stays on one
            // output line; empty text is left out.
            if (o.GetComponent<TMP_Text>() is TMP_Text t && t.text != "") line += $" \"{t.text.Replace("\n", "\\n")}\"";
            // Disabled images are skipped; fill and alpha print with two decimals, e.g. fill 0.50
            // alpha 1.00.
            if (o.GetComponent<Image>() is Image i && i.enabled) line += $" fill {i.fillAmount:F2} alpha {i.color.a:F2}";
            // Only the first material's name is printed, and nothing after the word material when
            // that slot holds null.
            if (o.GetComponent<MeshRenderer>() is MeshRenderer r) line += $" material {r.materials[0]?.name}";
            if (o.GetComponent<AudioSource>() is AudioSource a && a.isPlaying) line += a.loop ? " playing, looping" : " playing";
            Host.Out.WriteLine(line);
        }
    }

    // Builders, setting fields by name as Unity's scene loading does.

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default, bool ui = false)
    {
        // UI objects get a RectTransform instead of a plain Transform, which the shop code later
        // casts to in order to set sizeDelta.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent, false);
        // Parenting keeps local values, and the position is then set in world space, so every
        // position given to Obj is a world position whatever the parent.
        go.transform.position = position;
        return go;
    }

    static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        // fields alternates names and values, e.g. "radius", 3f, "damage", 15f; an odd count
        // throws IndexOutOfRangeException on the missing value.
        for (int i = 0; i < fields.Length; i += 2)
        {
            var name = (string)fields[i];
            System.Reflection.FieldInfo field = null;
            // GetField does not return private fields declared on a base class, so the loop climbs
            // from T through its base types until one declares the name; a name that no class in
            // the chain declares runs t to null and throws NullReferenceException.
            for (var t = typeof(T); field == null; t = t.BaseType)
                field = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            // The value is written straight into the field, bypassing any property setter; a value
            // of an unsuitable type makes SetValue throw ArgumentException.
            field.SetValue(c, fields[i + 1]);
        }
        return c;
    }

    /// <summary>
    /// A blank asset whose only content is its name, which Look prints for materials.
    /// </summary>
    static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static TextMeshProUGUI Label(string name, Transform parent, float x, float y, string text = "")
    {
        var label = Add<TextMeshProUGUI>(Obj(name, parent, new Vector3(x, y, 0), ui: true));
        label.text = text;
        return label;
    }

    GameObject Button(string command, string name, Transform parent, float x, float y, string text, Action action)
    {
        var label = Label(name, parent, x, y, text);
        // Registering the same command again replaces the earlier entry; the label's own object is
        // the button, so its activeInHierarchy decides whether click can reach it.
        buttons[command] = (label.gameObject, action);
        return label.gameObject;
    }

    static void Fade()
    {
        // Every scene starts with this: an image at 960, 540 given to SceneSwitch as its fade
        // panel, with opaque black as exitColor.
        var panel = Add<Image>(Obj("Fade Panel", null, new Vector3(960, 540, 0), ui: true));
        Add<SceneSwitch>(Obj("Scene Switch"), "fadePanel", panel, "exitColor", new Color(0, 0, 0, 1));
    }

    /// <summary>
    /// Each tuple is one screen, and the three arrays are filled in the same order, so
    /// expressions[i], texts[i] and answers[i] together describe screen i.
    /// </summary>
    static Dialog Say(params (Expressions face, string text, string answer)[] screens) => new Dialog
    {
        expressions = screens.Select(s => s.face).ToArray(),
        texts = screens.Select(s => s.text).ToArray(),
        answers = screens.Select(s => s.answer).ToArray(),
    };

    static DialogScreensManager Dialogs()
    {
        var go = Obj("Dialogs");
        var screen = Obj("Dialog Screen", go.transform, new Vector3(960, 200, 0), ui: true);
        // One face object per Expressions name, in declaration order, so
        // expressionScreens[(int)face] is that face's object; the sound array is built from the
        // same list and keeps that order.
        var faces = Enum.GetNames<Expressions>().Select(n => Obj(n + " Face", screen.transform, ui: true)).ToArray();
        var dialogs = Add<DialogScreensManager>(go, "dialogScreen", screen, "expressionScreens", faces,
            "speakerText", Label("Speaker", screen.transform, 960, 220), "answerText", Label("Answer", screen.transform, 960, 160),
            "audioSource", Add<AudioSource>(go), "expressionSounds", faces.Select(f => Asset<AudioClip>(f.name + " Sound")).ToArray());
        dialogs.intoductionDialog = Say((Expressions.Happy, "Welcome, commander! Goblins are marching on the castle.", "Tell me more"),
            (Expressions.Neutral, "Drag towers from the shop onto the grass, then press START.", "Got it"));
        dialogs.startDialog = Say((Expressions.Neutral, "The goblins are back. Get the towers ready.", "Ready"));
        // startDialog is also the first entry of levelTutorials, so both refer to the same Dialog
        // object.
        dialogs.levelTutorials = new[] { dialogs.startDialog,
            Say((Expressions.Happy, "New towers in the shop: the bomb thrower and the tesla coil.", "Nice")) };
        dialogs.damageDialog = Say((Expressions.Sad, "Ouch! An enemy got through to the castle.", "I'll be careful"));
        dialogs.victoryDialog = Say((Expressions.Happy, "Level complete! Well done.", "Thanks"));
        dialogs.defeatDialog = Say((Expressions.Angry, "The castle has fallen...", "Try again"));
        dialogs.waveClearedDiaolgs = new[] { Say((Expressions.Happy, "Wave cleared!", "Next")),
            Say((Expressions.Neutral, "That's them gone, for now.", "OK")) };
        dialogs.exitDialog = Say((Expressions.Sad, "Leaving already?", "Yes"), (Expressions.Happy, "Come back soon!", "Bye"));
        // The dialog screen and its faces start hidden; it is deactivated only after all its
        // children are built.
        screen.SetActive(false);
        return dialogs;
    }

    static void Music()
    {
        var music = Obj("Music");
        Add<MusicManager>(music, "audioSource", Add<AudioSource>(music, "clip", Asset<AudioClip>("Theme")));
    }

    // Scene 0: the main menu.
    void MainMenu()
    {
        // Clearing first drops the previous scene's buttons, so click cannot reach them from this
        // scene.
        buttons.Clear();
        Fade();
        var menu = Add<MainMenuManager>(Obj("Main Menu", null, new Vector3(960, 540, 0), ui: true));
        Button("new", "New Game Button", menu.transform, 960, 600, "NEW GAME", menu.StartNewGame);
        Button("continue", "Continue Button", menu.transform, 960, 540, "CONTINUE", menu.Continue);
        Button("quit", "Quit Button", menu.transform, 960, 480, "QUIT", menu.Quit);
        Dialogs();
        Music();
        var sample = Obj("Dropdown Sample", null, new Vector3(1600, 300, 0), ui: true);
        dropdowns = new[] { Add<TMP_Dropdown>(Obj("Dropdown", sample.transform, ui: true)),
            Add<TMP_Dropdown>(Obj("Dropdown With Placeholder", sample.transform, ui: true), "value", -1) };
        var dropdownSample = Add<DropdownSample>(sample, "text", Label("Dropdown Result", sample.transform, 1600, 200),
            "dropdownWithoutPlaceholder", dropdowns[0], "dropdownWithPlaceholder", dropdowns[1]);
        Button("sample", "Sample Button", sample.transform, 1600, 250, "SHOW", dropdownSample.OnButtonClick);
    }

    // Scenes 2 and 3: victory and defeat.
    void EndScreen(string title)
    {
        buttons.Clear();
        Fade();
        var end = Add<EndScreen>(Obj("End Screen", null, new Vector3(960, 540, 0), ui: true));
        Label("Title", end.transform, 960, 600, title);
        Button("menu", "Menu Button", end.transform, 960, 480, "MAIN MENU", end.BackToMainMenu);
    }

    // Scene 1: the game.
    void Level()
    {
        buttons.Clear();
        Fade();
        Dialogs();
        var canvas = Obj("Canvas", null, new Vector3(960, 540, 0), ui: true).transform;
        var credits = Label("Credits", canvas, 100, 1040);
        var wave = Label("Wave", canvas, 960, 1040);
        var remaining = Label("Remaining", canvas, 960, 1000);
        // The next-wave button starts with empty text, and its action is GameManager's static
        // StartNextWave, so no instance is needed here.
        var next = Button("next", "Next Wave Button", canvas, 1800, 80, "", GameManager.StartNextWave);
        var map = Map();
        var explosion = Prefab("Explosion");
        // Radius 3 and damage 15, with the decal as a child; only the Bomb projectile gets this
        // prefab.
        Add<Explosion>(explosion, "radius", 3f, "damage", 15f, "decal", Obj("Explosion Decal", explosion.transform).transform);
        // Order matters: prices and icon slots below pair with this array by index.
        var units = new[]
        {
            Crossbow("Crossbow", Projectile("Arrow", 10f, null)),
            Crossbow("Bomb Thrower", Projectile("Bomb", 5f, explosion)),
            TeslaCoil(),
            Tower("Cauldron", 3, 1, out _).gameObject.AddComponent<Cauldron>().gameObject,
        };
        // Goblin has 20 health, 2 damage, price 5 and speed 4; Ogre has 60, 5, 20 and 2.5, with
        // BigEnemy attached for its death action.
        var enemies = new List<EnemySettings> { Enemy("Goblin", 20, 2, 5, 4, null), Enemy("Ogre", 60, 5, 20, 2.5f, typeof(BigEnemy)) };
        EnemyGroup Group(string enemy, int count, float at, float delay, int path) =>
            new() { enemy = enemy, count = count, startSpawningAt = at, delayBetweenSpawns = delay, pathIndex = path };
        WaveSettings Wave(params EnemyGroup[] groups) => new() { enemyGroups = groups.ToList() };
        LevelProfile Profile(int credits, int[] unitList, params WaveSettings[] waves)
        {
            var profile = ScriptableObject.CreateInstance<LevelProfile>();
            (profile.mapPrefab, profile.startingCredits, profile.units, profile.waves) = (map, credits, unitList.ToList(), waves.ToList());
            return profile;
        }
        // First profile: 100 credits, units 0 and 3, two waves. In its first wave, three Goblins
        // spawn from time 0, every 1.5 s, on path 0, and one Ogre spawns at time 2 on path 1.
        // Second profile: 150 credits, all four units, one wave.
        var profiles = new[]
        {
            Profile(100, new[] { 0, 3 },
                Wave(Group("Goblin", 3, 0, 1.5f, 0), Group("Ogre", 1, 2, 1, 1)),
                Wave(Group("Goblin", 4, 0, 1, 1), Group("Ogre", 2, 1, 3, 0))),
            Profile(150, new[] { 0, 1, 2, 3 }, Wave(Group("Goblin", 3, 0, 1, 0), Group("Ogre", 2, 1, 2, 1))),
        };
        // Each animated label gets its own Animator, passed alongside the label itself.
        Add<GameManager>(Obj("Game Manager"), "creditsLabel", credits, "profiles", profiles,
            "nextWaveButton", next, "nextWaveButtonLabel", next.GetComponent<TextMeshProUGUI>(),
            "enemiesRemainingLabel", remaining, "enemiesRemainingLabelAnimator", Add<Animator>(remaining.gameObject),
            "waveDisplayLabel", wave, "waveDisplayLabelAnimator", Add<Animator>(wave.gameObject));
        Add<EnemiesManager>(Obj("Enemies"), "enemies", enemies);

        var shop = Obj("Shop", canvas, new Vector3(960, 80, 0), ui: true);
        ((RectTransform)shop.transform).sizeDelta = new Vector2(480, 120);
        // prices[i] belongs to units[i]: Crossbow 50, Bomb Thrower 80, Tesla Coil 120, Cauldron
        // 40; the two arrays must keep the same order, and prices must be at least as long.
        int[] prices = { 50, 80, 120, 40 };
        var items = units.Select((unit, i) =>
        {
            // Icons sit 120 apart starting at 780, so at 780, 900, 1020 and 1140, centred on the
            // shop's x of 960.
            var icon = Obj(unit.name + " Icon", shop.transform, new Vector3(780 + 120 * i, 80, 0), ui: true);
            ((RectTransform)icon.transform).sizeDelta = new Vector2(100, 100);
            Add<Image>(icon);
            return new UnitItem { icon = (RectTransform)icon.transform, previewModel = Preview(unit.name), itemModel = unit, price = prices[i] };
        }).ToList();
        Add<UnitPlacer>(Obj("Unit Placer"), "itemsHolder", shop.transform, "items", items);

        Add<PlayerManager>(Obj("Player"), "health", 10f);
        Add<LivesDisplay>(Obj("Lives"), "livesDisplay", Add<Image>(Obj("Lives Bar", canvas, new Vector3(200, 1040, 0), ui: true)), "interpolationSpeed", 5f);

        var rig = Obj("Camera Rig");
        var anchor = Obj("Camera Anchor", rig.transform);
        var camera = Obj("Main Camera");
        camera.tag = "MainCamera";
        // Pitched 60 degrees down, looking towards +z.
        camera.transform.rotation = Quaternion.Euler(60, 0, 0);
        Add<Camera>(camera);
        var vcam = Add<CinemachineCamera>(camera, "Follow", anchor.transform);
        // 20 / 11.55 is about tan 60°, so this offset lies on the camera's line of sight: looking
        // 60° down from 20 up and 11.55 back passes through the anchor, about 23.1 units away.
        Add<CinemachineFollow>(camera, "FollowOffset", new Vector3(0, 20, -11.55f));
        cameraRig = Add<CameraRig>(rig, "anchor", anchor.transform, "virtualCamera", vcam, "cursorPlane", Obj("Cursor Plane", rig.transform).transform);

        // Copies the credits label into a second label at 1800, 1040.
        Add<CopyTextTMPro>(Obj("Copy Text"), "source", credits, "destination", Label("Credits Copy", canvas, 1800, 1040));
        Music();
    }

    static GameObject Prefab(string name, Transform parent = null) => Host.Prefab(Obj(name, parent));

    static MapManager Map()
    {
        var map = Prefab("Map");
        SplineContainer Path(int i, float z) =>
            Add<SplineContainer>(Obj("Path " + i, map.transform), "knots", new[] { new Vector3(-20, 0, z), new Vector3(20, 0, z) });
        // Two straight paths, each from x -20 to x 20, at z 4 and z -4; the knots are local to
        // each path object.
        var paths = new List<SplineContainer> { Path(0, 4), Path(1, -4) };
        var ground = Obj("Ground", map.transform, new Vector3(0, -0.5f, 0));
        (ground.tag, ground.layer) = ("Map", PlaceZone);
        Add<BoxCollider>(ground, "size", new Vector3(200, 1, 200));
        var fence = Obj("Fence", map.transform);
        // Vector3 fields default to zero, so modifiers set scale to one explicitly.
        ProceduralWallParams Wall(string name, Vector3 a, Vector3 b, bool collisions) => new()
        {
            name = name, generateCollisions = collisions, modifiers = new() { scale = Vector3.one },
            pointA = Obj(name + " A", fence.transform, a).transform, pointB = Obj(name + " B", fence.transform, b).transform,
        };
        // North Wall spans x -20 to 20 at z 14 and generates collisions; East Wall spans z -10 to
        // 10 at x 22 and does not.
        Add<ProceduralFence>(fence, "walls", new[] { Wall("North Wall", new(-20, 0, 14), new(20, 0, 14), true), Wall("East Wall", new(22, 0, -10), new(22, 0, 10), false) },
            "wallMesh", Asset<Mesh>("Wall Mesh"), "wallMaterial", Asset<Material>("Wall"), "meshWidth", 2f);
        Add<CameraAnchor>(Obj("Map Anchor", map.transform), "weight", 1f);
        return Add<MapManager>(map, "paths", paths);
    }

    static EnemySettings Enemy(string name, float health, float damage, int price, float speed, Type extra)
    {
        var enemy = Prefab(name);
        enemy.tag = "Enemy";
        // MaxSpeed takes the enemy's speed, in world units per second along its path.
        var splineAnimate = Add<SplineAnimate>(enemy, "MaxSpeed", speed);
        // The 1 by 2 by 1 box is centred 1 unit up, so it spans y 0 to 2 above the enemy's origin.
        Add<BoxCollider>(enemy, "size", new Vector3(1, 2, 1), "center", new Vector3(0, 1, 0));
        var onDeath = new UnityEvent();
        // Only BigEnemy is handled; any other extra type, or null, leaves onDeath with no
        // listener.
        if (extra == typeof(BigEnemy)) onDeath.AddListener(Add<BigEnemy>(enemy).OnDeath);
        Add<Enemy>(enemy, "health", health, "damage", damage, "price", price, "deathVFX", Prefab(name + " Death Effect"),
            "body", Obj(name + " Body", enemy.transform).transform, "offset", 0.5f, "splineAnimate", splineAnimate, "onDeathAction", onDeath);
        return new EnemySettings { name = name, prefab = enemy };
    }

    static GameObject Projectile(string name, float damage, GameObject explosion)
    {
        var projectile = Prefab(name);
        Add<SphereCollider>(projectile, "radius", 0.3f, "isTrigger", true);
        // explodes follows from whether an explosion prefab was passed: false for Arrow, true for
        // Bomb.
        Add<Projectile>(projectile, "damage", damage, "explodes", explosion != null, "explosionPrefab", explosion);
        return projectile;
    }

    static Unit Tower(string name, float range, float cooldown, out Transform tip)
    {
        var tower = Prefab(name);
        // The turret sits 1 unit up. The tip is 1.5 above and 0.5 in front of the turret, so it
        // turns with it; Crossbow and TeslaCoil get it as their start point.
        var turret = Obj(name + " Turret", tower.transform, new Vector3(0, 1, 0));
        tip = Obj(name + " Tip", turret.transform, new Vector3(0, 1.5f, 0.5f)).transform;
        var body = Obj(name + " Body", tower.transform);
        // Only the body is on the Unit layer; the range sphere on the root keeps layer 0, so a
        // mask of layer 8 sees the body's box and not the range.
        body.layer = UnitLayer;
        Add<BoxCollider>(body, "size", new Vector3(1.5f, 2, 1.5f), "center", new Vector3(0, 1, 0));
        // A trigger sphere whose radius is the tower's range: 8 for Crossbow and Bomb Thrower, 6
        // for Tesla Coil, 3 for Cauldron.
        Add<SphereCollider>(tower, "radius", range, "isTrigger", true);
        // attackAction starts empty; Crossbow and TeslaCoil add their Attack to it.
        return Add<Unit>(tower, "cooldown", cooldown, "partToRotate", turret.transform, "audioSource", Add<AudioSource>(tower),
            "placeSound", Asset<AudioClip>("Place"), "attackAction", new UnityEvent());
    }

    static GameObject Crossbow(string name, GameObject projectile)
    {
        var unit = Tower(name, 8, 1, out var tip);
        unit.attackAction.AddListener(Add<Crossbow>(unit.gameObject, "unit", unit, "arrow", projectile, "tip", tip).Attack);
        return unit.gameObject;
    }

    static GameObject TeslaCoil()
    {
        var unit = Tower("Tesla Coil", 6, 0.5f, out var tip);
        var bolt = Add<LineRenderer>(Obj("Bolt", unit.transform), "material", Asset<Material>("Bolt"));
        unit.attackAction.AddListener(Add<TeslaCoil>(unit.gameObject, "unit", unit, "boltStart", tip, "bolt", bolt, "damage", 8f).Attack);
        return unit.gameObject;
    }

    static UnitPreviewModel Preview(string name)
    {
        var preview = Prefab(name + " Preview");
        Add<SphereCollider>(preview, "radius", 0.8f, "isTrigger", true);
        Add<MeshRenderer>(preview).materials = new[] { Asset<Material>("Tower") };
        var range = Add<MeshRenderer>(Obj("Range", preview.transform));
        range.materials = new[] { Asset<Material>("Range") };
        // 1 << UnitLayer is 256, the mask with only layer 8 set.
        return Add<UnitPreviewModel>(preview, "validMaterial", Asset<Material>("Valid"), "invalidMaterial", Asset<Material>("Invalid"),
            "unitsLayer", (LayerMask)(1 << UnitLayer), "rangeMeshRenderer", range);
    }
}
