/*
 * The constructor and Dispose bracket every test: setup points the save at a fresh temp folder
 * through an environment variable, captures stderr, resets static game state and reloads the data
 * manager. Teardown deletes the folder and throws if the captured text holds exception output.
 * StartLevel is the usual entry point: it saves Data, builds the scene with Level and the UI
 * prefab with UI, adds the scene loader and steps one frame. Prefabs are built by Asset and
 * registered with Host under the paths the game loads them by. UI wires panel fields by
 * reflection, and the remaining helpers expose Data, the saved file, panels, clicks and time in
 * 0.02 s steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a cleared world with its own save folder, and builds the few objects that
/// the game's scenes and prefabs hold: the level's stands, the player, enemy and boss prefabs, the
/// pools, and the UI prefab's panels with the children that the code indexes.
/// </summary>
public abstract class World : IDisposable
{
    /// <summary>
    /// Unique per instance through a GUID, so no two tests share a save; Dispose deletes it.
    /// </summary>
    protected readonly string dataPath;
    /// <summary>
    /// Receives everything written to Console.Error from construction on; Dispose scans it for
    /// exceptions.
    /// </summary>
    readonly System.IO.StringWriter errors = new System.IO.StringWriter();
    protected GameObject ui;
    /// <summary>
    /// Set by Level; PreviewWeapon reads the preview skin through it.
    /// </summary>
    protected PlayingCol playing;

    protected World()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "watershooty-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("WATERSHOOTY_DATA_PATH", dataPath);
        // Swapped in before Host.Clear so errors raised during setup are caught too.
        Console.SetError(errors);
        Host.Clear();
        lygame.LyGames.ResetStandIn();
        // Static loader fields and the data manager's flags live for the whole process, so each
        // test resets them.
        WaterShooty_GameLoder.isOpenRedPacket = false;
        WaterShooty_GameLoder.uiObj = null;
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = false;
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting = false;
        // Loaded last, after the data path and resets are in place.
        Singleton<WaterShooty_DataManager>.Instance.ReadJsonData();
    }

    public void Dispose()
    {
        Host.Clear();
        // Cleared so a base set by one test does not carry into the next.
        Environment.SetEnvironmentVariable("WATERSHOOTY_WWW_BASE", null);
        // A folder that cannot be deleted is left behind instead of failing teardown.
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
        // The engine logs an exception thrown in a message and goes on, as Unity does; a test fails on it.
        if (errors.ToString().Contains("Exception"))
        {
            throw new Exception(errors.ToString());
        }
    }

    protected static WaterShooty_GameData Data
    {
        // The live in-memory game data; changes made before StartLevel are what it saves.
        get { return Singleton<WaterShooty_DataManager>.Instance.data; }
    }

    protected static WaterShooty_GameData Saved()
    {
        // Reads the file on disk, not Data, so asserting on it proves a save happened.
        string path = Path.Combine(Application.persistentDataPath, "WaterShooty_GameData.json");
        return Newtonsoft.Json.JsonConvert.DeserializeObject<WaterShooty_GameData>(File.ReadAllText(path));
    }

    protected static void Seconds(float seconds)
    {
        // Rounds to whole 0.02 s steps: 0.5 s is 25 steps, 0.9 s is 45, 2.9 s is 145.
        Host.Step((int)Math.Round(seconds / 0.02f));
    }

    /// <summary>The weapon held by the menu's preview skin, once the frame's destroys are done.</summary>
    protected string PreviewWeapon()
    {
        // Stepping first lets the previous weapon's destroy take effect, so child 0 is the new
        // weapon.
        Host.Step();
        Transform skin = playing.PlayerSkin.GetComponent<PlayerSkinPosCol>().skinPos.GetChild(0);
        return skin.GetComponent<PlayerSkinCol>().QiangPos.GetChild(0).name;
    }

    protected static T Panel<T>() where T : Component
    {
        // Searches inactive objects as well and returns the first match.
        return UnityEngine.Object.FindObjectOfType<T>(true);
    }

    /// <summary>A tap: only a shown, interactable button takes it.</summary>
    protected static void Click(Button button)
    {
        // On a hidden or disabled button the tap does nothing, so an assertion on its effect
        // fails.
        if (button.interactable && button.gameObject.activeInHierarchy)
        {
            button.onClick.Invoke();
        }
    }

    protected static GameObject Obj(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        // Set after parenting, so position is in world space, not relative to the parent.
        go.transform.position = position;
        return go;
    }

    protected static GameObject Obj(string name, Transform parent)
    {
        // A child starts at its parent's position, a root object at the origin.
        return Obj(name, parent, parent == null ? Vector3.zero : parent.position);
    }

    /// <summary>Builds an object out of the scene (under an inactive holder) and registers it.</summary>
    protected static GameObject Asset(string path, Action<GameObject> build)
    {
        GameObject holder = new GameObject("holder");
        // Inactive, so objects built under it and the components that build adds stay asleep
        // rather than running in the scene.
        holder.SetActive(false);
        GameObject go = Obj(path.Substring(path.LastIndexOf('/') + 1), holder.transform);
        build(go);
        Host.RegisterAsset(path, go);
        UnityEngine.Object.Destroy(holder);
        return go;
    }

    static SphereCollider Sphere(GameObject go, float radius, bool trigger, Vector3 center)
    {
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        collider.center = center;
        return collider;
    }

    static Rigidbody Body(GameObject go)
    {
        Rigidbody rigid = go.AddComponent<Rigidbody>();
        // Gravity off, so these bodies move only as the code moves them.
        rigid.useGravity = false;
        return rigid;
    }

    static void Pool(string name, Transform parent, Dictionary<string, Action<GameObject>> prefabs)
    {
        GameObject go = Obj(name, parent);
        // Kept inactive until its name and prefab list are set, so the pool sees both when it
        // wakes.
        go.SetActive(false);
        SpawnPool pool = go.AddComponent<SpawnPool>();
        pool.poolName = name;
        pool.prefabs = new List<Transform>();
        foreach (KeyValuePair<string, Action<GameObject>> prefab in prefabs)
        {
            // Prefabs are registered as "Pool/<pool name>/<key>".
            pool.prefabs.Add(Asset("Pool/" + name + "/" + prefab.Key, prefab.Value).transform);
        }
        go.SetActive(true);
    }

    /// <summary>
    /// The level scene: camera, stands, PlayingCol with the menu's preview skin, the pools, and
    /// the prefabs that ResManager loads. Stand i of the player is at x = 5i, its enemy at z = 12.
    /// </summary>
    protected void Level()
    {
        GameObject cam = Obj("Main Camera", null);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        Transform playerPos = Obj("PlayerPos", null).transform;
        Transform enemyPos = Obj("EnemyPos", null).transform;
        Transform bossPos = Obj("BossPos", null).transform;
        Transform bossPlayerPos = Obj("BossPlayerPos", null).transform;
        Obj("Enemys", null);
        // Eight stands per set; player stand i faces (Driection)(i % 3), and boss group i has
        // three points at x = 5i - 3, 5i, 5i + 3 and z = 15, e.g. 2, 5 and 8 for i = 1.
        for (int i = 0; i < 8; i++)
        {
            Obj("Pos_" + i, playerPos, new Vector3(5 * i, 0, 0)).AddComponent<PlayerPosCol>().driection = (Driection)(i % 3);
            Obj("Pos_" + i, enemyPos, new Vector3(5 * i, 0, 12));
            Obj("Pos_" + i, bossPlayerPos, new Vector3(5 * i, 0, 0));
            Transform group = Obj("Group_" + i, bossPos).transform;
            for (int k = 0; k < 3; k++)
            {
                Obj("Point_" + k, group, new Vector3(5 * i + 3 * k - 3, 0, 15));
            }
        }

        // One player prefab per outfit id 2000 to 2004.
        for (int id = 2000; id < 2005; id++)
        {
            Asset("Prefabs/Player/Player_" + id, Player);
        }
        Asset("Prefabs/Enemy/Enemy_1", go =>
        {
            go.tag = "Enemy";
            Obj("Model", go.transform).AddComponent<Animator>();
            EnemyCol enemy = go.AddComponent<EnemyCol>();
            enemy.meshRenderer = Obj("Mesh", go.transform).transform;
            enemy.meshRenderer.gameObject.AddComponent<SkinnedMeshRenderer>();
            enemy.firePos = Obj("firePos", go.transform, new Vector3(0, 1.4f, 1.5f)).transform;
            Sphere(go, 0.8f, false, new Vector3(0, 1, 0));
        });
        Asset("Prefabs/Boss/Boss_1", go =>
        {
            go.tag = "Boss";
            Obj("Model", go.transform).AddComponent<Animator>();
            go.AddComponent<NavMeshAgent>().speed = 10;
            Body(go);
            BossCol boss = go.AddComponent<BossCol>();
            boss.firePos = Obj("firePos", go.transform, new Vector3(0, 1.4f, 1.5f)).transform;
            Sphere(go, 0.8f, false, new Vector3(0, 1, 0));
        });
        for (int id = 1000; id < 1005; id++)
        {
            // Empty weapon prefabs; only their clone names, e.g. Weapon_1003(Clone), are checked.
            Asset("Prefabs/Weapon/Weapon_" + id, go => { });
        }
        for (int id = 2000; id < 2005; id++)
        {
            Asset("Prefabs/PlayerSkin/PlayerSkin_" + id, go =>
            {
                Obj("Model", go.transform).AddComponent<Animator>();
                go.AddComponent<PlayerSkinCol>().QiangPos = Obj("QiangPos", go.transform).transform;
            });
        }

        Pool("Pool", null, new Dictionary<string, Action<GameObject>>
        {
            { "bullet_" + Data.gunID, go => { go.AddComponent<PlayerBulletCol>(); Body(go); Sphere(go, 0.2f, true, Vector3.zero); } },
            { "ShuiZi_" + Data.gunID, go => go.AddComponent<ShuiZiCol>() },
            { "bullet_enemy", go => { go.AddComponent<EnemyBulletCol>(); Body(go); Sphere(go, 0.2f, false, Vector3.zero); } },
            { "bullet_boss", go => { go.AddComponent<EnemyBulletCol>(); Body(go); Sphere(go, 0.2f, false, Vector3.zero); } },
            { "ShouLei", go => { go.AddComponent<ShouLeiCol>(); Body(go); Sphere(go, 0.3f, true, Vector3.zero); } },
            { "ShouLei_bao", go => { } },
            { "HB", go => { go.tag = "HB"; Body(go); Sphere(go, 0.5f, true, Vector3.zero); } },
        });
        Pool("HpPool", null, new Dictionary<string, Action<GameObject>>
        {
            { "enemyHp", go => { go.AddComponent<RectTransform>(); Obj("Txt", go.transform).AddComponent<Text>(); } },
        });
        Pool("Tips", null, new Dictionary<string, Action<GameObject>>
        {
            { "tipTxt", go => { go.AddComponent<Text>(); go.AddComponent<WaterShooty_UITipCol>(); } },
        });

        GameObject playingObj = Obj("PlayingCol", null);
        // Kept inactive until PlayerSkin is assigned, so PlayingCol has it when it wakes.
        playingObj.SetActive(false);
        playing = playingObj.AddComponent<PlayingCol>();
        GameObject skin = Obj("PlayerSkin", playingObj.transform);
        skin.AddComponent<PlayerSkinPosCol>().skinPos = Obj("SkinPos", skin.transform).transform;
        playing.PlayerSkin = skin;
        playingObj.SetActive(true);
    }

    /// <summary>The level scene as it opens on the saved game: its objects, the UI prefab and ScenceLoad.</summary>
    protected WaterShooty_ScenceLoad StartLevel()
    {
        // Saved first so the scene loads the Data the test prepared.
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
        Level();
        UI();
        WaterShooty_ScenceLoad load = Obj("ScenceLoad", null).AddComponent<WaterShooty_ScenceLoad>();
        // One step runs the loader's first frame.
        Host.Step();
        return load;
    }

    static void Player(GameObject go)
    {
        go.tag = "Player";
        Obj("Model", go.transform).AddComponent<Animator>();
        PlayerCol player = go.AddComponent<PlayerCol>();
        player.QiangPos = Obj("QiangPos", go.transform).transform;
        player.San = Obj("San", go.transform).transform;
        player.firePos = Obj("firePos", go.transform, new Vector3(0, 1.4f, 1.2f)).transform;
        go.AddComponent<NavMeshAgent>().speed = 10;
        Sphere(go, 0.8f, false, new Vector3(0, 1, 0));
    }

    /// <summary>
    /// The UI prefab, inactive as the loader leaves it: every panel with its fields filled by
    /// objects that carry the field's component and three levels of children, the panel fields
    /// pointing at the panels, and the shop lists with five items each.
    /// </summary>
    protected GameObject UI()
    {
        ui = new GameObject("UI");
        ui.SetActive(false);
        Dictionary<string, GameObject> panels = new Dictionary<string, GameObject>();
        List<Component> all = new List<Component>
        {
            Panel<WaterShooty_MainPanel>(panels, "mainPanel", true),
            Panel<WaterShooty_GamePanel>(panels, "gamePanel", false),
            Panel<WaterShooty_PassPanel>(panels, "passPanel", false),
            Panel<WaterShooty_FailPanel>(panels, "failPanel", false),
            Panel<WaterShooty_RevivePanel>(panels, "revivePanel", false),
            Panel<WaterShooty_GetNewSkinPanel>(panels, "getNewSkinPanel", false),
            Panel<WaterShooty_CommentPanel>(panels, "commentPanel", false),
            Panel<WaterShooty_SkinPanel>(panels, "skinPanel", false),
            Panel<WaterShooty_LotteryPanel>(panels, "lotteryPanel", false),
            Panel<WaterShooty_SettingPanel>(panels, "settingPanel", false),
            Panel<WaterShooty_PausePanel>(panels, "pausePanel", false),
            Panel<WaterShooty_UnlockTipPanel>(panels, "unlockTipPanel", false),
            Panel<RedPacketPanelCol>(panels, "redPacketPanel", false),
        };
        // Second pass: a GameObject field named like a panel is pointed at that panel, replacing
        // the placeholder from Fill; e.g. the new-skin offer's passPanel becomes the real pass
        // panel, while a field naming its own panel is left alone.
        foreach (Component panel in all)
        {
            foreach (FieldInfo field in panel.GetType().GetFields())
            {
                if (field.FieldType == typeof(GameObject) && panels.ContainsKey(field.Name) && panels[field.Name] != panel.gameObject)
                {
                    field.SetValue(panel, panels[field.Name]);
                }
            }
        }
        WaterShooty_SkinPanel skinPanel = panels["skinPanel"].GetComponent<WaterShooty_SkinPanel>();
        // Items are built after the wiring, five per list.
        Items<WaterShooty_GunSkinItems>(skinPanel, skinPanel.weaponList);
        Items<WaterShooty_PlayerSkinItems>(skinPanel, skinPanel.skinList);
        Items<WaterShooty_DanceItems>(skinPanel, skinPanel.danceList);
        // The loader finds this UI through the static field.
        WaterShooty_GameLoder.uiObj = ui;
        return ui;
    }

    Component Panel<T>(Dictionary<string, GameObject> panels, string name, bool active) where T : Component
    {
        // Built inactive and filled before taking its start state; only mainPanel starts active.
        GameObject go = Obj(name, ui.transform);
        go.SetActive(false);
        T panel = go.AddComponent<T>();
        Fill(panel);
        panels[name] = go;
        go.SetActive(active);
        return panel;
    }

    static void Fill(Component target)
    {
        // Only public fields still null are filled: GameObject and Transform get a RectTransform
        // part, the six UI component types get that component, and other types stay null.
        foreach (FieldInfo field in target.GetType().GetFields())
        {
            Type type = field.FieldType;
            if (field.GetValue(target) != null)
            {
                continue;
            }
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                GameObject go = Part(field.Name, target.transform);
                go.AddComponent<RectTransform>();
                field.SetValue(target, type == typeof(GameObject) ? (object)go : go.transform);
            }
            else if (type == typeof(Button) || type == typeof(Text) || type == typeof(Image) || type == typeof(Slider)
                || type == typeof(InputField) || type == typeof(Toggle))
            {
                GameObject go = Part(field.Name, target.transform);
                if (type == typeof(Button))
                {
                    // The Image goes on before the Button, giving it a graphic.
                    go.AddComponent<Image>();
                }
                field.SetValue(target, type == typeof(Button) ? go.AddComponent<Button>()
                    : type == typeof(Text) ? go.AddComponent<Text>()
                    : type == typeof(Image) ? go.AddComponent<Image>()
                    : type == typeof(Slider) ? go.AddComponent<Slider>()
                    : type == typeof(InputField) ? go.AddComponent<InputField>()
                    : (Component)go.AddComponent<Toggle>());
            }
        }
    }

    /// <summary>An object under a holder of its own, with its children.</summary>
    static GameObject Part(string name, Transform parent)
    {
        // The part sits under its own "<name>Bg" holder, so its parent is that holder, not the
        // panel.
        return Kids(Obj(name, Obj(name + "Bg", parent).transform));
    }

    /// <summary>Four children of three children each, the grandchildren with a Text.</summary>
    static GameObject Kids(GameObject go)
    {
        // A field or item named X gets X_0 to X_3, each with X_i_0 to X_i_2 holding a Text; e.g.
        // Badge(list, 0, 1).transform.GetChild(0) finds a Text label.
        for (int i = 0; i < 4; i++)
        {
            GameObject child = Obj(go.name + "_" + i, go.transform);
            for (int k = 0; k < 3; k++)
            {
                Obj(child.name + "_" + k, child.transform).AddComponent<Text>();
            }
        }
        return go;
    }

    static void Items<T>(WaterShooty_SkinPanel skinPanel, Transform list) where T : Component
    {
        // Each old child is unparented before its deferred Destroy so childCount drops at once and
        // the loop ends.
        while (list.childCount > 0)
        {
            GameObject old = list.GetChild(0).gameObject;
            old.transform.SetParent(null);
            UnityEngine.Object.Destroy(old);
        }
        for (int i = 0; i < 5; i++)
        {
            GameObject go = Obj(typeof(T).Name + i, list);
            // Inactive until itemId, skinPanel and Fill are in place, so the item sees them when
            // it wakes; itemId is the list index, e.g. weapon item 2 gets 2.
            go.SetActive(false);
            Kids(go);
            go.AddComponent<Button>();
            T item = go.AddComponent<T>();
            typeof(T).GetField("itemId").SetValue(item, i);
            typeof(T).GetField("skinPanel").SetValue(item, skinPanel);
            Fill(item);
            go.SetActive(true);
        }
    }
}
