// One short test for each job the game offers, through the example's scene and typed steps.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Team = HealthController.DamagerType;

/// <summary>
/// Each test calls Load first, so it starts from a fresh scene. Within one test the PlayerPrefs
/// file is kept, so a second Load sees what the first one stored.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void FirstStartRunsTheSkillGuideOnce()
    {
        // Passing guide leaves the tutorial open instead of clicking through it.
        Load(guide: true);
        var tips = scene.guide.tips;
        // The tutorial opens on the skill screen with time stopped.
        Assert.Equal("SkillsSpace", scene.canvases.GetCurrentActiveCanvas());
        Assert.Equal(0, Time.timeScale);
        Assert.True(tips[0].activeSelf);
        Steps("click");
        Assert.False(tips[0].activeSelf);
        Assert.True(tips[1].activeSelf);
        // Three clicks in all get past every tip. After that no canvas is active (-1) and time
        // runs again.
        Steps("click", "click");
        Assert.DoesNotContain(tips, t => t.activeSelf);
        Assert.Equal(-1, scene.canvases.curActiveCanvas);
        Assert.Equal(1, Time.timeScale);

        // This load reuses the same prefs file, so the guide counts as done: only firstTip shows,
        // and the first tip stays hidden.
        Load(guide: true);
        Assert.Equal(-1, scene.canvases.curActiveCanvas);
        Assert.True(scene.guide.firstTip.activeSelf);
        Assert.False(scene.guide.tips[0].activeSelf);
    }

    [Fact]
    public void SkillsButtonOpensAndClosesTheSkillScreen()
    {
        Load();
        // The Skills button toggles the same screen that the guide uses, pausing time while it is
        // open and resuming it on close.
        Steps("press Skills");
        Assert.Equal("SkillsSpace", scene.canvases.GetCurrentActiveCanvas());
        Assert.Equal(0, Time.timeScale);
        Steps("press Skills");
        Assert.Equal(-1, scene.canvases.curActiveCanvas);
        Assert.Equal(1, Time.timeScale);
        // With blockChange set, the button no longer opens anything.
        scene.canvases.blockChange = true;
        Steps("press Skills");
        Assert.Equal(-1, scene.canvases.curActiveCanvas);
    }

    [Fact]
    public void PlayerMovesInTheFieldAndSlashes()
    {
        Load();
        // The player ends one step at x = 5, within one decimal.
        Steps("move 1 0 1");
        Assert.Equal(5, scene.player.transform.position.x, 1);
        // The enemy is spawned 1.5 in front of the player's new x, close enough for a slash to
        // reach it.
        var enemy = Spawn(scene.waves.enemyContainers[0].enemyPrefab, 6.5f, 0).GetComponent<HealthController>();
        enemy.maxHealth = 25;
        enemy.armour = 4;
        // The first slash leaves the enemy at 24. An immediate second press changes nothing, and
        // only after a second's wait does the third press bring it to 18.
        Steps("press Fire1");
        Assert.Equal(24, enemy.Health);
        Steps("press Fire1");
        Assert.Equal(24, enemy.Health);
        Steps("wait 1", "press Fire1");
        Assert.Equal(18, enemy.Health);
        Steps("move 1 1 5");
        Assert.Equal(new Vector3(15, 0, 10), scene.player.transform.position);
    }

    [Fact]
    public void PickingUpAnItemMakesAToken()
    {
        Load();
        // The items are copied to an array so that a destroyed one can still be checked with
        // Unity's == null.
        var items = Item.Items.ToArray();
        // Half a step brings only the first item close enough to show its tip.
        Steps("move 1 0 0.5");
        Assert.True(items[0].mainTip.activeSelf);
        Assert.False(items[1].mainTip.activeSelf);
        // Two PickUp presses turn the first item into a single speed token and destroy the item.
        Steps("press PickUp", "press PickUp");
        Assert.Equal("speed", AbilityContainer.abilityContainers.Single().abilityName);
        Assert.True(items[0] == null);

        // With the cap lowered to the one token already held, a pickup is refused: the item stays
        // and the limit tip shows for about a second.
        scene.board.maxAbilityCount = 1;
        Steps("move -1 1 0.6", "press PickUp");
        Assert.True(items[1] != null);
        Assert.True(scene.player.limitTip.activeSelf);
        Steps("wait 1.1");
        Assert.False(scene.player.limitTip.activeSelf);
    }

    [Fact]
    public void DraggedTokenAndItsLineFollowThePointer()
    {
        Load();
        // The tokens are laid out at (-300, 0) and (-150, 0).
        var t = Tokens("speed", "armor");
        Steps("press Skills");
        // A right-drag links the two tokens. A left-drag then moves the first one to (300, -200).
        Drag(At(t[0]), At(t[1]), "right");
        Drag(At(t[0]), new Vector2(300, -200), "left");
        Assert.Equal(new Vector2(300, -200), At(t[0]));
        // The link's line is read from the second token, yet its point 0 follows the moved first
        // token.
        Assert.Equal(new Vector3(300, -200, 0), t[1].connectionDatas.Single().line.GetPosition(0));
    }

    [Fact]
    public void RightDragLinksAndUnlinks()
    {
        Load();
        var t = Tokens("speed", "armor");
        Steps("press Skills");
        // A link is stored on both tokens, each naming the other as its pair.
        Drag(At(t[0]), At(t[1]), "right");
        Assert.Same(t[1], t[0].connectionDatas.Single().pair);
        Assert.Same(t[0], t[1].connectionDatas.Single().pair);
        Assert.Equal("Connect", LastSound(scene.board.endDragEffect));
        // The same right-drag on a linked pair unlinks it. The clip name Disconect is checked as
        // it stands.
        Drag(At(t[0]), At(t[1]), "right");
        Assert.Empty(t[0].connectionDatas);
        Assert.Empty(t[1].connectionDatas);
        Assert.Equal("Disconect", LastSound(scene.board.endDragEffect));
        // Ending a right-drag on empty space links nothing and plays the Nothing clip.
        Drag(At(t[0]), new Vector2(-300, 300), "right");
        Assert.Empty(t[0].connectionDatas);
        Assert.Equal("Nothing", LastSound(scene.board.endDragEffect));
    }

    [Fact]
    public void TokenThrownIntoThePitIsGone()
    {
        Load();
        var t = Tokens("speed", "armor");
        Steps("press Skills");
        // The link is made first, so the pit must also remove it from the surviving token and from
        // the scene's lines.
        Drag(At(t[0]), At(t[1]), "right");
        // At x = 400 the pit zone stays hidden; it only appears once the drag reaches x = 800.
        Steps("mouse -300 0 left", "mouse 400 0 left");
        Assert.False(scene.board.abyssZone.activeSelf);
        Steps("mouse 800 0 left");
        Assert.True(scene.board.abyssZone.activeSelf);
        // Releasing over the pit destroys the token, hides the zone, records the token's name in
        // the pit list and plays AbyssDelete.
        Steps("mouse 800 0 none");
        Assert.True(t[0] == null);
        Assert.Empty(t[1].connectionDatas);
        Assert.Empty(scene.lines.lines);
        Assert.False(scene.board.abyssZone.activeSelf);
        Assert.Equal(new[] { "speed" }, scene.board.destroyedAbilites);
        Assert.Equal("AbyssDelete", LastSound(scene.sounds.audioSource));
    }

    [Fact]
    public void CraftsAndTokensSetThePlayersStats()
    {
        Load();
        var t = Tokens("armor", "maxHealth");
        var player = scene.player;
        // With these two tokens, the board shows armour 1 and the player has max health 110 and
        // armour 1.
        Assert.Equal("1", scene.board.armorField.text);
        Assert.Equal(110, player.healthController.maxHealth);
        Assert.Equal(1, player.healthController.armour);
        Assert.False(player.damageBack);
        Steps("press Skills");
        // Linking armor to maxHealth turns on damageBack and shows its field. Unlinking turns it
        // off again, and the max-health field still reads 110.
        Drag(At(t[0]), At(t[1]), "right");
        Assert.True(player.damageBack);
        Assert.True(scene.board.damageBackField.activeSelf);
        Drag(At(t[0]), At(t[1]), "right");
        Assert.False(player.damageBack);
        Assert.Equal("110", scene.board.maxHealthField.text);
    }

    [Fact]
    public void CounterAndDragSound()
    {
        Load();
        Tokens("speed");
        Steps("press Skills");
        // The counter reads one token against the cap of ten.
        Assert.Equal("1/10 умений.", scene.board.abilitesCount.text);
        Steps("mouse -300 0 left", "mouse -250 0 left");
        // Volume is sampled after the first 50 units of drag. After another 50 it must be strictly
        // higher, and the earlier sample must already be above zero.
        var volume = scene.board.dragEffect.volume;
        Steps("mouse -200 0 left");
        Assert.InRange(volume, 0.001f, scene.board.dragEffect.volume - 0.001f);
        // Releasing the drag silences the drag sound.
        Steps("mouse -200 0 none");
        Assert.Equal(0, scene.board.dragEffect.volume);
    }

    [Fact]
    public void WavesSpawnWithinTheBudgetAndGrowTheBoard()
    {
        Load();
        var waves = scene.waves;
        // Starting a wave hides the first-wave tip and places spawn effects first. Every effect
        // lies at least saveRadius from the player.
        Steps("press NextWave");
        Assert.False(waves.FirstWaveTip.activeSelf);
        var effects = Object.FindObjectsOfType<DestroyTimer>();
        Assert.All(effects, e => Assert.True(Vector3.Distance(e.transform.position, scene.player.transform.position) >= waves.saveRadius));
        Assert.Empty(Enemy.activeEnemys);
        Steps("wait 0.75");
        // By 0.75 s each effect has become one enemy.
        Assert.Equal(effects.Length, Enemy.activeEnemys.Count);
        // Each enemy is matched to its kind by the prefab name plus Unity's "(Clone)" suffix. The
        // dangers of all the enemies add up to 8.
        Assert.Equal(8, Enemy.activeEnemys.Sum(e => waves.enemyContainers.First(c => e.name == c.enemyPrefab.name + "(Clone)").danger));

        // Clearing the wave grows the cap from 10 to 11, heals the player from 50 to 75 and shows
        // the next-wave tip.
        Enemy.activeEnemys.ToList().ForEach(e => Kill(e.healthController));
        Steps("wait 0.1");
        scene.player.healthController.Health = 50;
        Steps("wait 2.5");
        Assert.Equal(11, scene.board.maxAbilityCount);
        Assert.Equal(75, scene.player.healthController.Health);
        Assert.True(waves.NextWaveTip.activeSelf);
        // The next press hides that tip and places new spawn effects.
        Steps("press NextWave");
        Assert.False(waves.NextWaveTip.activeSelf);
        Assert.NotEmpty(Object.FindObjectsOfType<DestroyTimer>());
    }

    [Fact]
    public void EnemiesChaseShootCircleAndDie()
    {
        Load();
        var kinds = scene.waves.enemyContainers;
        var health = scene.player.healthController;
        // A chaser spawned 2 away hits for 10 within 0.4 s, then holds off for half a second, then
        // hits again, taking health 100 to 90 to 80.
        var chaser = Spawn(kinds[0].enemyPrefab, 0, 2).GetComponent<Enemy>();
        Steps("wait 0.4");
        Assert.Equal(90, health.Health);
        Steps("wait 0.5");
        Assert.Equal(90, health.Health);
        Steps("wait 0.5");
        Assert.Equal(80, health.Health);
        // A killed chaser leaves the active list and leaves remains behind.
        Kill(chaser.healthController);
        Steps("wait 0.1");
        Assert.DoesNotContain(chaser, Enemy.activeEnemys);
        Assert.Contains(Object.FindObjectsOfType<DestroyTimer>(), d => d.name == "Chaser remains(Clone)");

        // The bomber destroys itself within 0.4 s and takes 10 more health.
        var bomber = Spawn(kinds[1].enemyPrefab, 0, 2);
        Steps("wait 0.4");
        Assert.True(bomber == null);
        Assert.Equal(70, health.Health);

        // Health is raised to 1000 so that ten seconds of attacks cannot end the run.
        health.maxHealth = health.Health = 1000;
        var shooter = Spawn(kinds[2].enemyPrefab, 8, 0);
        Spawn(kinds[3].enemyPrefab, -5, 0);
        var strikes = new List<float>();
        // Six hundred steps of 0.0167 s cover about ten seconds. A strike time is recorded
        // whenever the Melee clip count grows.
        for (int frame = 0; frame < 600; frame++)
        {
            int melee = scene.sounds.audioSource.oneShots.Count(c => c.name == "Melee");
            Steps("wait 0.0167");
            if (scene.sounds.audioSource.oneShots.Count(c => c.name == "Melee") > melee)
                strikes.Add(Time.time);
        }
        // The shooter fires, the gap between the second and third melee strikes is about 1.2 s,
        // and the shooter stays 4 to 8 from the player.
        Assert.Contains("Fire!", scene.sounds.audioSource.oneShots.Select(c => c.name));
        Assert.InRange(strikes[2] - strikes[1], 1.15f, 1.25f);
        Assert.InRange(Vector3.Distance(shooter.transform.position, scene.player.transform.position), 4, 8);
    }

    [Fact]
    public void HealthRules()
    {
        Load();
        var health = scene.player.healthController;
        // Damage from the player's own team is ignored, so health stays at 100.
        health.TakeDamage(30, Team.Player);
        Assert.Equal(100, health.Health);
        health.armour = 5;
        // Armour 5 cuts a 30-point hit to 25, leaving 75.
        health.TakeDamage(30, Team.Enemy);
        Assert.Equal(75, health.Health);
        health.healPower = 2;
        // healPower 2 doubles a heal of 10, so health goes from 75 to 95.
        health.Heal(10);
        Assert.Equal(95, health.Health);
        // Going from 95 of 100 to 190 of 200 keeps the same fraction of health.
        health.SetMaxHealth(200);
        Assert.Equal(190, health.Health, 3);
        // A lethal hit opens the Dead canvas after a short wait.
        health.TakeDamage(999, Team.Enemy);
        Steps("wait 0.1");
        Assert.Equal("Dead", scene.canvases.GetCurrentActiveCanvas());
    }

    [Fact]
    public void ProjectileHitsOnceAndExpires()
    {
        Load();
        // A bolt spawned 3 behind reaches the player within 0.4 s, takes 8 health, is destroyed
        // and leaves a spark.
        var bolt = Spawn(scene.bolt, 0, -3);
        Steps("wait 0.4");
        Assert.True(bolt == null);
        Assert.Equal(92, scene.player.healthController.Health);
        Assert.Contains(Object.FindObjectsOfType<DestroyTimer>(), d => d.name == "Spark(Clone)");
        // A bolt spawned 2 ahead is still alive at 2.9 s and gone by 3.1 s without hitting again.
        var away = Spawn(scene.bolt, 0, 2);
        Steps("wait 2.9");
        Assert.True(away != null);
        Steps("wait 0.2");
        Assert.True(away == null);
        Assert.Equal(92, scene.player.healthController.Health);
    }

    [Fact]
    public void BossAttacksHitOnceMoveAndEnd()
    {
        Load();
        var zone = Spawn(scene.boss.fireZone, 0, 0).GetComponent<BossAttack>();
        // The third SetStats argument sets the zone's scale, here 2.
        zone.SetStats(Team.Enemy, 10, 2, 0);
        Assert.Equal(2, zone.transform.localScale.x);
        // Standing in the zone for a full second costs only one 10-point hit, and the zone is gone
        // after about two seconds.
        Steps("wait 1");
        Assert.Equal(90, scene.player.healthController.Health);
        Steps("wait 1.1");
        Assert.True(zone == null);
        var ball = Spawn(scene.boss.fireball, 5, 0).GetComponent<BossAttack>();
        // The fireball's fourth argument makes it travel: after one second it has moved 2 along z.
        ball.SetStats(Team.Enemy, 10, 1, 2);
        Steps("wait 1");
        Assert.Equal(2, ball.transform.position.z, 1);
        // DestroyAll removes every live attack and empties the shared list.
        BossAttack.DestroyAll();
        Steps("wait 0.1");
        Assert.True(ball == null);
        Assert.Empty(BossAttack.bossAttacks);
    }

    [Fact]
    public void TheTwentiethSlotStartsTheFinale()
    {
        Load();
        var final = scene.final;
        // With the cap at 19, clearing a wave raises it to 20, which shows the final tip and stops
        // time.
        scene.board.maxAbilityCount = 19;
        Steps("press NextWave", "wait 1");
        Enemy.activeEnemys.ToList().ForEach(e => Kill(e.healthController));
        Steps("wait 2.5");
        Assert.True(scene.waves.FinalTip.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // The item left on the field is swept into the pit list as range, and no items remain.
        Spawn(Resources.LoadAll<GameObject>("Items")[4], 9, 9);
        scene.player.healthController.Health = 10;
        // Within 1.5 s the player is healed to 100 and moved to (0, 0, -5).
        Steps("wait 1.5");
        Assert.Equal(100, scene.player.healthController.Health);
        Assert.Equal(new Vector3(0, 0, -5), scene.player.transform.position);
        Assert.Contains("range", scene.board.destroyedAbilites);
        Assert.Empty(Item.Items);
        // After the intro the maps swap, the camera zooms to 7.5, the boss and its bar appear,
        // time runs and the calm music is silent.
        Steps("wait 11");
        Assert.False(final.portal.activeSelf);
        Assert.False(final.defaultMap.activeSelf);
        Assert.True(final.abyssMap.activeSelf);
        Assert.Equal(7.5f, final.virtualCamera.m_Lens.OrthographicSize);
        Assert.True(scene.boss.gameObject.activeSelf);
        Assert.True(final.healthBarBoss.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, scene.music.audioSource1.volume);
    }

    [Fact]
    public void FirstBossGrowsWithThePitAndAttacks()
    {
        Load();
        // Finale fills the pit list with these two names before the boss appears.
        Finale("maxHealth", "speed");
        var boss = scene.boss;
        var health = boss.GetComponent<HealthController>();
        // The boss starts with 380 max health and armour 1.
        Assert.Equal(380, health.maxHealth);
        Assert.Equal(1, health.armour);
        Steps("wait 0.1");
        Assert.NotEmpty(BossAttack.bossAttacks);
        // A 39-point hit minus 1 armour takes 38, so 342 of 380 remain and the bar fills to 0.9.
        health.TakeDamage(39, Team.Player);
        Steps("wait 0.1");
        Assert.Equal(0.9f, boss.hpView.fillAmount, 3);
        Assert.True(boss.music.isPlaying);
        // The skill screen lowers the boss music, and killing the boss fades it out within three
        // seconds.
        Steps("press Skills", "wait 2");
        Assert.InRange(boss.music.volume, 0.26f, 0.5f);
        Steps("press Skills");
        Kill(health);
        Steps("wait 3");
        Assert.Equal(0, boss.music.volume);
    }

    [Fact]
    public void SecondPhaseRebuildsTheBoardFromThePit()
    {
        Load();
        // The pit holds six names, including the duplicates armor and speed.
        Finale("speed", "armor", "range", "armor", "maxHealth", "speed");
        var final = scene.final;
        // Killing the first boss clears its attacks and stops time.
        Kill(scene.boss.GetComponent<HealthController>());
        Steps("wait 0.1");
        Assert.Empty(BossAttack.bossAttacks);
        Assert.Equal(0, Time.timeScale);
        scene.player.healthController.Health = 10;
        // The boss gets a Revive trigger and the music switches to the second theme. Two seconds
        // later the player is at 100 health and in the second phase.
        Steps("wait 2");
        Assert.True(scene.boss.characterAnimator.parameters.ContainsKey("Revive"));
        Assert.Equal(final.secondTheme, final.audioSource.clip);
        Steps("wait 2");
        Assert.Equal(100, scene.player.healthController.Health);
        Assert.True(scene.player.secondPhase);
        Steps("wait 1.5");
        // The first boss is destroyed and the player gets the final animator.
        Assert.True(scene.boss == null);
        Assert.Equal(final.animatorController, scene.player.animator.runtimeAnimatorController);
        // The new board holds the pit entries at positions 0, 2 and 4, and the cap becomes 6.
        Assert.Equal(new[] { "speed", "range", "maxHealth" }, AbilityContainer.abilityContainers.Select(a => a.abilityName));
        Assert.Equal(6, scene.board.maxAbilityCount);
        // The second boss appears with the skill screen open, and the camera follows the player.
        Steps("wait 6.5");
        Assert.True(scene.boss2.gameObject.activeSelf);
        Assert.Equal("SkillsSpace", scene.canvases.GetCurrentActiveCanvas());
        Assert.Same(scene.player.transform, final.virtualCamera.Follow);
    }

    [Fact]
    public void SecondBossAttacksAndShowsItsBar()
    {
        Load();
        SecondPhase();
        Steps("wait 0.1");
        Assert.NotEmpty(BossAttack.bossAttacks);
        // Thirty damage leaves the second boss's bar at 0.9.
        scene.boss2.GetComponent<HealthController>().TakeDamage(30, Team.Player);
        Steps("wait 0.1");
        Assert.Equal(0.9f, scene.boss2.hpView.fillAmount, 3);
        Assert.True(scene.boss2.music.isPlaying);
    }

    [Fact]
    public void WinStaysAndStoresCanInf()
    {
        Load();
        SecondPhase();
        Kill(scene.boss2.GetComponent<HealthController>());
        // After the win, pressing Skills does not replace the Win canvas.
        Steps("wait 0.1", "press Skills");
        Assert.Equal("Win", scene.canvases.GetCurrentActiveCanvas());
        // CanInf is still 0 after one second and is set to 1 by 1.3 s.
        Steps("wait 1");
        Assert.Equal(0, PlayerPrefs.GetInt("CanInf"));
        Steps("wait 0.3");
        Assert.Equal(1, PlayerPrefs.GetInt("CanInf"));
    }

    [Fact]
    public void MusicFollowsCombatAndScreens()
    {
        Load();
        var music = scene.music;
        // Health is raised so that the player survives while the music is timed.
        scene.player.healthController.maxHealth = scene.player.healthController.Health = 1000;
        Steps("wait 2");
        Assert.True(music.audioSource1.volume > 0.9f);
        // Opening the skill screen lowers the calm track to between 0.26 and 0.5.
        Steps("press Skills", "wait 2");
        Assert.InRange(music.audioSource1.volume, 0.26f, 0.5f);
        // Starting a wave begins the second track from near its start. Three seconds later the
        // calm track is silent and the second track is near full volume.
        Steps("press Skills", "press NextWave", "wait 1");
        Assert.True(music.audioSource2.isPlaying);
        Assert.InRange(music.audioSource2.time, 0, 0.3f);
        Steps("wait 3");
        Assert.Equal(0, music.audioSource1.volume);
        Assert.True(music.audioSource2.volume > 0.9f);
    }

    [Fact]
    public void VolumeSlidersAreStored()
    {
        Load();
        // The stored default of 0.8 maps to 0 dB on the mixer, and a slider value of 0.3 maps to
        // -50 dB.
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("Music"), 3);
        Assert.True(scene.mixer.GetFloat("Music", out var db) && System.Math.Abs(db) < 1e-3);
        Steps("slider Music 0.3");
        Assert.True(scene.mixer.GetFloat("Music", out db) && System.Math.Abs(db + 50) < 1e-3);
        Assert.Equal(0.3f, scene.volumes[0].fillable.fillAmount, 3);
        // After a reload, the stored 0.3 is shown on the first slider, while the second keeps 0.8.
        Load();
        Assert.Equal(0.3f, scene.volumes[0].scrollbar.value, 3);
        Assert.Equal(0.8f, scene.volumes[1].scrollbar.value, 3);
    }

    [Fact]
    public void HitPlaysItsNamedClip()
    {
        Load();
        // The enemy is spawned 1.5 ahead, within reach of a slash.
        Spawn(scene.waves.enemyContainers[0].enemyPrefab, 0, 1.5f);
        Steps("press Fire1");
        Assert.Equal("HitEnemy", LastSound(scene.sounds.audioSource));
    }

    [Fact]
    public void PauserFollowsTime()
    {
        Load();
        var calm = scene.music.audioSource1;
        // The calm track stops while the skill screen has time stopped, and plays again once it
        // closes.
        Steps("press Skills", "wait 0.1");
        Assert.False(calm.isPlaying);
        Steps("press Skills", "wait 0.1");
        Assert.True(calm.isPlaying);
    }

    [Fact]
    public void TimedEffectsGo()
    {
        Load();
        var effect = Object.Instantiate(scene.waves.enemyContainers[0].spawnEffect);
        // The spawn effect is still alive at 0.7 s and gone by 0.8 s.
        Steps("wait 0.7");
        Assert.True(effect != null);
        Steps("wait 0.1");
        Assert.True(effect == null);
    }

    [Fact]
    public void FloatMapFindsAndSets()
    {
        var map = new SerializableDicitionary();
        // The pairs list is given before the map is used.
        Host.Set(map, "pairs", new List<SerializableDicitionary.Pair>());
        // A missing key reads 0. Setting a key again replaces its value rather than adding a
        // second pair.
        Assert.Equal(0, map["a"]);
        map["a"] = 2;
        map["b"] = 3;
        map["a"] = 5;
        Assert.Equal(5, map.Find("a"));
        Assert.Equal(3, map["b"]);
    }
}
