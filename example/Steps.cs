// The example's input and screen: one typed step a line, frames of 1/60 s, and a short text of
// what the screen shows after each step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;

public partial class Scene
{
    /// <summary>
    /// For each sound source, how many one-shots earlier screens already printed, so each Screen
    /// lists only the sounds played since the last one.
    /// </summary>
    readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();

    /// <summary>
    /// Invariant culture, so 0.5 parses the same in any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Run(float seconds)
    {
        // Seconds become a whole number of frames at 60 a second: 0.1 s gives 6 frames, and
        // anything under half a frame gives none.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
            Host.Frame();
    }

    /// <summary>press NAME | move X Y SECONDS | mouse X Y left|right|none | click | slider NAME VALUE | wait SECONDS</summary>
    public void Step(string line)
    {
        // w[0] is the verb; a step missing its arguments throws on the index, and a blank line
        // would too, which is why Program skips blank lines.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0])
        {
            case "press":
                // One frame, so every Update sees the button as pressed.
                Host.Press(w[1]);
                Host.Frame();
                break;
            case "move":
                Host.SetAxis("Horizontal", F(w[1]));
                Host.SetAxis("Vertical", F(w[2]));
                Run(F(w[3]));
                // Axes go back to zero after the run, so later steps don't keep the player moving.
                Host.SetAxis("Horizontal", 0);
                Host.SetAxis("Vertical", 0);
                break;
            case "mouse":
                // The button comes from the word: left gives 0, right gives 1, and none or any
                // other word gives -1, which Input reads as no button held.
                Host.SetMouse(new Vector2(F(w[1]), F(w[2])), Array.IndexOf(new[] { "left", "right" }, w[3]));
                Host.Frame();
                break;
            case "click":
                // Two frames at the same position: one with the left button held, then one with it
                // released, so a press and a release each get a frame.
                Host.SetMouse(Input.mousePosition, 0);
                Host.Frame();
                Host.SetMouse(Input.mousePosition, -1);
                Host.Frame();
                break;
            case "slider":
                // First throws if no control has that group name; the scene has Music and Effects.
                volumes.First(v => v.soundGroupName == w[1]).scrollbar.value = F(w[2]);
                Host.Frame();
                break;
            case "wait":
                Run(F(w[1]));
                break;
            default:
                throw new ArgumentException("unknown step: " + line);
        }
    }

    public string Screen()
    {
        var s = new StringBuilder();
        var health = player.healthController;
        // activeInHierarchy leaves out tips whose parent, such as the skill screen, is hidden.
        s.AppendLine($"time {Time.time:F2}s x{Time.timeScale} | screen: {canvases.GetCurrentActiveCanvas()} | tips: {string.Join(", ", tips.Where(t => t.activeInHierarchy).Select(t => t.name))}");
        s.AppendLine($"player {player.transform.position} health {health.Health:0.#}/{health.maxHealth} armour {health.armour} | speed {player.speed} damage {player.damage} attackSpeed {player.attackSpeed} range {player.range}");
        s.AppendLine("enemies: " + string.Join(", ", Enemy.activeEnemys.Select(e => $"{e.name} {e.transform.position} {e.healthController.Health:0.#}")));
        // Destroyed items compare equal to null, so the filter drops them.
        s.AppendLine("items: " + string.Join(", ", Item.Items.Where(i => i != null).Select(i => $"{i.abilityName} {i.transform.position}{(i.mainTip.activeSelf ? " [PickUp]" : "")}")));
        s.AppendLine($"attacks {BossAttack.bossAttacks.Count} projectiles {UnityEngine.Object.FindObjectsOfType<Projectile>().Length}"
            + (boss != null && boss.gameObject.activeSelf ? $" | boss {boss.hpView.fillAmount:P0}" : "")
            + (boss2.gameObject.activeSelf ? $" | boss2 {boss2.hpView.fillAmount:P0}" : ""));
        s.AppendLine("effects: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<DestroyTimer>().Select(d => d.name)));
        var f = board;
        s.AppendLine($"board: {f.abilitesCount.text} speed {f.speedField.text} attackPower {f.attackPowerField.text} armor {f.armorField.text} maxHealth {f.maxHealthField.text} range {f.rangeField.text} healPower {f.healPowerField.text} attackSpeed {f.attackSpeedField.text} | marks: "
            + string.Join(" ", new[] { f.dashField, f.damageBackField, f.rangedSlashField }.Where(m => m.activeSelf).Select(m => m.name)));
        foreach (var token in AbilityContainer.abilityContainers.Where(t => t != null))
            s.AppendLine($"  token {token.abilityName} {token.rectTransform.anchoredPosition}{(token.shineObj.enabled ? " shining" : "")} links: {string.Join(", ", token.connectionDatas.Select(c => c.pair.abilityName))}");
        s.AppendLine($"pit {(f.abyssZone.activeSelf ? "shown" : "hidden")} | pit list: {string.Join(", ", f.destroyedAbilites)}");
        var played = new List<string>();
        foreach (var source in new[] { sounds.audioSource, f.endDragEffect })
        {
            // A source not yet seen counts as 0; Skip prints only the newer one-shots, and the
            // count is then brought up to date.
            heard.TryGetValue(source, out var count);
            played.AddRange(source.oneShots.Skip(count).Select(c => c?.name));
            heard[source] = source.oneShots.Count;
        }
        s.AppendLine("sounds: " + string.Join(", ", played));
        string Playing(AudioSource source) => source.isPlaying ? $" ({source.time:F1}s)" : "";
        s.Append($"music: calm {music.audioSource1.volume:F2}{Playing(music.audioSource1)} combat {music.audioSource2.volume:F2}{Playing(music.audioSource2)} drag {f.dragEffect.volume:F2}"
            + (boss != null && boss.gameObject.activeSelf ? $" boss {boss.music.volume:F2}" : "") + (boss2.gameObject.activeSelf ? $" boss2 {boss2.music.volume:F2}" : "")
            + " | volumes: " + string.Join(", ", volumes.Select(v => $"{v.soundGroupName} {v.scrollbar.value:F2} fill {v.fillable.fillAmount:F2} ({(mixer.GetFloat(v.soundGroupName, out var db) ? db : 0):0.#} dB)")));
        return s.ToString();
    }
}
