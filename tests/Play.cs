// Each test loads the example's scene afresh with its own PlayerPrefs file. Unity's statics and
// the stand-in's world are shared, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    protected Scene scene;

    /// <summary>Starts the game; unless guide is set, clicks through the first-start tutorial.</summary>
    protected void Load(bool guide = false)
    {
        scene = Scene.Load(prefs);
        Scene.Run(0.1f);
        if (!guide)
            Steps("click", "click", "click");
    }

    protected void Steps(params string[] lines)
    {
        foreach (var line in lines)
            scene.Step(line);
    }

    /// <summary>New tokens through the board's own CreateAbility, laid in a row 150 apart from (-300, 0).</summary>
    protected static AbilityContainer[] Tokens(params string[] names)
    {
        foreach (var name in names)
            AbilityController.Instance.CreateAbility(name);
        var tokens = AbilityContainer.abilityContainers.Skip(AbilityContainer.abilityContainers.Count - names.Length).ToArray();
        for (int i = 0; i < tokens.Length; i++)
            tokens[i].rectTransform.anchoredPosition = new Vector2(-300 + 150 * i, 0);
        return tokens;
    }

    protected static Vector2 At(AbilityContainer token) => token.rectTransform.anchoredPosition;

    /// <summary>Press on from, move through the middle to to, and release there.</summary>
    protected void Drag(Vector2 from, Vector2 to, string button)
    {
        var mid = (from + to) * 0.5f;
        Steps(FormattableString.Invariant($"mouse {from.x} {from.y} {button}"), FormattableString.Invariant($"mouse {mid.x} {mid.y} {button}"),
            FormattableString.Invariant($"mouse {to.x} {to.y} {button}"), FormattableString.Invariant($"mouse {to.x} {to.y} none"));
    }

    protected static GameObject Spawn(GameObject prefab, float x, float z) => UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity);

    protected static void Kill(HealthController health) => health.TakeDamage(9999, HealthController.DamagerType.Player);

    protected static string LastSound(AudioSource source) => source.oneShots.Last().name;

    /// <summary>The finale as the last wave starts it, with the given pit list once its items are in.</summary>
    protected void Finale(params string[] pit)
    {
        scene.final.StartFinal();
        Scene.Run(2);
        scene.board.destroyedAbilites.Clear();
        scene.board.destroyedAbilites.AddRange(pit);
        Scene.Run(10.5f);
    }

    /// <summary>The first boss beaten and the skill screen it opens closed again.</summary>
    protected void SecondPhase()
    {
        Finale("speed", "armor");
        Kill(scene.boss.GetComponent<HealthController>());
        Scene.Run(12);
        Steps("press Skills");
    }

    public void Dispose() => File.Delete(prefs);
}
