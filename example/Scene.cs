// The example's scene: what a scene of the game holds, built in code as the Unity editor would
// load it, with plain placeholders (blank clips, blank objects, no art).
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.UI;
using static AbilityController;

public partial class Scene
{
    /// <summary>
    /// The five stats the board works with; Build makes one token resource under Abilites and one
    /// item resource under Items for each, and Craft's links use the same names.
    /// </summary>
    public static readonly string[] StatNames = { "speed", "attackPower", "armor", "maxHealth", "range" };
    /// <summary>
    /// Keys of every dictionary that Sounds builds, each with a blank clip of the same name;
    /// AudioDictionary.Find compares names exactly, so only these spellings, as they stand, find a
    /// clip, and Screen prints the clip names of one-shots.
    /// </summary>
    static readonly string[] SoundNames = { "Nothing", "Connect", "Disconect", "HitEnemy", "AbyssDelete", "Dead", "Fire!", "Melee" };

    /// <summary>
    /// Handles on the built objects, kept so Step and Screen can drive and read the scene without
    /// searching for them.
    /// </summary>
    public PlayerController player;
    public UICanvasController canvases;
    public AbilityController board;
    public LineControl lines;
    public SoundController sounds;
    public MusicController music;
    public AudioController[] volumes;
    public AudioMixer mixer;
    public WaveController waves;
    public Final final;
    public Boss boss;
    public Boss2 boss2;
    public SkillGuide guide;
    public GameObject bolt;
    /// <summary>
    /// Every object made through Tip, in build order; Screen lists those active in the hierarchy.
    /// </summary>
    public List<GameObject> tips = new List<GameObject>();

    /// <summary>A fresh play session of the scene: built, then Awake on all; Start comes with the first frame.</summary>
    public static Scene Load(string prefsFile, int seed = 1)
    {
        // The host scene has to be fresh before Build, since each GameObject's constructor adds
        // itself to Host.objects.
        Host.NewScene(typeof(PlayerController).Assembly, prefsFile, seed);
        var scene = new Scene();
        scene.Build();
        Host.Play();
        return scene;
    }

    /// <summary>
    /// Objects start active; passing active = false leaves them hidden, as with the pit, the bosses
    /// and the tips, until game code shows them.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Passing RectTransform to the constructor makes transform a RectTransform, so
    /// anchoredPosition and sizeDelta exist; size sets width and height alike, and 0 is used for
    /// plain containers such as Abilities and Lines.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float size = 100, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        var rect = go.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(size, size);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Tips start hidden by default and go into tips, so Screen reports them once game code shows
    /// them.
    /// </summary>
    GameObject Tip(string name, Transform parent = null, bool active = false)
    {
        var tip = Obj(name, parent, active);
        tips.Add(tip);
        return tip;
    }

    /// <summary>
    /// One sample, one channel at 44100 Hz, not streamed: a blank clip that only carries its name.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 1, 1, 44100, false);

    static AudioSource Source(string name, Transform parent) => Obj(name, parent).AddComponent<AudioSource>();

    /// <summary>
    /// Each call builds fresh clips, so the board and the SoundController hold separate clip
    /// objects with the same names.
    /// </summary>
    static SerializableVars.AudioDictionary Sounds()
    {
        var dictionary = new SerializableVars.AudioDictionary();
        // Host.Set writes the private serialized pairs field by name, since AudioDictionary has no
        // setter for it; the order follows SoundNames, which matters because Find returns the
        // first match.
        Host.Set(dictionary, "pairs", SoundNames.Select(n => new SerializableVars.AudioDictionary.Pair(n, Clip(n))).ToList());
        return dictionary;
    }

    /// <summary>
    /// A prefab that its DestroyTimer removes after time seconds; Screen lists live copies by name
    /// under effects.
    /// </summary>
    static GameObject Effect(string name, float time)
    {
        var go = Obj(name);
        go.AddComponent<DestroyTimer>().time = time;
        return Host.Prefab(go);
    }

