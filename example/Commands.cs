// Turns typed commands into the clicks, keys and waits a player would give, and shows what the
// screen holds. The tests drive the scenes through the same methods.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Every command method returns an empty string when it acted and a short message when it could
/// not; an ArgumentException thrown along the way becomes that message in Execute.
/// </summary>
public static class Commands
{
    public const string Help =
        "click NAME | enter NAME | drag NAME DX | button NAME | select NAME N | type NAME TEXT | slide NAME V | key K | mouse X Z | wait S | show | quit";

    /// <summary>Runs one command line; returns what it reports.</summary>
    public static string Execute(string line)
    {
        // At most three words are split off, so the last one keeps its inner spaces: "type
        // Input_Name hello world" gives Input_Name and "hello world".
        var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // A missing argument throws with the usage text as its message, and the catch below
        // returns that message, so a command that is too short prints Help.
        string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException(Help);
        try
        {
            switch (words[0])
            {
                case "click": return Click(Arg(1));
                case "enter": return Enter(Arg(1));
                case "drag": return Drag(Arg(1), Number(Arg(2)));
                case "button": return Press(Arg(1));
                case "select": return Select(Arg(1), int.Parse(Arg(2)));
                // The text is optional, so "type NAME" alone empties the field.
                case "type": return Type(Arg(1), words.Length > 2 ? words[2] : "");
                case "slide": return Slide(Arg(1), Number(Arg(2)));
                // Key names match KeyCode members regardless of case; an unknown name throws
                // ArgumentException, and its message is reported.
                case "key": return Key(Enum.Parse<KeyCode>(Arg(1), true));
                case "mouse": return Mouse(Number(Arg(1)), Number(Arg(2)));
                case "wait": Engine.Run(Number(Arg(1))); return "";
                case "show": return Show();
                default: return Help;
            }
        }
        catch (Exception e) when (e is ArgumentException or FormatException or OverflowException)
        {
            return e.Message;
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// A name that is not found throws, so each command reports it instead of failing on null.
    /// </summary>
    static GameObject Active(string name) =>
        GameObject.Find(name) ?? throw new ArgumentException($"no active object named {name}");

    public static string Click(string name)
    {
        var handlers = Active(name).GetComponents<IPointerClickHandler>();
        // Each click handler on the object gets its own fresh PointerEventData with nothing set on
        // it.
        foreach (var h in handlers) h.OnPointerClick(new PointerEventData());
        return handlers.Length > 0 ? "" : $"{name} takes no click";
    }

    public static string Enter(string name)
    {
        foreach (var h in Active(name).GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
        return "";
    }

    public static string Drag(string name, float dx)
    {
        // The drag is a single step along x only: "drag NAME 30" sends a delta of (30, 0) once to
        // every drag handler.
        foreach (var h in Active(name).GetComponents<IDragHandler>()) h.OnDrag(new PointerEventData { delta = new Vector2(dx, 0) });
        return "";
    }

    public static string Press(string name)
    {
        var button = Active(name).GetComponent<Button>() ?? throw new ArgumentException($"{name} is not a button");
        // Goes through onClick rather than the pointer handlers, but still refuses a button that
        // is not interactable, as a player's click would.
        if (!button.interactable) return $"{name} is not interactable";
        button.onClick.Invoke();
        return "";
    }

    public static string Select(string name, int value)
    {
        var dropdown = Active(name).GetComponent<TMP_Dropdown>() ?? throw new ArgumentException($"{name} is not a dropdown");
        // The setter raises onValueChanged only when the index differs, so selecting the option
        // already shown does nothing.
        dropdown.value = value;
        return "";
    }

    public static string Type(string name, string text)
    {
        var field = Active(name).GetComponent<TMP_InputField>() ?? throw new ArgumentException($"{name} is not an input field");
        field.text = text;
        return "";
    }

    public static string Slide(string name, float value)
    {
        var slider = Active(name).GetComponent<Slider>() ?? throw new ArgumentException($"{name} is not a slider");
        slider.value = value;
        return "";
    }

    public static string Key(KeyCode key)
    {
        Engine.PressKey(key);
        return "";
    }

    /// <summary>Left button down for one frame, pointing from the top-down camera at board position (x, z).</summary>
    public static string Mouse(float x, float z)
    {
        // Screen x and y carry board x and z, which the top-down camera maps back to world x and
        // z.
        Engine.MouseDown(new Vector3(x, z, 0));
        return "";
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        // Lists every non-empty text that no CanvasGroup above it has faded out, one line per
        // text, with line breaks shown as " / ".
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != "" && Visible(t.transform)))
            sb.AppendLine($"{t.name}: {t.text.Replace("\n", " / ")}");
        // The board section appears only where a StageManager on GameManagers has its piece list
        // set, as in Battle.
        var stageMng = GameObject.Find("GameManagers")?.GetComponent<StageManager>();
        if (stageMng != null && stageMng.myPieceList != null)
        {
            sb.AppendLine("board (y 7 at the top; MF/CF fountains, MD/CD doors, m/e + id pieces):");
            // Rows run from y 7 down to 0, so y grows upward as the legend says; each cell code is
            // padded to four characters.
            for (int y = 7; y >= 0; y--)
            {
                sb.Append($" {y} ");
                for (int x = 0; x < 8; x++) sb.Append(Cell(stageMng, new Vector2Int(x, y)).PadLeft(4));
                sb.AppendLine();
            }
            sb.AppendLine("     " + string.Concat(Enumerable.Range(0, 8).Select(x => x.ToString().PadLeft(4))));
            foreach (var f in new[] { "MyFountain", "ComFountain" }.Select(n => GameObject.Find(n)?.GetComponent<Fountain>()).Where(f => f != null))
                sb.AppendLine($"{f.name}: HP {f.data.HP} energy {f.data.energy}/{f.data.vessel}");
            var hand = UnityEngine.Object.FindObjectsOfType<HandCard>();
            sb.AppendLine("my hand: " + string.Join(", ", hand.Where(h => h.data.isMyCard).Select(h => $"{h.name} {h.data.characterData.name} (cost {h.data.characterData.cost})")));
            sb.AppendLine($"COM hand: {hand.Count(h => !h.data.isMyCard)} cards");
            foreach (var p in stageMng.myPieceList.Concat(stageMng.enPieceList))
                sb.AppendLine($"{p.name} {p.data.name} at {p.data.cellPos}: HP {p.data.HP} power {p.data.power}");
        }
        foreach (var piece in UnityEngine.Object.FindObjectsOfType<Piece>())
            sb.AppendLine($"{piece.name} at {piece.GetIndexByTransform(piece.gameObject)}");
        foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            sb.AppendLine($"{a.name} audio: {(a.isPlaying ? a.clip.name : "-")} volume {a.volume:0.##}, last one-shot {a.oneShots.LastOrDefault()?.name ?? "-"} at {a.oneShotVolume:0.##}");
        // TrimEnd drops the last line break, and an empty screen gives an empty report, which the
        // program does not print.
        return sb.ToString().TrimEnd();
    }

    /// <summary>Faded out by a CanvasGroup (alpha 0) counts as not shown.</summary>
    static bool Visible(Transform t) => t == null || (t.GetComponent<CanvasGroup>()?.alpha ?? 1) > 0 && Visible(t.parent);

    static string Cell(StageManager stageMng, Vector2Int pos)
    {
        var obj = stageMng.GetObjectInCell(pos);
        if (obj == null) return ".";
        switch (obj.name)
        {
            case "MyFountain": return "MF";
            case "ComFountain": return "CF";
            case "MyDoor": return "MD";
            case "ComDoor": return "CD";
        }
        var data = obj.GetComponent<PieceWrapper>().data;
        // The code is m or e for the side, then the id in two digits, or T for a negative id: the
        // player's piece with charaID 3 shows m03, and an enemy's piece with -1 shows eT.
        return (data.isMyPiece ? "m" : "e") + (data.charaID < 0 ? "T" : data.charaID.ToString("00"));
    }
}
