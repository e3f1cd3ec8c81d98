// The rules the jobs rest on, where a fault could hide.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static AbilityController;
using Team = HealthController.DamagerType;

/// <summary>
/// These tests call the board, health and wave rules directly, with no input steps.
/// </summary>
public class RuleTests : Play
{
    /// <summary>
    /// The third field of each link is left empty.
    /// </summary>
    static StringPair Link(string first, string second) => new StringPair(first, second, "");

    [Fact]
    public void CountOccurrencesTakesDisjointCopiesUsingEachEdgeOnce()
    {
        Load();
        var board = scene.board;
        // A single A-B pattern is found twice, once for each A-B edge. The B-C edge is not used.
        Assert.Equal(2, board.CountOccurrences(new List<StringPair> { Link("A", "B") }, new List<StringPair> { Link("A", "B"), Link("A", "B"), Link("B", "C") }));
        // Three A-B edges give only one disjoint copy of a two-edge pattern, with one edge left
        // over.
        Assert.Equal(1, board.CountOccurrences(new List<StringPair> { Link("A", "B"), Link("A", "B") }, new List<StringPair> { Link("A", "B"), Link("A", "B"), Link("A", "B") }));
        // A-C does not stand in for B-C, so the pattern is not found.
        Assert.Equal(0, board.CountOccurrences(new List<StringPair> { Link("A", "B"), Link("B", "C") }, new List<StringPair> { Link("A", "B"), Link("A", "C") }));
        // An empty pattern counts as zero occurrences.
        Assert.Equal(0, board.CountOccurrences(new List<StringPair>(), new List<StringPair> { Link("A", "B") }));
    }

    [Fact]
    public void GraphHasOneEdgePerLinkAndKeepsParallelLinks()
    {
        Load();
        var t = Tokens("speed", "speed", "speed", "speed", "armor");
        t[0].MakeConnection(t[1]);
        // This link is made in the reverse order, but it still counts as a second speed-speed
        // match.
        t[3].MakeConnection(t[2]);
        t[0].MakeConnection(t[4]);
        var graph = scene.board.currentGraph;
        // Three links give three distinct edge IDs in the graph.
        Assert.Equal(3, graph.Select(p => p.uniqueID).Distinct().Count());
        Assert.Equal(2, scene.board.CountOccurrences(scene.board.abilityCrafts[0].craftStruct, graph));
        Assert.True(scene.player.dash);
    }

    [Fact]
    public void SetStatAddsFixedBonusesBelowMinus999AndSetsFlags()
    {
        Load();
        var board = scene.board;
        board.ResetStats();
        // Values below -999 add fixed amounts, giving speed 5.25 and attack power 12.
        board.SetStat("speed/-1000");
        board.SetStat("attackPower/-1000");
        board.SetStat("armor/2");
        // Adding 0.5 to healPower gives 1.5.
        board.SetStat("healPower/0.5");
        board.SetStat("dash/1");
        var stats = board.stats;
        Assert.Equal(5.25f, stats.speed);
        Assert.Equal(12, stats.attackPower);
        Assert.Equal(2, stats.armor);
        Assert.Equal(1.5f, stats.healPower);
        Assert.True(stats.dash);
        // dash/0 clears the flag, and an unknown name changes nothing.
        board.SetStat("dash/0");
        board.SetStat("nothing/5");
        Assert.False(board.stats.dash);
        Assert.Equal(stats.speed, board.stats.speed);
    }

    [Fact]
    public void LinksKeepMaxConnectionOnBothSides()
    {
        Load();
        var t = Tokens("speed", "armor", "range", "maxHealth");
        t[0].maxConnection = 1;
        t[3].maxConnection = 0;
        t[0].MakeConnection(t[1]);
        // The first token's cap of 1 is already used, so this link is refused from either side.
        // The last token's cap of 0 refuses its link too.
        t[0].MakeConnection(t[2]);
        t[2].MakeConnection(t[0]);
        t[2].MakeConnection(t[3]);
        Assert.Single(t[0].connectionDatas);
        Assert.Empty(t[2].connectionDatas);
        Assert.Empty(t[3].connectionDatas);
    }

    [Fact]
    public void WaveSpendsTheBudgetOnEnemiesBelowHalfOfIt()
    {
        Load();
        var waves = scene.waves;
        // A budget of 20 buys enemies whose dangers add up to 17 to 20, each below 10, and then
        // raises the budget to 25.
        waves.currentDanger = 20;
        var wave = waves.CreateWave();
        Assert.InRange(wave.Sum(c => c.danger), 17, 20);
        Assert.All(wave, c => Assert.True(c.danger < 10));
        Assert.Equal(25, waves.currentDanger);
        // A budget of 8 yields an empty wave.
        waves.currentDanger = 8;
        Assert.Empty(waves.CreateWave());
    }

    [Fact]
    public void BoardFromThePitTakesEverySecondTokenAndHalfTheCap()
    {
        Load();
        var old = Tokens("armor")[0];
        scene.board.destroyedAbilites.AddRange(new[] { "speed", "armor", "range", "armor", "maxHealth" });
        // Rebuilding from five pit names destroys the old token and keeps the entries at positions
        // 0, 2 and 4. It sets the cap to 5 and leaves the pit list at five names.
        scene.board.DestroyAllAbilites();
        Scene.Run(0.1f);
        Assert.True(old == null);
        Assert.Equal(new[] { "speed", "range", "maxHealth" }, AbilityContainer.abilityContainers.Select(a => a.abilityName));
        Assert.Equal(5, scene.board.maxAbilityCount);
        Assert.Equal(5, scene.board.destroyedAbilites.Count);
    }

    [Fact]
    public void ArmourAbsorbsDamageAfterTheHitRegisters()
    {
        Load();
        var health = scene.player.healthController;
        int hits = 0, deaths = 0;
        health.onDamage.AddListener(() => hits++);
        health.onDead.AddListener(() => deaths++);
        health.armour = 8;
        // Armour 8 absorbs a 5-point enemy hit, but the hit still fires onDamage. The player-team
        // hit fires nothing.
        health.TakeDamage(5, Team.Enemy);
        health.TakeDamage(5, Team.Player);
        Assert.Equal(1, hits);
        Assert.Equal(100, health.Health);
        // Health stops at 0, and onDead fires on each lethal hit.
        health.TakeDamage(200, Team.Enemy);
        health.TakeDamage(200, Team.Enemy);
        Assert.Equal(0, health.Health);
        Assert.Equal(2, deaths);
    }

    [Fact]
    public void DropLootPityGrowsOnMissesAndResetsOnADrop()
    {
        Load();
        var enemy = Spawn(scene.waves.enemyContainers[0].enemyPrefab, 9, 9).GetComponent<Enemy>();
        Scene.Run(0.1f);
        // The shared pity value starts at 0.
        Enemy.dopChance = 0;
        enemy.dropChance = 40;
        int drops = 0;
        for (int i = 0; i < 20; i++)
        {
            int pity = Enemy.dopChance, items = Item.Items.Count;
            enemy.DropLoot();
            bool dropped = Item.Items.Count > items;
            drops += dropped ? 1 : 0;
            // A miss adds 20 to the pity value and a drop resets it to 0. Once the pity value
            // reaches 60, 60 + 40 is no longer below 100, so that call must drop: from 0 that
            // means at most three misses in a row.
            Assert.Equal(dropped ? 0 : pity + 20, Enemy.dopChance);
            Assert.True(dropped || pity + 40 < 100);
        }
        Assert.InRange(drops, 1, 19);
    }
}