    /// <summary>
    /// Prefab for a hit area: a BossAttack that lasts lifeTime seconds with a trigger collider of
    /// the given radius; the player's slash uses it too, and PlayerController sets team and damage
    /// on each copy through SetStats.
    /// </summary>
    static GameObject Attack(string name, float lifeTime, float radius)
    {
        var go = Obj(name);
        go.AddComponent<BossAttack>().lifeTime = lifeTime;
        var collider = go.AddComponent<Collider>();
        collider.radius = radius;
        collider.isTrigger = true;
        return Host.Prefab(go);
    }

    /// <summary>
    /// Adds health and a body collider together; enemies get trigger colliders, the player and the
    /// bosses solid ones.
    /// </summary>
    static HealthController Health(GameObject go, HealthController.DamagerType team, float maxHealth, float radius, bool trigger)
    {
        var health = go.AddComponent<HealthController>();
        health.damagerType = team;
        health.maxHealth = maxHealth;
        var collider = go.AddComponent<Collider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return health;
    }

    /// <summary>
    /// links are read two at a time, each pair becoming one link of the recipe: Fortress's four
    /// names give armor–armor and armor–maxHealth. An odd count throws on the last index.
    /// </summary>
    static AbilityCraft Craft(string name, string stat, params string[] links)
    {
        var craft = new AbilityCraft { craftName = name, craftStruct = new List<StringPair>(), onCraft = new UnityEngine.Events.UnityEvent() };
        for (int i = 0; i < links.Length; i += 2)
            craft.craftStruct.Add(new StringPair(links[i], links[i + 1], ""));
        // The listener looks up AbilityController.Instance when the craft fires, not when it is
        // built, and hands stat to SetStat as written.
        craft.onCraft.AddListener(() => AbilityController.Instance.SetStat(stat));
        return craft;
    }

