using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene files: each scene's objects are built when SceneManager raises sceneLoaded. An object
/// is built inactive, given its components and fields, then activated, so Awake sees the fields.
/// </summary>
public static class Scenes
{
    private static bool subscribed;

    public static void Init()
    {
        if (subscribed)
        {
            return;
        }
        subscribed = true;
        SceneManager.sceneLoaded += (scene, mode) => Build(SceneManager.GetActiveScene().buildIndex);
    }

    private static void Build(int index)
    {
        switch (index)
        {
            case 0:
                BuildScene0();
                break;
            case 1:
                BuildScene1();
                break;
            case 2:
                BuildScene2();
                break;
        }
    }

    private static void BuildScene0()
    {
        GameObject canvas = New("Canvas", Vector3.zero);
        canvas.AddComponent<CanvasKeep>();
        canvas.SetActive(true);

        // Before the Boss: its health bar takes Camera.main in Awake.
        GameObject mainCamera = New("Main Camera", new Vector3(0, 5, -10));
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.SetActive(true);

        Single<GameManager>("GameManager");
        Single<TimeManager>("TimeManager");
        Single<EquipmentManager>("EquipmentManager");
        Single<BuildManager>("BuildManager");

        GameObject setting = New("SettingManager", Vector3.zero);
        setting.AddComponent<SettingManager>().mixer = Resources.Load<AudioMixer>("Music/AudioMixer");
        setting.SetActive(true);

        // VolumeManager takes the Volume of its own object in Awake.
        GameObject volume = New("VolumeManager", Vector3.zero);
        volume.AddComponent<Volume>();
        volume.AddComponent<VolumeManager>();
        volume.SetActive(true);

        // Before MiniMap, the Boss and the spawn system: they look up Player and PlayerRoot in Awake.
        Place("Prefabs/Player", Vector3.zero);

        GameObject miniMap = New("MiniMap", new Vector3(0, 30, 0));
        miniMap.AddComponent<Camera>();
        miniMap.AddComponent<MiniMap>();
        miniMap.SetActive(true);

        Place("Prefabs/Chest", new Vector3(4, 0, 0));
        Place("Prefabs/Door", new Vector3(0, 0, 4));
        Place("Prefabs/NPC", new Vector3(-4, 0, 0));

        // Beyond the chase range of 20, so it starts on patrol.
        GameObject bossPrefab = Resources.Load<GameObject>("Prefabs/Enemy/Boss");
        Place("Prefabs/Enemy/Boss", new Vector3(40, 0, 0));

        GameObject spawner = New("EnemySpawnSystem", Vector3.zero);
        RandomPointSpawnStrategy strategy = spawner.AddComponent<RandomPointSpawnStrategy>();
        strategy.spawnPoints = new List<Transform>
        {
            Point("SpawnPoint1", spawner, new Vector3(0, 0, -50)),
            Point("SpawnPoint2", spawner, new Vector3(-50, 0, 0)),
        };
        EnemySpawnSystem system = spawner.AddComponent<EnemySpawnSystem>();
        WaveConfig wave = new WaveConfig
        {
            waveName = "Wave1",
            delayBeforeWave = 3f,
            maxConcurrent = 1,
            spawnInterval = new FloatRange(1f, 2f),
        };
        wave.enemyTypes.Add(new EnemySpawnInfo { prefab = bossPrefab, weight = 2 });
        // Once the first wave is gone, the second one goes on spawning one boss at a time.
        WaveConfig endless = new WaveConfig
        {
            waveName = "Wave2",
            isInfiniteWave = true,
            maxConcurrent = 1,
        };
        endless.enemyTypes.Add(new EnemySpawnInfo { prefab = bossPrefab });
        SetPrivate(system, "spawnStrategy", strategy);
        SetPrivate(system, "waveConfigs", new List<WaveConfig> { wave, endless });
        spawner.SetActive(true);

        GameObject water = New("Water", new Vector3(0, -0.5f, 20));
        water.AddComponent<Renderer>();
        water.AddComponent<UVscroll>();
        water.SetActive(true);

        GameObject dummy = New("Dummy", new Vector3(-20, 0, 0));
        dummy.AddComponent<Animator>();
        dummy.AddComponent<EnemyAttackTest>();
        dummy.SetActive(true);
    }

    /// <summary>
    /// The character screen: a preview model, its camera with two spots, and the panel.
    /// </summary>
    private static void BuildScene1()
    {
        GameObject uiPlayer = New("UIPlayer", Vector3.zero);
        uiPlayer.tag = "UIPlayer";
        uiPlayer.AddComponent<Animator>();
        // Under the model rather than the camera, so the spots stay put while the camera moves.
        Transform statsView = Point("CameraPosition0", uiPlayer, new Vector3(0, 1.5f, 3));
        Transform weaponView = Point("CameraPosition1", uiPlayer, new Vector3(1.5f, 1.2f, 2));
        statsView.rotation = Quaternion.LookRotation(-statsView.position);
        weaponView.rotation = Quaternion.LookRotation(-weaponView.position);
        uiPlayer.SetActive(true);

        GameObject camera = New("UICamera", statsView.position);
        camera.tag = "UICamera";
        camera.transform.rotation = statsView.rotation;
        camera.AddComponent<Camera>();
        UICamera uiCamera = camera.AddComponent<UICamera>();
        uiCamera.cameraPositions = new[] { statsView, weaponView };
        uiCamera.targetCharacter = uiPlayer.transform;
        camera.SetActive(true);

        UIManager.Instance.OpenPanel(UIConst.PlayerStateMainPanel);
    }

    private static void BuildScene2()
    {
        GameObject spawnPoint = New("SpawnPoint", new Vector3(30, 0, 30));
        spawnPoint.AddComponent<TPScene2>();
        spawnPoint.SetActive(true);

        Single<BuildManager>("BuildManager");
    }

    private static GameObject New(string name, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        return go;
    }

    private static void Single<T>(string name) where T : Component
    {
        GameObject go = New(name, Vector3.zero);
        go.AddComponent<T>();
        go.SetActive(true);
    }

    private static Transform Point(string name, GameObject parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.position = position;
        return go.transform;
    }

    /// <summary>
    /// A prefab placed in the scene keeps the prefab's name.
    /// </summary>
    private static GameObject Place(string path, Vector3 position)
    {
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(path), position, Quaternion.identity);
        go.name = go.name.Replace("(Clone)", "");
        return go;
    }

    /// <summary>
    /// A private [SerializeField] field, set as the scene file would.
    /// </summary>
    private static void SetPrivate(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }
}
