// The example host: plays Unity's and the battle's part for the battle screens, reading one action a
// line from the script it is given (set, call, open, press, wait, show) and printing what happens.
using System.Globalization;
using System.Reflection;
using DG.Tweening;
using Game.GameFramework.Extensions.UI;
using GameSlash;
using SlashUIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

const float Frame = 1 / 30f;
Assembly game = typeof(GameEntry).Assembly;

GameEntry.Event.Subscribe(UItoGameEvent.EventId, (sender, e) => Console.WriteLine($"game <- UItoGameEvent {((UItoGameEvent)e).State}"));
GameEntry.Event.Subscribe(GameRefreshBattle.EventId, (sender, e) => Console.WriteLine($"game <- GameRefreshBattle level {((GameRefreshBattle)e).Level?.Id}"));
GameEntry.Event.Subscribe(GameChangeToLoad.EventId, (sender, e) => Console.WriteLine($"game <- GameChangeToLoad level {((GameChangeToLoad)e).Level?.Id}"));

foreach (string text in File.ReadAllLines(args[0]))
{
    string line = text.Split('#')[0].Trim();
    if (line.Length == 0)
    {
        continue;
    }

    Console.WriteLine($"> {line}");
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words[0])
    {
        case "set":
            Set(words[1], words[2]);
            break;
        case "call":
            MethodInfo method = GameType(words[1].Split('.')[0]).GetMethod(words[1].Split('.')[1]);
            object result = method.Invoke(null, method.GetParameters().Select((p, i) => Value(p.ParameterType, words[i + 2])).ToArray());
            if (result != null) Console.WriteLine($"  = {result}");
            break;
        case "open":
            BattleWindowManager.Instance.ShowMessageBox((UIContext)Activator.CreateInstance(GameType(words[1])), words.Length > 2 ? Value(typeof(DRLevels), words[2]) : null);
            break;
        case "press":
            UGuiFormLogic form = BattleWindowManager.Instance.OpenBoxes.OrderBy(box => box.Context.Format).Select(box => box.Form).LastOrDefault(f => f.GetType().GetMethod(words[1]) != null);
            form.GetType().GetMethod(words[1]).Invoke(form, null);
            break;
        case "wait":
            for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Frame); i > 0; i--)
            {
                Engine.Step(Frame);
            }
            break;
        case "show":
            Show();
            break;
    }
}

Type GameType(string name) => game.GetTypes().First(type => type.Name == name);

// Walks Class.field.field… and sets the last field as the battle or the saved game would.
void Set(string path, string text)
{
    string[] names = path.Split('.');
    Type type = GameType(names[0]);
    object target = null;
    foreach (string name in names[1..^1])
    {
        target = type.GetField(name).GetValue(target);
        type = target.GetType();
    }

    FieldInfo field = type.GetField(names[^1]);
    field.SetValue(target, Value(field.FieldType, text));
}

// A level row by its id, an object by its constructor's comma-separated arguments, else a plain value.
object Value(Type type, string text)
{
    if (type == typeof(DRLevels))
    {
        return GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(int.Parse(text));
    }

    string[] parts = text.Split(',');
    ConstructorInfo constructor = type.GetConstructors().FirstOrDefault(c => parts.Length > 1 && c.GetParameters().Length == parts.Length);
    return constructor != null
        ? constructor.Invoke(constructor.GetParameters().Select((p, i) => Value(p.ParameterType, parts[i])).ToArray())
        : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
}

void Show()
{
    foreach (UIFormat layer in Enum.GetValues<UIFormat>())
    {
        foreach (BoxWindowData box in BattleWindowManager.Instance.OpenBoxes.Where(b => b.Context.Format == layer))
        {
            string with = box.UserData is DRLevels level ? $"level {level.Id}" : box.UserData?.ToString();
            string animations = string.Join(" ", box.Form.GetComponentsInChildren<DOTweenAnimation>().Where(a => a.isPlaying).Select(a => a.id));
            Console.WriteLine($"  [{layer}] {box.Context.UIName} ({with}) playing: {animations}");
            ShowChildren(box.Form.transform, "    ");
        }
    }

    Console.WriteLine($"  gold {Common.Gold}; resource bar: {ResourceBarManager.Instance.Current?.ToString() ?? "closed"}");
    Console.WriteLine($"  sounds: {string.Join(", ", GameSoundManager.Instance.Playing.Values)}");
}

void ShowChildren(Transform parent, string indent)
{
    foreach (Transform child in parent)
    {
        string label = child.GetComponent<TextMeshProUGUI>()?.text, fill = child.GetComponent<Image>()?.fillAmount.ToString("0.00");
        Console.WriteLine($"{indent}{child.gameObject.name}{(label == null ? "" : $" \"{label}\"")}{(fill == null ? "" : $" fill {fill}")}"
            + $"{(child.GetComponent<ParticleSystem>()?.isPlaying == true ? " particle playing" : "")}{(child.gameObject.activeSelf ? "" : " (hidden)")}");
        ShowChildren(child, indent + "  ");
    }
}