    void Build()
    {
        // Screens
        canvases = Obj("UI").AddComponent<UICanvasController>();
        // The skill screen carries the Canvas that LineControl reads below; every board part hangs
        // under it, so those parts show only with that screen.
        var skills = Ui("SkillsSpace", null, 0, 0, 2000);
        skills.AddComponent<Canvas>();
        // SetActiveCanvas and GetCurrentActiveCanvas go by these names, so SkillsSpace, Dead and
        // Win must match the strings used elsewhere.
        canvases.canvases = new[] { skills, Ui("Dead", null, 0, 0, 2000), Ui("Win", null, 0, 0, 2000) };

        // Player
        var playerObject = Obj("Player");
        player = playerObject.AddComponent<PlayerController>();
        // PlayerController clamps to half of each side: x within ±15 and z within ±10.
        player.playField = new Vector2(30, 20);
        player.slash = Attack("Slash", 0.2f, 1.5f);
        player.limitTip = Tip("LimitTip");
        // The player's death opens the Dead screen, which also sets Time.timeScale to 0 unless
        // blockChange holds the current screen.
        Health(playerObject, HealthController.DamagerType.Player, 100, 0.5f, false)
            .onDead.AddListener(() => canvases.SetActiveCanvas("Dead"));
        playerObject.AddComponent<Animator>();

        // Skill board on the skill screen
        var boardObject = Obj("SkillBoard");
        board = boardObject.AddComponent<AbilityController>();
        board.abilitesParent = Ui("Abilities", skills.transform, 0, 0, 0).transform;
        board.abyssZone = Ui("Pit", skills.transform, 900, 0, 300, false);
        board.abyssAnimator = board.abyssZone.AddComponent<Animator>();
        // Crafts are rechecked on every change of the link graph.
        board.OnGraphChange.AddListener(board.CheckCrafts);
        board.abilityCrafts = new[]
        {
            Craft("Sprint", "dash/1", "speed", "speed"),
            Craft("Thorns", "damageBack/1", "armor", "maxHealth"),
            Craft("Far slash", "rangedSlash/1", "range", "attackPower"),
            Craft("Vigour", "healPower/0.5", "maxHealth", "maxHealth"),
            Craft("Fury", "attackSpeed/0.5", "attackPower", "speed"),
            Craft("Fortress", "maxHealth/50", "armor", "armor", "armor", "maxHealth"),
        };
        // Stat texts stack in a column at x = -900, from y = 400 down by 50 a row: Speed at 400,
        // Count at 50.
        TMP_Text Text(string name, int row) => Ui(name, skills.transform, -900, 400 - row * 50).AddComponent<TMP_Text>();
        board.speedField = Text("Speed", 0);
        board.attackPowerField = Text("AttackPower", 1);
        board.armorField = Text("Armor", 2);
        board.maxHealthField = Text("MaxHealth", 3);
        board.rangeField = Text("Range", 4);
        board.healPowerField = Text("HealPower", 5);
        board.attackSpeedField = Text("AttackSpeed", 6);
        board.abilitesCount = Text("Count", 7);
        // The Dash, DamageBack and RangedSlash marks; Screen lists the names of those active.
        board.dashField = Ui("Dash", skills.transform, -800, -300);
        board.damageBackField = Ui("DamageBack", skills.transform, -700, -300);
        board.rangedSlashField = Ui("RangedSlash", skills.transform, -600, -300);
        board.dragEffect = Source("DragSound", boardObject.transform);
        board.endDragEffect = Source("EndDragSound", boardObject.transform);
        board.audioDictionary = Sounds();

        // LineControl shares the board's object; its canvas fields are private, so they are set by
        // name below.
        lines = boardObject.AddComponent<LineControl>();
        var line = Obj("Line");
        line.AddComponent<LineRenderer>();
        lines.linePrefab = Host.Prefab(line);
        lines.linesParent = Ui("Lines", skills.transform, 0, 0, 0).transform;
        lines.helperLineObj = Ui("HelperLine", skills.transform, 0, 0, 0).AddComponent<LineRenderer>();
        Host.Set(lines, "myCanvas", skills.GetComponent<Canvas>());
        Host.Set(lines, "canvasRect", skills.GetComponent<RectTransform>());

        // Each stat gets a parentless token with up to 3 links, an outline switched off and a
        // hidden tip, plus a pickup item with a hidden tip; both are registered as resources
        // rather than placed in the scene.
        foreach (var stat in StatNames)
        {
            var token = Ui("Token " + stat, null, 0, 0, 80);
            var container = token.AddComponent<AbilityContainer>();
            container.abilityName = stat;
            container.maxConnection = 3;
            container.shineObj = token.AddComponent<Outline>();
            container.shineObj.enabled = false;
            container.tip = Obj("Tip", token.transform, false);
            Host.AddResource("Abilites", token);

            var item = Obj("Item " + stat).AddComponent<Item>();
            item.abilityName = stat;
            item.mainTip = Obj("Tip", item.transform, false);
            Host.AddResource("Items", item.gameObject);
        }
        // Three items are placed 3 units from the origin: two copies of the first Items resource
        // and one of the second.
        var items = Resources.LoadAll<GameObject>("Items");
        Object.Instantiate(items[0], new Vector3(3, 0, 0), Quaternion.identity);
        Object.Instantiate(items[0], new Vector3(0, 0, 3), Quaternion.identity);
        Object.Instantiate(items[1], new Vector3(-3, 0, 0), Quaternion.identity);

        // Sound and music
        sounds = Obj("Sounds").AddComponent<SoundController>();
        sounds.audioDictionary = Sounds();
        music = Obj("Music").AddComponent<MusicController>();
        music.audioSource1 = Source("Calm", music.transform);
        music.audioSource1.gameObject.AddComponent<Pauser>();
        music.audioSource1.clip = Clip("Calm");
        music.audioSource1.Play();
        music.audioSource2 = Source("Combat", music.transform);
        music.audioSource2.clip = Clip("Combat");
        // Chained assignment: the combat music and the drag sound both start at volume 0, while
        // the calm track is already playing.
        music.audioSource2.volume = board.dragEffect.volume = 0;
        mixer = new AudioMixer();
        // Two volume controls, Music and Effects, share one mixer; Screen reads the mixer by the
        // same group names.
        volumes = new[] { "Music", "Effects" }.Select(group =>
        {
            var volume = Obj("Volume " + group).AddComponent<AudioController>();
            volume.soundGroupName = group;
            volume.audioMixer = mixer;
            volume.scrollbar = volume.gameObject.AddComponent<Scrollbar>();
            volume.fillable = volume.gameObject.AddComponent<Image>();
            // The scrollbar's change event is what carries a new value on to SetSoundLevel.
            volume.scrollbar.onValueChanged.AddListener(_ => volume.SetSoundLevel());
            return volume;
        }).ToArray();

        // Waves and enemies
        waves = Obj("Waves").AddComponent<WaveController>();
        waves.gameObject.AddComponent<AudioSource>();
        // Only the first-wave tip starts visible.
        waves.FirstWaveTip = Tip("FirstWaveTip", null, true);
        waves.NextWaveTip = Tip("NextWaveTip");
        waves.FinalTip = Tip("FinalTip");
        // The enemy bolt: speed 8, damage 8, lives 3 s, ends at its first hit and leaves a Spark
        // that lasts 0.3 s; the Shooter below fires it.
        bolt = Obj("Bolt");
        var projectile = bolt.AddComponent<Projectile>();
        projectile.speed = 8;
        projectile.damage = 8;
        projectile.time = 3;
        projectile.damagerType = HealthController.DamagerType.Enemy;
        projectile.destroyOnFirstHit = true;
        projectile.onDead = Effect("Spark", 0.3f);
        var boltCollider = bolt.AddComponent<Collider>();
        boltCollider.radius = 0.3f;
        boltCollider.isTrigger = true;
        Host.Prefab(bolt);
        // Four enemy kinds with danger 4, 4, 5 and 6; Chaser, Bomber and Shooter move with a
        // NavMeshAgent, Circler moves without one.
        waves.enemyContainers = new[]
        {
            Foe("Chaser", 4, Enemy.MoveType.ToPlayer, 0, 0, e => e.gameObject.AddComponent<NavMeshAgent>()),
            Foe("Bomber", 4, Enemy.MoveType.ToPlayer, 0, 0, e =>
            {
                // The Bomber is removed when it collides.
                e.destroyOnCollision = true;
                e.gameObject.AddComponent<NavMeshAgent>();
            }),
            Foe("Shooter", 5, Enemy.MoveType.AtDistance, 0, 0, e =>
            {
                // The Shooter keeps a distance of 6 and fires at half the default attack speed.
                e.radius = 6;
                e.attackSpeed = 0.5f;
                e.gameObject.AddComponent<NavMeshAgent>();
                e.gameObject.AddComponent<Animator>();
                Host.Set(e, "projectile", bolt);
            }),
            Foe("Circler", 6, Enemy.MoveType.Around, 0, 0, e =>
            {
                // The Circler circles at radius 3 and hits in melee.
                e.radius = 3;
                e.attackMelee = true;
                e.gameObject.AddComponent<Animator>();
            }),
        };

        // Finale and bosses
        final = Obj("Final").AddComponent<Final>();
        final.audioSource = final.gameObject.AddComponent<AudioSource>();
        final.defaultMap = Obj("DefaultMap");
        // The default map starts shown; the abyss map, power charge, second phase, boss bar and
        // both bosses start hidden until the finale shows them.
        final.abyssMap = Obj("AbyssMap", null, false);
        final.portal = Obj("Portal");
        final.portal.AddComponent<AudioSource>().Play();
        final.powerCharge = Obj("PowerCharge", null, false);
        final.secondPhrase = Obj("SecondPhase", null, false);
        final.playerPostion = Obj("PlayerStart").transform;
        // Where the finale puts the player: 5 units behind the origin on z.
        final.playerPostion.position = new Vector3(0, 0, -5);
        final.animatorController = new RuntimeAnimatorController { name = "SecondPhase" };
        final.secondTheme = Clip("Second theme");
        final.musicController = music;
        // The camera follows the player with an orthographic size of 10.
        final.virtualCamera = Obj("Camera").AddComponent<CinemachineVirtualCamera>();
        final.virtualCamera.Follow = player.transform;
        final.virtualCamera.m_Lens.OrthographicSize = 10;
        final.healthBarBoss = Obj("BossBar", null, false);
        // One bar Image serves as hpView for both bosses, so Screen's two boss readings come from
        // the same fill.
        var bar = final.healthBarBoss.AddComponent<Image>();

        final.boss = Obj("Boss", null, false);
        boss = final.boss.AddComponent<Boss>();
        // First boss: 100 health on its HealthController; its death calls OnFirstDead.
        Health(final.boss, HealthController.DamagerType.Enemy, 100, 1, false).onDead.AddListener(final.OnFirstDead);
        boss.characterAnimator = final.boss.AddComponent<Animator>();
        boss.fireball = Attack("Fireball", 4, 0.5f);
        boss.fireZone = Attack("FireZone", 2, 1.5f);
        boss.lazer = Attack("Lazer", 1, 1);
        boss.damage = 10;
        boss.health = 200;
        boss.range = 1;
        // Chained assignment: each of the three recharges is 2.
        boss.fireZoneRecharge = boss.lazerRecharge = boss.ringRecharge = 2;
        boss.hpView = bar;
        boss.music = final.boss.AddComponent<AudioSource>();
        boss.mainLoop = Clip("Boss theme");

        final.boss2 = Obj("Boss2", null, false);
        boss2 = final.boss2.AddComponent<Boss2>();
        // Second boss: 300 health; its death calls Win.
        Health(final.boss2, HealthController.DamagerType.Enemy, 300, 1, false).onDead.AddListener(final.Win);
        boss2.characterAnimator = final.boss2.AddComponent<Animator>();
        boss2.slash = Attack("BossSlash", 0.3f, 1.5f);
        boss2.fireZone = Attack("FireZone", 2, 1.5f);
        boss2.dash = Attack("Dash", 1, 0.5f);
        boss2.damage = 12;
        boss2.range = 1;
        boss2.slashRecharge = boss2.fireZoneRecharge = boss2.dashRecharge = 2;
        boss2.hpView = bar;
        boss2.music = final.boss2.AddComponent<AudioSource>();
        boss2.mainLoop = Clip("Boss2 theme");
        // The finale starts when the wave controller raises its final event.
        waves.final.AddListener(final.StartFinal);

        // Tutorial
        guide = Obj("SkillGuide").AddComponent<SkillGuide>();
        // Three guide tips sit hidden on the skill screen; the hint that points to it has no
        // parent.
        guide.tips = new[] { Tip("Guide 1", skills.transform), Tip("Guide 2", skills.transform), Tip("Guide 3", skills.transform) };
        guide.firstTip = Tip("SkillsHint");
    }

