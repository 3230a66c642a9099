/*
 * Plays each job of scene 0 end to end through GameTest's host commands (move, key, click, send,
 * touch, slide, wait) and checks what the player would see: HUD texts and sliders found by
 * hierarchy path, animator states, time scale, scene index, saved items and player stats. xUnit
 * builds a new instance per test, so the GameTest constructor boots each one freshly with cleared
 * prefs and numbers start from base values: 100 health, 50 mana and 20 attack. Waits are sized in
 * pairs that straddle a timer, asserting just before and just after it fires. Several tests end by
 * requiring EngineLoop.Errors to have stayed at 0.
 */
using DamageNumbersPro;
using KinematicCharacterController.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each of the game's jobs, played on scene 0 as the host plays it.
/// </summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Pickup list under the HUD; the chest test counts its active children to see which pickups
    /// are shown.
    /// </summary>
    private const string Pickups = "LeftBottom/GetItemScroll/Viewport/Content";

    /// <summary>
    /// Reads layer 0 only, so a state on another animator layer would not be seen.
    /// </summary>
    private static bool IsState(string path, string state)
        => Go(path).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

    /// <summary>
    /// The dialogue tests read its DashCD and Skill1CD to tell whether dash and skill input reached
    /// the player.
    /// </summary>
    private static ExampleCharacterController Controller => Go("Player").GetComponent<ExampleCharacterController>();

    [Fact]
    public void StartShowsVitalsAndLoadsTheSavedGame()
    {
        // A boot with cleared prefs shows full vitals of 100 and 50 on the HUD and plays the 山霁浮古今
        // track.
        Assert.Equal(100, SliderValue(Hud + "CenterBottom/HPSlider"));
        Assert.Equal(50, SliderValue(Hud + "CenterBottom/MPSlider"));
        Assert.True(Playing(AudioName.山霁浮古今));
        // GetMainItemRandom1(2) adds an item with id 2; the returned entry is kept so its uid can
        // be compared after the restart.
        PackageLocalItem sword = Game.GetMainItemRandom1(2);
        EquipmentManager.Instance.EquipItem(sword.uid, 10);
        Player.TakeDamage(30);
        Player.UseMana(15);

        // Restart quits, runs a frame and boots without clearing prefs, so everything below must
        // come back from saved data: 100 − 30 = 70 health, 50 − 15 = 35 mana, and the single sword
        // still equipped.
        Restart();

        Assert.Equal(70, Player.Health);
        Assert.Equal(70, SliderValue(Hud + "CenterBottom/HPSlider"));
        Assert.Equal(35, SliderValue(Hud + "CenterBottom/MPSlider"));
        Assert.Equal(sword.uid, Assert.Single(Items).uid);
        Assert.True(EquipmentManager.Instance.equippedItems.ContainsKey(sword.uid));
        // 30 is base attack 20 plus the id 2 sword's table attack of 10, which the character
        // screen test shows as 攻击力：10.
        Assert.Equal(30, Player.AttackPower);
        Assert.Equal(0, EngineLoop.Errors);
    }

    [Fact]
    public void PromptNamesTheNearestInteractableAndFUsesIt()
    {
        // A tenth of a second of frames lets the prompt update before checking that nothing is in
        // reach at the start position.
        Run("wait 0.1");
        Assert.Null(Go(Hud + "RightCenter/Interactable"));
        // The door is moved beside the player's new spot so that it becomes the prompted
        // interactable, with the text 打开大门.
        Run("move Door 3 0 0.5", "move Player 3 0 0", "wait 0.1");
        Assert.Equal("打开大门", Text(Hud + "RightCenter/Interactable/Text"));
        // F acts on the prompted door: its button animator enters TakeDoorButton and the package
        // stays empty, so no chest was opened.
        Run("key F");
        Assert.True(IsState("Door/Button", "TakeDoorButton"));
        Assert.Empty(Items);
        // At −3 on x the NPC is the one prompted, with the text 对话.
        Run("move Player -3 0 0", "wait 0.1");
        Assert.Equal("对话", Text(Hud + "RightCenter/Interactable/Text"));
    }

    [Fact]
    public void ChestGivesOneToThreeItemsShownForFiveSeconds()
    {
        // At x = 3 the chest is in reach and F opens it.
        Run("move Player 3 0 0", "key F");
        int count = Items.Count;
        Assert.InRange(count, 1, 3);
        var rows = ActiveChildren(Hud + Pickups);
        // Each new item gets one active pickup row, in package order, whose text is the item name,
        // "x" and its num.
        Assert.Equal(count, rows.Count);
        PackageLocalItem first = Items[0];
        Assert.Equal(Game.GetPackageItemById(first.id).name + "x" + first.num,
            rows[0].transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        // A second F right away adds nothing; the 1.9 s and 0.2 s waits bracket the chest's
        // removal at about two seconds after opening.
        Run("key F", "wait 1.9");
        Assert.Equal(count, Items.Count);
        Assert.NotNull(Go("Chest"));
        Run("wait 0.2");
        Assert.Null(Go("Chest"));
        // By about 5.1 s after opening, every pickup row is hidden again.
        Run("wait 3");
        Assert.Empty(ActiveChildren(Hud + Pickups));
    }

    [Fact]
    public void DoorButtonOpensTheDoorAndLeadsToScene2()
    {
        // At (0, 0, 3) the door button is in reach and F starts TakeDoorButton.
        Run("move Player 0 0 3", "key F");
        Assert.True(IsState("Door/Button", "TakeDoorButton"));
        // Sending ButtonOK to Door starts OpenDoor.
        Run("send Door ButtonOK");
        Assert.True(IsState("Door", "OpenDoor"));
        // The 2.8 s and 3.1 s marks bracket the load of scene 2, which places the player at (30,
        // 0, 30) and records scene 0 as the previous one.
        Run("wait 2.8");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Run("wait 0.3");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(new Vector3(30, 0, 30), Go("Player").transform.position);
        Assert.Equal(0, Game.GetPreSceneIndex());
        Assert.Equal(0, EngineLoop.Errors);
    }

    [Fact]
    public void DialogueWalksItsRowsWhileDashAndSkillsWait()
    {
        // The boss token (id 5) is granted up front so the dialogue's token check succeeds later
        // in this run.
        Game.GetMainItemRandom1(5);
        // F beside the NPC opens the talk panel, which replaces the HUD.
        Run("move Player -3 0 0", "wait 0.1", "key F", "wait 0.1");
        Assert.Null(Go("Canvas/MainPanel(Clone)"));
        Assert.Equal("村长", Text(Talk + "CenterBottom/Talk/Name"));
        Assert.Equal("旅人你好，我是这里的村长。", Text(Talk + "CenterBottom/Talk/MainText"));
        // Dash and Q during dialogue leave both cooldowns at 0, so input is held off while
        // talking; the two F presses advance to the choice row.
        Run("key LeftShift", "key Q", "key F", "key F");
        Assert.Equal(0, Controller.DashCD);
        Assert.Equal(0, Controller.Skill1CD);
        Assert.Equal(2, ActiveChildren(Talk + "RightCenter/ButtonGroup").Count);
        // With no index after Option(Clone), the first option is clicked; RuleTests adds " 1" to
        // reach the second.
        Run("click " + Talk + "RightCenter/ButtonGroup/Option(Clone)");
        Assert.Equal("魔王就在前方，打败它后把它的信物带给我。", Text(Talk + "CenterBottom/Talk/MainText"));
        // Talk/Button moves on from the plain row to the token check row.
        Run("click " + Talk + "CenterBottom/Talk/Button");
        Assert.Equal("你带来魔王的信物了吗？", Text(Talk + "CenterBottom/Talk/MainText"));
        // By the time the question is shown, the token has already been taken from the package.
        Assert.Equal(0, Game.GetItemCount(5));
        Run("key F");
        Assert.Equal("这正是魔王的信物！这把剑送给你。", Text(Talk + "CenterBottom/Talk/MainText"));
        // The reward leaves exactly one entry, and its table type is 1.
        Assert.Equal(1, Game.GetPackageItemById(Assert.Single(Items).id).type);
        // The last F closes the talk panel; after a short wait the HUD is back and Q starts a
        // skill cooldown again.
        Run("key F", "wait 0.1");
        Assert.Null(Go("Canvas/TalkPanel(Clone)"));
        Assert.NotNull(Go("Canvas/MainPanel(Clone)"));
        Run("key Q");
        Assert.True(Controller.Skill1CD > 0);
        Assert.Equal(0, EngineLoop.Errors);
    }

    [Fact]
    public void BossPatrolsChasesAttacksAndGivesUp()
    {
        NavMeshAgent agent = Boss.Agent;
        Vector3 start = Boss.transform.position;
        // One second of patrol moves the boss off its start point without starting the battle
        // music.
        Run("wait 1");
        Assert.NotEqual(start, Boss.transform.position);
        Assert.False(Playing(AudioName.夜幕永不终结));
        // At 15 from the player at the origin the boss chases: the battle music starts, and the
        // agent's remaining distance equals the boss's distance from the origin, so the agent is
        // heading for the player.
        Run("move Boss 15 0 0", "wait 0.1");
        Assert.True(Playing(AudioName.夜幕永不终结));
        Assert.Equal(Boss.transform.position.magnitude, agent.remainingDistance, 3);
        // At 6 the agent no longer turns the boss, since updateRotation is false.
        Run("move Boss 6 0 0", "wait 0.1");
        Assert.False(agent.updateRotation);
        // At 2 one of the three combo bools or roll_back is set on the animator.
        Run("move Boss 2 0 0", "wait 0.1");
        Assert.Contains(new[] { "Combo1", "Combo2", "Combo3", "roll_back" }, Boss.Animator.GetBool);
        // Back at 15 the chase resumes, and rotation is handed back to the agent.
        Run("move Boss 15 0 0", "wait 0.1");
        Assert.True(agent.updateRotation);
        Assert.Equal(Boss.transform.position.magnitude, agent.remainingDistance, 3);
        // At 35 a remaining distance of at most 10 shows that the destination is no longer the
        // player, who is 35 away.
        Run("move Boss 35 0 0", "wait 0.1");
        Assert.InRange(agent.remainingDistance, 0, 10);
    }

    [Fact]
    public void BossHitDealsComboDamageAndADashFreezesIt()
    {
        // A fixed seed makes the rolled combo damage the same on every run.
        Random.InitState(1);
        // OpenATDColider arms the attack zone; touching it deals CurrentComboDamage, which is 15,
        // 20 or 25.
        Run("move Boss 2 0 0", "wait 0.1", "send Boss OpenATDColider", "touch Player Boss/AttackZone");
        int damage = Boss.CurrentComboDamage;
        Assert.Contains(damage, new[] { 15, 20, 25 });
        Assert.Equal(100 - damage, Player.Health);

        // After 0.3 s the player's post-hit invincibility is over (see the damage test), so the
        // lack of damage below comes from the dash. A dash-timed touch gives slow motion at 0.05
        // and freezes the boss with animator speed 0 and a kinematic rigidbody.
        Run("wait 0.3", "key LeftShift", "touch Player Boss/AttackZone");
        Assert.Equal(100 - damage, Player.Health);
        Assert.Equal(0.05f, Time.timeScale);
        Assert.Equal(0, Boss.Animator.speed);
        Assert.True(Go("Boss").GetComponent<Rigidbody>().isKinematic);
        // The 4.9 s and 5.1 s marks bracket the end of the freeze, after which animator speed is 1
        // and the attack zone collider is enabled again.
        Run("wait 4.9");
        Assert.Equal(0, Boss.Animator.speed);
        Run("wait 0.2");
        Assert.Equal(1, Boss.Animator.speed);
        Assert.True(Go("Boss/AttackZone").GetComponent<Collider>().enabled);
    }

    [Fact]
    public void MagicProjectileHomesInForDamageOrManaOnADash()
    {
        // The boss is moved to 6, then MagicAttack is forced and fired with the MagicAttack
        // message.
        Run("move Boss 6 0 0", "wait 0.1");
        Boss.TransitionAttackSubState(AttackSubState.MagicAttack);
        Run("send Boss MagicAttack");
        GameObject magic = Go("MagicProjectile(Clone)");
        Assert.Equal("EnemyMagic", magic.tag);
        // The projectile is tagged EnemyMagic and gets closer to the player within 0.05 s.
        float distance = Vector3.Distance(magic.transform.position, Go("Player").transform.position);
        Run("wait 0.05");
        Assert.True(Vector3.Distance(magic.transform.position, Go("Player").transform.position) < distance);
        Run("touch MagicProjectile(Clone) Player", "wait 0.05");
        // A plain hit costs 35 health (100 → 65) and destroys the projectile.
        Assert.Equal(65, Player.Health);
        Assert.Null(Go("MagicProjectile(Clone)"));

        // Mana is first lowered to 30 so a gain can be seen: a dash-timed touch gives slow motion,
        // leaves health at 65 and raises mana by 10 to 40.
        Player.UseMana(20);
        Boss.TransitionAttackSubState(AttackSubState.MagicAttack);
        Run("send Boss MagicAttack", "key LeftShift", "touch MagicProjectile(Clone) Player");
        Assert.Equal(0.05f, Time.timeScale);
        Assert.Equal(40, Player.Mana);
        Assert.Equal(65, Player.Health);
        // The dodged projectile stays in the scene; the 4 s and 6 s marks bracket its timeout.
        Run("wait 4");
        Assert.NotNull(Go("MagicProjectile(Clone)"));
        Run("wait 2");
        Assert.Null(Go("MagicProjectile(Clone)"));
    }

    [Fact]
    public void SwordHitDamagesPausesAndShowsANumber()
    {
        EnemyHealth boss = Go("Boss").GetComponent<EnemyHealth>();
        // Mana is 40 before the hit; a sword hit restores 2.5, to 42.5.
        Player.UseMana(10);
        // EnableMeshCollider arms the sword; the touch deals the player's attack of 20 (100 → 80),
        // shown as a damage number of 20.
        Run("send Player/Sword EnableMeshCollider", "touch Player/Sword Boss");
        Assert.Equal(80, boss.HP);
        Assert.Equal(42.5f, Player.Mana);
        // Both animators stop at speed 0 for the hit pause, which has ended by 0.1 s; the boss's
        // invincibility lasts longer and is off by 0.3 s.
        Assert.Equal(0, Go("Player").GetComponent<Animator>().speed);
        Assert.Equal(0, Boss.Animator.speed);
        Assert.Equal(20, Go("DamageNumber(Clone)").GetComponent<DamageNumber>().number);
        Assert.True(IsState("Boss", "Hit"));
        Assert.True(boss.isInvincible);
        Run("wait 0.1");
        Assert.Equal(1, Go("Player").GetComponent<Animator>().speed);
        Assert.Equal(1, Boss.Animator.speed);
        Run("wait 0.2");
        Assert.False(boss.isInvincible);
    }

    [Fact]
    public void BossDeathDropsItemsOnceAndBringsTheMusicBack()
    {
        // At 15 the boss is chasing with the battle music playing; the sword is armed once for all
        // five hits.
        Run("move Boss 15 0 0", "wait 0.1", "send Player/Sword EnableMeshCollider");
        for (int i = 0; i < 5; i++)
        {
            // Five hits of 20, each 0.3 s apart to clear the invincibility window, bring 100 HP to
            // 0.
            Run("send Boss OpenATDColider", "touch Player/Sword Boss", "wait 0.3");
        }
        // Death closes the attack zone, drops the token (id 5) plus one or two more items, sets
        // Dead and switches back from the battle music to the start track.
        Assert.False(Go("Boss/AttackZone").GetComponent<Collider>().enabled);
        Assert.Equal(1, Game.GetItemCount(5));
        Assert.InRange(Items.Count, 2, 3);
        Assert.True(Boss.Animator.GetBool("Dead"));
        Assert.True(Playing(AudioName.山霁浮古今));
        Assert.False(Playing(AudioName.夜幕永不终结));
        // The 4.6 s and 4.8 s marks bracket the removal of the dead boss.
        Run("wait 4.6");
        Assert.NotNull(Go("Boss"));
        Run("wait 0.2");
        Assert.Null(Go("Boss"));
    }

    [Fact]
    public void HealthBarFollowsFacesTheCameraAndTracksHp()
    {
        const string bar = "Boss/Canvas/HealthBar";
        // The lock marker starts hidden.
        Assert.Null(Go(bar + "/Center/Lock"));
        Run("wait 0.5");
        Transform t = Go(bar).transform;
        // The bar sits at the boss's position and faces away from the camera in the horizontal
        // plane; y is zeroed because only the yaw is matched.
        Assert.Equal(Boss.transform.position, t.position);
        Vector3 away = t.position - Camera.main.transform.position;
        away.y = 0;
        Assert.Equal(away.normalized, t.forward);
        // The 30 damage shows on the slider at once (100 → 70), with no frame in between.
        Go("Boss").GetComponent<EnemyHealth>().TakeDamage(30);
        Assert.Equal(70, SliderValue(bar + "/Center/EnemyHPSlider"));
        // SetLockActiveTrue shows both Lock and LockBottom, and SetLockActiveFalse hides
        // LockBottom again.
        t.GetComponent<EnemyHealthBar>().SetLockActiveTrue();
        Assert.NotNull(Go(bar + "/Center/Lock"));
        Assert.NotNull(Go(bar + "/Center/LockBottom"));
        t.GetComponent<EnemyHealthBar>().SetLockActiveFalse();
        Assert.Null(Go(bar + "/Center/LockBottom"));
    }

    [Fact]
    public void WaveSpawnsPooledBossesOneAtATimeAtSpawnPoints()
    {
        // The 2.8 s and 3.2 s marks bracket the first spawn from the Pool_Boss pool, at (0, 0,
        // −50) or (−50, 0, 0).
        Run("wait 2.8");
        Assert.Empty(ActiveChildren("Pool_Boss"));
        Run("wait 0.4");
        GameObject first = Assert.Single(ActiveChildren("Pool_Boss"));
        Vector3 p = first.transform.position;
        Assert.True(Vector3.Distance(p, new Vector3(0, 0, -50)) < 1 || Vector3.Distance(p, new Vector3(-50, 0, 0)) < 1);
        // Five more seconds still hold a single boss, so the wave keeps one alive at a time.
        Run("wait 5");
        Assert.Single(ActiveChildren("Pool_Boss"));
        // 100 damage kills a boss and the next one spawns within 5.2 s; first == null relies on
        // Unity's destroyed-object equality to show that the dead boss was destroyed rather than
        // returned to the pool.
        first.GetComponent<EnemyHealth>().TakeDamage(100);
        Run("wait 5.2");
        GameObject second = Assert.Single(ActiveChildren("Pool_Boss"));
        Assert.True(first == null);
        second.GetComponent<EnemyHealth>().TakeDamage(100);
        // After the second kill the first wave is done and the pool stays empty for 5.2 s; the
        // second wave starts within 4 more seconds.
        Run("wait 5.2");
        Assert.Empty(ActiveChildren("Pool_Boss"));
        Run("wait 4");
        // The second, infinite wave goes on past the ten bosses the pool started with.
        for (int kill = 3; kill <= 11; kill++)
        {
            Assert.Single(ActiveChildren("Pool_Boss")).GetComponent<EnemyHealth>().TakeDamage(100);
            Run("wait 5.2");
        }
        Assert.Single(ActiveChildren("Pool_Boss"));
    }

    [Fact]
    public void DamageLeavesAShortInvincibilityAndDeathRemovesThePlayer()
    {
        // The second hit falls inside the invincibility window and is ignored, leaving 70; after
        // 0.3 s the 80 hit applies and health stops at 0.
        Player.TakeDamage(30);
        Player.TakeDamage(30);
        Assert.Equal(70, Player.Health);
        Run("wait 0.3");
        Player.TakeDamage(80);
        Assert.Equal(0, Player.Health);
        // Death disables the controller, sets Die, and removes the player object within 1.6 s.
        Assert.False(Controller.enabled);
        Assert.True(Go("Player").GetComponent<Animator>().GetBool("Die"));
        Run("wait 1.6");
        Assert.Null(Go("Player"));
    }

    [Fact]
    public void PackageMenuEquipsAWeaponWithItsBonuses()
    {
        // Weapon id 3 has +4 attack, +30 max health and +5 max mana; level 1 with unlockLevel 1
        // makes every state active.
        Weapon(3, (StatesType.AttackPower, 4), (StatesType.MaxHealth, 30), (StatesType.MaxMana, 5));
        const string row = "Canvas/PackagePanel(Clone)/Content/PackageItem(Clone)";
        Run("click " + Hud + "RightTop/Package");
        Assert.Equal("寒霜剑 x1", Text(row + "/Text"));
        // Clicking the row toggles the weapon: equipped, 44 = 20 base + 20 table attack of id 3 +
        // 4, 130 = 100 + 30, and 55 = 50 + 5; a second click unequips it and attack goes back to
        // 20.
        Run("click " + row);
        Assert.Equal("寒霜剑 x1 (已装备)", Text(row + "/Text"));
        Assert.Equal(44, Player.AttackPower);
        Assert.Equal(130, Player.MaxHealth);
        Assert.Equal(55, Player.MaxMana);
        Run("click " + row);
        Assert.Equal("寒霜剑 x1", Text(row + "/Text"));
        Assert.Equal(20, Player.AttackPower);
    }

    [Fact]
    public void HudFollowsVitalsCooldownsAndTheMinimap()
    {
        // The sliders follow vitals at once: 100 − 25 and 50 − 10.
        Player.TakeDamage(25);
        Player.UseMana(10);
        Assert.Equal(75, SliderValue(Hud + "CenterBottom/HPSlider"));
        Assert.Equal(40, SliderValue(Hud + "CenterBottom/MPSlider"));
        // Dash and skill 1 start cooldowns shown with one decimal; the unused skill 2 reads Ready,
        // and the dash ready icon is hidden while it cools down.
        Run("key LeftShift", "key Q");
        Assert.Equal("2.0s", Text(Hud + "RightBottom/Dash/cd"));
        Assert.Equal("5.0s", Text(Hud + "RightBottom/Skill1/cd"));
        Assert.Equal("Ready", Text(Hud + "RightBottom/Skill2/cd"));
        Assert.Null(Go(Hud + "RightBottom/Dash/DashIcon/ready"));
        // After 5 s both are ready again.
        Run("wait 5");
        Assert.Equal("Ready", Text(Hud + "RightBottom/Skill1/cd"));
        Assert.NotNull(Go(Hud + "RightBottom/Dash/DashIcon/ready"));
        // The minimap shows the MapCamera texture, and the MiniMap object follows the player at a
        // height of 30.
        Assert.Equal("MapCamera", Go(Hud + "LeftTop/MiniMap").GetComponent<RawImage>().texture.name);
        Run("move Player 7 0 3", "wait 0.05");
        Assert.Equal(new Vector3(7, 30, 3), Go("MiniMap").transform.position);
    }

    [Fact]
    public void MenusPauseAndBackResumesWithTheHud()
    {
        // Each HUD menu button opens its panel, pauses time at 0 and hides the HUD; Back closes
        // the panel, restores a time scale of 1 and brings the HUD back.
        foreach (string menu in new[] { "Package", "Lottery", "Setting" })
        {
            string panel = "Canvas/" + menu + "Panel(Clone)";
            Run("click " + Hud + "RightTop/" + menu);
            Assert.Equal(0, Time.timeScale);
            Assert.Null(Go("Canvas/MainPanel(Clone)"));
            if (menu == "Lottery")
            {
                Random.InitState(0); // a draw of three states
                // A draw adds a single item whose name appears in Result and whose states all
                // unlock at the item's level.
                Run("click " + panel + "/Draw");
                Assert.Equal(Game.GetPackageItemById(Assert.Single(Items).id).name, Text(panel + "/Result"));
                Assert.All(Items[0].states, state => Assert.Equal(Items[0].level, state.unlockLevel));
            }
            // In the settings panel Back sits under Center, unlike in the other two panels.
            Run("click " + panel + (menu == "Setting" ? "/Center/Back" : "/Back"));
            Assert.Equal(1, Time.timeScale);
            Assert.Null(Go(panel));
            Assert.NotNull(Go("Canvas/MainPanel(Clone)"));
        }
    }

    [Fact]
    public void SettingsDriveTheMixerAndExitQuits()
    {
        const string panel = "Canvas/SettingPanel(Clone)/Center/";
        // The sliders write to this mixer, and GetFloat reads back its exposed BGM and SFX values.
        AudioMixer mixer = Resources.Load<AudioMixer>("Music/AudioMixer");
        // Through the panel sliders, BGM −20 arrives as −20, while SFX −40 arrives as −80.
        Run("click " + Hud + "RightTop/Setting", "slide " + panel + "BGMSlider -20", "slide " + panel + "SFXSlider -40");
        mixer.GetFloat("BGM", out float bgm);
        mixer.GetFloat("SFX", out float sfx);
        Assert.Equal(-20, bgm);
        Assert.Equal(-80, sfx);
        SettingManager manager = Go("SettingManager").GetComponent<SettingManager>();
        // Direct calls write their values as given: −5 and −7.
        manager.SetBGMVolume(-5);
        manager.SetSFXVolume(-7);
        mixer.GetFloat("BGM", out bgm);
        mixer.GetFloat("SFX", out sfx);
        Assert.Equal(-5, bgm);
        Assert.Equal(-7, sfx);
        // ExitGame requests a quit, which EngineLoop records in QuitRequested.
        Run("click " + panel + "ExitGame");
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void CharacterScreenShowsStatsAndWeaponsThenReturns()
    {
        // Sword id 2 is at level 1, with +3 attack unlocked and +12.5 max health that unlocks at
        // level 6.
        PackageLocalItem sword = Weapon(2, (StatesType.AttackPower, 3));
        sword.states.Add(new WeaponStates { bonusType = StatesType.MaxHealth, value = 12.5f, unlockLevel = 6 });
        EquipmentManager.Instance.EquipItem(sword.uid, 10);
        const string screen = "Canvas/PlayerStateMainPanel(Clone)/";
        const string stats = screen + "Group/State(Clone)/RightCenter/State/PState/Group/";
        const string row = screen + "Group/Weapon(Clone)/RightCenter/Group/WeaponItem(Clone)/";
        // Opening the character screen from (1, 0, 1) loads scene 1.
        Run("move Player 1 0 1", "click " + Hud + "RightTop/PlayerState", "wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // 112.5 = 100 + 12.5, even though that state unlocks at level 6; 33 = 20 + 10 table attack
        // + 3.
        Assert.Equal("100 / 112.5", Text(stats + "Live/Num"));
        Assert.Equal("33", Text(stats + "Attack/Num"));
        Assert.Equal("50 / 50", Text(stats + "Mana/Num"));
        // After 1.6 s the Weapon tab shows the equipped sword: its name, table attack 10, two
        // stars, the +3 line, and an empty line for the level-6 state; the UI camera is at
        // CameraPosition1.
        Run("click " + screen + "LeftCenter/Group/Weapon", "wait 1.6");
        Assert.Equal("铁剑", Text(row + "Name"));
        Assert.Equal("攻击力：10", Text(row + "Attack"));
        Assert.Equal(2, ActiveChildren(row + "StarsW").Count);
        Assert.Equal("攻击加成 +3", Text(row + "Group/WeaponState1/Text"));
        Assert.Equal("", Text(row + "Group/WeaponState2/Text"));
        Assert.Equal(Go("UIPlayer/CameraPosition1").transform.position, Go("UICamera").transform.position);
        // Back returns to scene 0 with the player restored at (1, 0, 1) and the HUD open.
        Run("click " + screen + "Back", "wait 0.1");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(new Vector3(1, 0, 1), Go("Player").transform.position);
        Assert.NotNull(Go("Canvas/MainPanel(Clone)"));
        Assert.Equal(0, EngineLoop.Errors);
    }

    [Fact]
    public void SlowMotionRecoversInAboutASecondAndPauseHoldsTime()
    {
        // Slow motion starts at 0.05 and eases back: between 0.5 and 0.6 after half a second, 1
        // after a second, with fixedDeltaTime back at 0.02.
        TimeManager.Instance.DoSlowMotion();
        Assert.Equal(0.05f, Time.timeScale);
        Run("wait 0.5");
        Assert.InRange(Time.timeScale, 0.5f, 0.6f);
        Run("wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.02f, Time.fixedDeltaTime, 5);
        // While the game is paused Time.time does not advance, and ResumeGame restores 1 because
        // the slow motion had already ended.
        TimeManager.Instance.PauseGame();
        float time = Time.time;
        Run("wait 1");
        Assert.Equal(time, Time.time);
        TimeManager.Instance.ResumeGame();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void F1ReloadsScene0AndKeepsThePlayer()
    {
        // Weapon(1) is the first package entry, so its uid is "w0"; Restart keeps it equipped
        // through prefs.
        EquipmentManager.Instance.EquipItem(Weapon(1).uid, 5);
        Restart();
        GameObject boss = Go("Boss");
        GameManager manager = Game;
        // The chest is opened and gone after 2.1 s, so its return after F1 shows that the scene
        // really reloaded.
        Run("move Player 3 0 0", "key F", "wait 2.1");
        Assert.Null(Go("Chest"));
        int items = Items.Count;
        // F1 reloads scene 0: the old boss is destroyed and a new one appears, the chest comes
        // back, GameManager stays the same instance, the package and player position are kept, and
        // Canvas holds one active panel rather than a second HUD.
        Run("key F1", "wait 0.1");
        Assert.Contains("w0", PlayerPrefs.GetString("EquippedItems"));
        Assert.NotNull(Go("Chest"));
        Assert.True(boss == null);
        Assert.NotNull(Go("Boss"));
        Assert.Same(manager, Game);
        Assert.Equal(items, Items.Count);
        Assert.Equal(new Vector3(3, 0, 0), Go("Player").transform.position);
        Assert.Single(ActiveChildren("Canvas"));
        Assert.Equal(0, EngineLoop.Errors);
    }

    [Fact]
    public void DashDesaturatesTheScreenThenRestoresIt()
    {
        // TryGet takes the ColorAdjustments override from the volume profile; a dash sets
        // saturation to −45, and 0.4 s later it is back to 10.
        Go("VolumeManager").GetComponent<Volume>().profile.TryGet(out ColorAdjustments color);
        Run("key LeftShift");
        Assert.Equal(-45, color.saturation.value);
        Run("wait 0.4");
        Assert.Equal(10, color.saturation.value);
    }

    [Fact]
    public void WaterOffsetIsTimeTimesSpeed()
    {
        // After 2 s of frames, both offset axes equal Time.time × 0.5 to four decimals.
        Run("wait 2");
        Vector2 offset = Go("Water").GetComponent<Renderer>().materials[0].GetTextureOffset("_MainTex");
        Assert.Equal(Time.time * 0.5f, offset.x, 4);
        Assert.Equal(Time.time * 0.5f, offset.y, 4);
    }

    [Fact]
    public void DummyStaysInAttackTest()
    {
        // Forcing Idle does not hold: within 0.05 s the dummy's animator is back in Attack_test.
        Go("Dummy").GetComponent<Animator>().Play("Idle");
        Run("wait 0.05");
        Assert.True(IsState("Dummy", "Attack_test"));
    }
}
