/*
 * Checks, one class at a time, the rules behind the scene-0 jobs: dialogue rows, equipment totals
 * and limits, player and enemy health clamps and invincibility, the attack zone's freeze cooldown,
 * time scaling, wave spawning, package counting and panel handling. Most tests call a class
 * directly and wait only to cross a timer. The wave tests build their own spawner from inactive
 * template objects, set its private fields by reflection, and then count the active clones under
 * the Pool_A and Pool_B objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KinematicCharacterController.Examples;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, grouped by the class that holds them.
/// </summary>
public class RuleTests : GameTest
{
    private const string MainText = Talk + "CenterBottom/Talk/MainText";
    private const string Options = Talk + "RightCenter/ButtonGroup";

    #region Dialogue rows

    [Fact]
    public void Dialogue_ChoiceWaitsForAClickAndTheSecondOptionGivesFood()
    {
        // Three F presses after the panel opens reach the choice row, which hides the continue
        // Button and lists two options.
        Run("move Player -3 0 0", "key F", "wait 0.1", "key F", "key F", "key F");
        Assert.Equal("你想了解些什么？", Text(MainText));
        Assert.Null(Go(Talk + "CenterBottom/Talk/Button"));
        Assert.Equal(new[] { "打听魔王的事", "讨要些食物" },
            ActiveChildren(Options).Select(o => o.GetComponentInChildren<TextMeshProUGUI>().text));
        // The trailing 1 picks the second Option(Clone); its row gives two items of type 2 and
        // clears the options.
        Run("click " + Options + "/Option(Clone) 1");
        Assert.Equal("拿去吧，路上小心。", Text(MainText));
        Assert.Empty(ActiveChildren(Options));
        Assert.Equal(2, Items.Count(i => Game.GetPackageItemById(i.id).type == 2));
        // F on the last row closes the panel.
        Run("key F");
        Assert.Null(Go("Canvas/TalkPanel(Clone)"));
    }

    [Fact]
    public void Dialogue_WaitWithoutTheTokenReturnsToTheHudAndChecksAgainNextTime()
    {
        // Taking the first option and pressing F at the token check without the token closes the
        // panel and returns to the HUD, where Q works again.
        Run("move Player -3 0 0", "key F", "wait 0.1", "key F", "key F", "click " + Options + "/Option(Clone)", "key F");
        Assert.Null(Go("Canvas/TalkPanel(Clone)"));
        Assert.NotNull(Go("Canvas/MainPanel(Clone)"));
        Run("key Q");
        Assert.True(Go("Player").GetComponent<ExampleCharacterController>().Skill1CD > 0);
        // With the token granted, the next F reopens the dialogue at row 5, the token check, and
        // takes the token.
        Game.GetMainItemRandom1(5);
        Run("key F");
        Assert.Equal(5, DialoguePanel.Instance.dialogIndex);
        Assert.Equal(0, Game.GetItemCount(5));
        Assert.NotNull(Go("Canvas/TalkPanel(Clone)"));
    }

    [Fact]
    public void Dialogue_AnOptionLeadingToAnotherChoiceShowsItsOptions()
    {
        Run("move Player -3 0 0", "key F", "wait 0.1");
        // These rows replace the NPC's loaded rows, and the index is reset so that F starts at row
        // 0.
        DialoguePanel.Instance.dialogRows = new[] { "&,0,,甲,5", "END,9", "&,5,,乙,9", "&,6,,丙,9" };
        DialoguePanel.Instance.dialogIndex = 0;
        // Clicking the only option leads to a row that is itself a choice, and both of its options
        // must be listed.
        Run("key F", "click " + Options + "/Option(Clone)");
        Assert.Equal(new[] { "乙", "丙" },
            ActiveChildren(Options).Select(o => o.GetComponentInChildren<TextMeshProUGUI>().text));
    }

    #endregion

    #region Equipment

    [Fact]
    public void Equipment_RefusesAWornItemAndASixthOneAndUnknownUnequips()
    {
        EquipmentManager equipment = EquipmentManager.Instance;
        // Six id-1 weapons with no states.
        List<PackageLocalItem> swords = Enumerable.Range(0, 6).Select(_ => Weapon(1)).ToList();
        Assert.True(equipment.EquipItem(swords[0].uid, 5));
        // A uid that is already worn is refused; five weapons can be worn and a sixth is refused.
        Assert.False(equipment.EquipItem(swords[0].uid, 5));
        for (int i = 1; i < 5; i++)
        {
            Assert.True(equipment.EquipItem(swords[i].uid, 5));
        }
        Assert.False(equipment.EquipItem(swords[5].uid, 5));
        Assert.Equal(5, equipment.equippedItems.Count);
        // 45 = 20 base + five times id 1's table attack of 5.
        Assert.Equal(45, Player.AttackPower);
        // Unequipping a uid that is not worn returns false.
        Assert.False(equipment.UnequipItem("none"));
    }

    [Fact]
    public void Equipment_TotalsAddTableAndStatesOfWornItemsOnly()
    {
        EquipmentManager equipment = EquipmentManager.Instance;
        // Only worn items count: id 3 sits in the package unworn, and the unknown uid equips
        // nothing. 45 = id 2's 10 + 3 + id 4's table attack + 2, which leaves 30 for id 4; the 999
        // and 0 passed here do not change the totals.
        equipment.EquipItem(Weapon(2, (StatesType.AttackPower, 3), (StatesType.MaxHealth, 20)).uid, 999);
        equipment.EquipItem(Weapon(4, (StatesType.MaxMana, 7), (StatesType.AttackPower, 2)).uid, 0);
        Weapon(3, (StatesType.AttackPower, 50));
        equipment.EquipItem("not in the package", 50);
        Assert.Equal(45, equipment.GetTotalAttackBonus());
        Assert.Equal(20, equipment.GetTotalAddHealth());
        Assert.Equal(7, equipment.GetTotalAddMana());
        Assert.Equal(65, Player.AttackPower);
        // 120 = 100 + 20 and 57 = 50 + 7.
        Assert.Equal(120, Player.MaxHealth);
        Assert.Equal(57, Player.MaxMana);
    }

    #endregion

    #region PlayerHealth

    [Fact]
    public void PlayerHealth_ValuesStayBetweenZeroAndMax()
    {
        // Healing at full stays at 100, spending 80 of 50 mana stops at 0, and adding 70 back
        // stops at 50.
        Player.AddHealth(30);
        Assert.Equal(100, Player.Health);
        Player.UseMana(80);
        Assert.Equal(0, Player.Mana);
        Player.AddMana(70);
        Assert.Equal(50, Player.Mana);
        // A bonus of 20 raises the max to 120 so healing can fill it; removing the bonus clamps
        // health back to 100.
        Player.SetHealthBonus(20);
        Player.AddHealth(30);
        Assert.Equal(120, Player.Health);
        Player.SetHealthBonus(0);
        Assert.Equal(100, Player.Health);
    }

    [Fact]
    public void PlayerHealth_HealthAboveTheBaseMaxComesBackWithItsBonus()
    {
        // With +30 max health worn, healing to 130 is saved; after Restart both max and health are
        // 130, so the bonus is in place before the saved health is clamped.
        EquipmentManager.Instance.EquipItem(Weapon(1, (StatesType.MaxHealth, 30)).uid, 5);
        Player.AddHealth(30);
        Restart();
        Assert.Equal(130, Player.MaxHealth);
        Assert.Equal(130, Player.Health);
    }

    #endregion

    #region EnemyHealth

    [Fact]
    public void EnemyHealth_OverkillStopsAtZeroAndDeathHappensOnce()
    {
        EnemyHealth boss = Go("Boss").GetComponent<EnemyHealth>();
        // 90 and then 30 damage, 0.3 s apart, drive HP to 0, not to −20.
        boss.TakeDamage(90);
        Run("wait 0.3");
        boss.TakeDamage(30);
        Assert.Equal(0, boss.HP);
        int items = Items.Count;
        // A later hit on the dead boss changes nothing: no new drops and still one token.
        Run("wait 0.3");
        boss.TakeDamage(30);
        Assert.Equal(0, boss.HP);
        Assert.Equal(items, Items.Count);
        Assert.Equal(1, Game.GetItemCount(5));
    }

    [Fact]
    public void EnemyHealth_HitsInsideTheInvincibilityWindowAreIgnored()
    {
        EnemyHealth boss = Go("Boss").GetComponent<EnemyHealth>();
        // The second 10 inside the window is ignored; the window is still open at 0.2 s and closed
        // by 0.3 s, so 100 → 90 → 80.
        boss.TakeDamage(10);
        boss.TakeDamage(10);
        Run("wait 0.2");
        boss.TakeDamage(10);
        Assert.Equal(90, boss.HP);
        Run("wait 0.1");
        boss.TakeDamage(10);
        Assert.Equal(80, boss.HP);
    }

    #endregion

    [Fact]
    public void AttackZone_FreezeWaitsOutItsCooldownButSlowMotionDoesNot()
    {
        // The first dash-timed touch freezes the boss, which is free again after 5.1 s. An
        // immediate second touch still gives slow motion but no freeze, and 5 s later a third
        // freezes it again. No touch deals damage.
        Run("send Boss OpenATDColider", "key LeftShift", "touch Player Boss/AttackZone", "wait 5.1");
        Assert.Equal(1, Boss.Animator.speed);
        Run("key LeftShift", "touch Player Boss/AttackZone");
        Assert.Equal(0.05f, Time.timeScale);
        Assert.Equal(1, Boss.Animator.speed);
        Run("wait 5", "key LeftShift", "touch Player Boss/AttackZone");
        Assert.Equal(0, Boss.Animator.speed);
        Assert.Equal(100, Player.Health);
    }

    [Fact]
    public void Time_PauseHoldsAgainstSlowMotionAndResumeRestoresIt()
    {
        TimeManager time = TimeManager.Instance;
        // DoSlowMotion during the pause leaves the scale at 0; resuming gives 0.05, so the slow
        // motion's recovery did not advance during the paused second, and one more second brings
        // it to 1.
        time.DoSlowMotion();
        time.PauseGame();
        time.DoSlowMotion();
        Run("wait 1");
        Assert.Equal(0, Time.timeScale);
        time.ResumeGame();
        Assert.Equal(0.05f, Time.timeScale);
        Run("wait 1");
        Assert.Equal(1, Time.timeScale);
    }

    #region Waves

    private static GameObject Template(string name)
    {
        // The template stays inactive and is passed as a prefab; its name gives the Pool_A or
        // Pool_B holder and the A(Clone) names checked below.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static WaveConfig Wave(bool infinite, int maxConcurrent, float interval, params (GameObject prefab, int weight)[] types)
    {
        // A delay of 0 and an interval whose min equals its max make spawns start at once and keep
        // them evenly spaced.
        var wave = new WaveConfig
        {
            isInfiniteWave = infinite,
            delayBeforeWave = 0,
            maxConcurrent = maxConcurrent,
            spawnInterval = new FloatRange(interval, interval)
        };
        wave.enemyTypes.AddRange(types.Select(t => new EnemySpawnInfo { prefab = t.prefab, weight = t.weight }));
        return wave;
    }

    /// <summary>
    /// A spawner set up as the scene file sets the scene's one, fields included.
    /// </summary>
    private static EnemySpawnSystem Spawner(List<GameObject> spawned, params WaveConfig[] waves)
    {
        GameObject go = Template("Spawner");
        // The spawner's own transform is the only spawn point.
        var strategy = go.AddComponent<RandomPointSpawnStrategy>();
        strategy.spawnPoints.Add(go.transform);
        var system = go.AddComponent<EnemySpawnSystem>();
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
        // The private fields are set by reflection while the object is inactive, so that when it
        // is activated the system starts with them in place.
        typeof(EnemySpawnSystem).GetField("spawnStrategy", flags).SetValue(system, strategy);
        typeof(EnemySpawnSystem).GetField("waveConfigs", flags).SetValue(system, waves.ToList());
        // spawned.Add records every enemy the system spawns.
        system.OnEnemySpawned += spawned.Add;
        go.SetActive(true);
        return system;
    }

    [Fact]
    public void Waves_WeightsPickTheTypeAndMaxConcurrentCapsAnInfiniteWave()
    {
        // The run is seeded; A has weight 3 of 4, so about 30 of the 40 spawns should be A, and
        // 24..36 allows for spread.
        Random.InitState(7);
        var spawned = new List<GameObject>();
        Spawner(spawned, Wave(true, 4, 0.1f, (Template("A"), 3), (Template("B"), 1)));
        for (int round = 0; round < 10; round++)
        {
            // With a 0.1 s interval one second fills the cap of 4, and deactivating them all frees
            // the slots for the next round.
            Run("wait 1");
            List<GameObject> active = ActiveChildren("Pool_A").Concat(ActiveChildren("Pool_B")).ToList();
            Assert.Equal(4, active.Count);
            active.ForEach(e => e.SetActive(false));
        }
        Assert.Equal(40, spawned.Count);
        Assert.InRange(spawned.Count(e => e.name == "A(Clone)"), 24, 36);
    }

    [Fact]
    public void Waves_NextWaveWaitsUntilAllAreGoneAndSpawnsAreSpacedByTheInterval()
    {
        var spawned = new List<GameObject>();
        var times = new List<float>();
        Spawner(spawned, Wave(false, 5, 0.5f, (Template("A"), 3)), Wave(false, 5, 0.5f, (Template("B"), 1)))
            .OnEnemySpawned += _ => times.Add(Time.time);
        // Three spawns in 3 s, each 0.49–0.52 s after the one before, and no more in the rest of
        // that time, even though the cap is 5.
        Run("wait 3");
        Assert.Equal(3, spawned.Count);
        Assert.All(times.Skip(1).Zip(times, (b, a) => b - a), gap => Assert.InRange(gap, 0.49f, 0.52f));
        // Wave 2 starts only once every wave-1 enemy is inactive; within 1.5 s, B(Clone) becomes
        // the fourth spawn.
        ActiveChildren("Pool_A").ForEach(e => e.SetActive(false));
        Run("wait 1.5");
        Assert.Equal("B(Clone)", spawned.Last().name);
        Assert.Equal(4, spawned.Count);
    }

    #endregion

    [Fact]
    public void GameManager_CountsUnitsByIdAndDeletesOneUnitAtATime()
    {
        // Two grants of id 6 make 6 units, and three grants make 3 entries; deleting one unit of
        // id 6 leaves 5 and keeps the entry.
        Game.GetMainItemRandom1(6);
        Game.GetMainItemRandom1(6);
        Game.GetMainItemRandom1(5);
        Assert.Equal(6, Game.GetItemCount(6));
        Game.RandomDeleteItem1(6);
        Assert.Equal(5, Game.GetItemCount(6));
        Assert.Equal(3, Items.Count);
        // Deleting the only unit of id 5 removes its entry, and LoadPackage reads back 2 entries,
        // so deletions are saved at once.
        Game.RandomDeleteItem1(5);
        Assert.Equal(0, Game.GetItemCount(5));
        Assert.Equal(2, PackageLocalData.Instance.LoadPackage().Count);
    }

    [Fact]
    public void UIManager_ReopeningGivesTheOpenPanelUnknownIsAnErrorAndClosingNeedsAnOpenPanel()
    {
        // Opening a panel that is already open returns the existing panel without making a second
        // copy.
        BasePanel hud = UIManager.Instance.OpenPanel(UIConst.MainPanel);
        Assert.Same(Go("Canvas/MainPanel(Clone)").GetComponent<MainPanel>(), hud);
        Assert.Single(ActiveChildren("Canvas"));
        // An id that UIManager does not know returns null and logs one error, which
        // EngineLoop.Errors counts.
        Assert.Null(UIManager.Instance.OpenPanel(UIConst.EnemyUI));
        Assert.Equal(1, EngineLoop.Errors);
        // Closing a panel that is not open returns false; closing the HUD returns true, and the
        // HUD is gone a frame later.
        Assert.False(UIManager.Instance.ClosePanel(UIConst.SettingPanel));
        Assert.True(UIManager.Instance.ClosePanel(UIConst.MainPanel));
        Run("wait 0.05");
        Assert.Null(Go("Canvas/MainPanel(Clone)"));
    }
}