    /// <summary>
    /// Shared enemy defaults: speed 1, attack speed 1, drop chance 30, 0.5 health per wave and a
    /// trigger body of radius 0.5.
    /// </summary>
    static WaveController.EnemyContainer Foe(string name, int danger, Enemy.MoveType moveType, float maxHealth, float damage,
        System.Action<Enemy> setUp)
    {
        var go = Obj(name);
        var enemy = go.AddComponent<Enemy>();
        enemy.moveType = moveType;
        enemy.speed = 1;
        enemy.damage = damage;
        enemy.attackSpeed = 1;
        enemy.dropChance = 30;
        enemy.healthPerWave = 0.5f;
        Health(go, HealthController.DamagerType.Enemy, maxHealth, 0.5f, true);
        // onDeadEffect is private, so it is set by name: a 0.5 s effect named after the enemy,
        // such as Chaser remains.
        Host.Set(enemy, "onDeadEffect", Effect(name + " remains", 0.5f));
        // setUp runs last, so its values override the defaults: the Shooter's attackSpeed 0.5
        // replaces 1.
        setUp(enemy);
        // Each container also gets its own spawn effect prefab that lasts 0.725 s.
        return new WaveController.EnemyContainer { danger = danger, enemyPrefab = Host.Prefab(go), spawnEffect = Effect("Spawn", 0.725f) };
    }
}
