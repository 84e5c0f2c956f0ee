// The host's part: starts the game the way the phone would (the Android host stand-in, the Main
// scene, frames), turns typed commands into clicks, drags, text and the back key, and prints the
// screen: the texts and buttons of the layers on show, bottom to top.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Every simulated frame advances this many seconds: 1/30.
    /// </summary>
    const float FRAME = 1f / 30f;
    /// <summary>
    /// Seconds run after a click, a drag or the back key, so the game reacts before the screen is
    /// printed.
    /// </summary>
    const float SETTLE = 0.2f;

    public const string HELP =
        "commands: wait <seconds> | click <name> | drag <name|x,y> <name|x,y> ... | type <name> <text> | back | screen | quit\n" +
        "          a name may end in :N for the N-th object of that name (from 1), e.g. drag e t:2 e";

    /// <summary>
    /// One second of frames runs before the first print, so the Main scene has settled by then.
    /// </summary>
    public static int Main(string[] args)
    {
        AndroidHost.GameHost.Install();
        MainScene.Build();
        PlayerLoop.Run(1f, FRAME);
        Console.WriteLine(Screen());

        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped, so command scripts can hold
            // comments.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string error = Execute(line);
            if (error != null) Console.WriteLine(error);
            // "quit" ends the loop without printing a final screen.
            if (line == "quit") break;
            // Once the game asks to quit, the loop condition ends reading after this line.
            Console.WriteLine(Application.isQuitRequested ? "(the game quit)" : Screen());
        }
        return 0;
    }

    // Runs one command; returns an error to show, or null.
    public static string Execute(string line)
    {
        // Main passes only trimmed, non-empty lines, so words[0] exists.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                float seconds;
                // The invariant culture makes "0.5" parse under any system locale.
                if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait <seconds>";
                PlayerLoop.Run(seconds, FRAME);
                return null;
            case "click":
                if (words.Length < 2) return "click <name>";
                return Click(words[1]);
            case "drag":
                if (words.Length < 3) return "drag <from> <to> ...";
                return Drag(words);
            case "type":
                if (words.Length < 2) return "type <name> <text>";
                GameObject field = FindOnScreen(words[1], typeof(InputField));
                if (field == null) return "no input field " + words[1] + " on the screen";
                // The text is the rest of the original line after the field name, so spaces inside
                // it survive; the search starts past the command word so the name is not found
                // inside it. E.g. "type answer hello world": IndexOf finds "answer" at 5, 5+6 =
                // 11, and the field gets "hello world". With no text, it becomes empty.
                field.GetComponent<InputField>().text = line.Substring(line.IndexOf(words[1], words[0].Length) + words[1].Length).Trim();
                return null;
            case "back":
                Input.PressKey(KeyCode.Escape);
                PlayerLoop.Run(SETTLE, FRAME);
                return null;
            case "screen":
            case "quit":
                return null;
            default:
                return HELP;
        }
    }

    /// <summary>
    /// Finds a Button by name, topmost layer first, clicks it and lets the game settle.
    /// </summary>
    public static string Click(string name)
    {
        GameObject go = FindOnScreen(name, typeof(Button));
        if (go == null) return "no button " + name + " on the screen";
        go.GetComponent<Button>().Click();
        PlayerLoop.Run(SETTLE, FRAME);
        return null;
    }

    /// <summary>
    /// Every word after "drag" becomes a point, either "x,y" or the centre of a named draggable
    /// object. The start event, eight moves for each leg and the end event all go to one handler.
    /// E.g. "drag e t:2 e" gives three points, two legs, sixteen OnDrag calls and sixteen frames.
    /// </summary>
    public static string Drag(string[] words)
    {
        List<Vector2> points = new List<Vector2>();
        GameObject first = null;
        for (int i = 1; i < words.Length; i++)
        {
            string[] xy = words[i].Split(',');
            float x, y;
            // A word is a point only if it splits into exactly two numbers; anything else is
            // looked up as a name.
            if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                points.Add(new Vector2(x, y));
                continue;
            }
            GameObject go = FindDraggable(words[i]);
            // An unknown name stops the command before any drag event is sent.
            if (go == null) return "no " + words[i] + " on the screen";
            if (first == null) first = go;
            points.Add(Center(go));
        }
        // The handler comes from the first named object, or, when every word is a point, from
        // whatever lies under the first point. That component gets all three calls, so it must
        // also implement IDragHandler and IEndDragHandler.
        MonoBehaviour handler = first != null ? DragHandlerOf(first) : DragHandlerAt(points[0]);
        if (handler == null) return "nothing to drag there";

        PointerEventData data = new PointerEventData(null);
        // The press and the current position both start at the first point, as with a real touch.
        data.pressPosition = data.position = points[0];
        ((IBeginDragHandler)handler).OnBeginDrag(data);
        for (int i = 1; i < points.Count; i++)
        {
            for (int k = 1; k <= 8; k++)
            {
                // k runs from 1 to 8, so the last step lands exactly on points[i]; e.g. from (0,0)
                // to (80,0) each step moves 10, with delta (10,0).
                Vector2 p = Vector2.Lerp(points[i - 1], points[i], k / 8f);
                data.delta = p - data.position;
                data.position = p;
                ((IDragHandler)handler).OnDrag(data);
                // One frame per step, so the game's frame code sees the finger move.
                PlayerLoop.Step(FRAME);
            }
        }
        ((IEndDragHandler)handler).OnEndDrag(data);
        PlayerLoop.Run(SETTLE, FRAME);
        return null;
    }

    // An object of that name (name:N for the N-th) that something on the screen can be dragged across;
    // rRcC is the letter at row R, column C of the letter matrix (row 0 at the bottom).
    static GameObject FindDraggable(string name)
    {
        // Only a whole name such as "r0c3" (bottom row, fourth column) counts as a cell.
        System.Text.RegularExpressions.Match cell = System.Text.RegularExpressions.Regex.Match(name, "^r([0-9]+)c([0-9]+)$");
        if (cell.Success)
        {
            // The first active letter at that cell, in the topmost layer that has one, is used; a
            // cell name never falls back to a name search.
            foreach (GameObject layer in Layers(true))
                foreach (MatrixLetter letter in layer.GetComponentsInChildren<MatrixLetter>())
                    if (letter.gameObject.activeSelf && letter.row == int.Parse(cell.Groups[1].Value) && letter.col == int.Parse(cell.Groups[2].Value))
                        return letter.gameObject;
            return null;
        }
        int nth = Nth(ref name);
        foreach (GameObject layer in Layers(true))
        {
            List<GameObject> found = new List<GameObject>();
            Collect(layer.transform, name, null, found);
            // Only objects with an active drag handler on themselves or an ancestor count, so ":N"
            // counts draggable matches only.
            found.RemoveAll(go => DragHandlerOf(go) == null);
            // N counts within one layer: if the top layer has fewer than N matches, the next layer
            // is searched from its own first match.
            if (found.Count >= nth) return found[nth - 1];
        }
        return null;
    }

    static Vector2 Center(GameObject go)
    {
        RectTransform rt = go.transform as RectTransform;
        // A RectTransform gives the world position of its rect's centre; other objects give their
        // transform position.
        return rt != null ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)go.transform.position;
    }

    static MonoBehaviour DragHandlerOf(GameObject go)
    {
        // Walks from the object up to the root, so a letter with no handler of its own is dragged
        // by the first ancestor that has one.
        for (Transform t = go.transform; t != null; t = t.parent)
            foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                if (mb is IBeginDragHandler && mb.isActiveAndEnabled) return mb;
        return null;
    }

    static MonoBehaviour DragHandlerAt(Vector2 point)
    {
        // Layers top first and components in hierarchy order; the first active handler whose rect
        // holds the point wins.
        foreach (GameObject layer in Layers(true))
            foreach (MonoBehaviour mb in layer.GetComponentsInChildren<MonoBehaviour>())
            {
                RectTransform rt = mb.transform as RectTransform;
                if (mb is IBeginDragHandler && mb.isActiveAndEnabled && rt != null)
                {
                    Vector3 local = rt.InverseTransformPoint(point);
                    if (rt.rect.Contains(local)) return mb;
                }
            }
        return null;
    }

    // The layers on show, top first (or bottom first).
    static List<GameObject> Layers(bool topFirst)
    {
        List<GameObject> list = new List<GameObject>();
        // Layers are the children of Canvas/Layers; the last child is on top, so the list is
        // reversed for top first. Without that object, every lookup finds nothing and the screen
        // shows only its header.
        GameObject layers = GameObject.Find("/Canvas/Layers");
        if (layers == null) return list;
        foreach (Transform t in layers.transform)
            if (t.gameObject.activeSelf) list.Add(t.gameObject);
        if (topFirst) list.Reverse();
        return list;
    }

    // An active object of that name (name:N for the N-th) in the topmost layer that has one, else anywhere active.
    public static GameObject FindOnScreen(string name, Type component)
    {
        // Searched like FindDraggable, layer by layer, filtered by component; if no layer has N
        // matches, GameObject.Find is used over the scene with the ":N" already stripped.
        int nth = Nth(ref name);
        foreach (GameObject layer in Layers(true))
        {
            List<GameObject> found = new List<GameObject>();
            Collect(layer.transform, name, component, found);
            if (found.Count >= nth) return found[nth - 1];
        }
        GameObject go = GameObject.Find(name);
        return go != null && (component == null || go.GetComponent(component) != null) ? go : null;
    }

    // "name:N" stands for the N-th object of that name (from 1).
    static int Nth(ref string name)
    {
        int nth;
        // The last colon is used; one at position 0, or a count that is not a positive integer,
        // leaves the name as typed with N = 1. E.g. "t:2" gives "t" and 2, while "t:0" stays
        // "t:0".
        int colon = name.LastIndexOf(':');
        if (colon > 0 && int.TryParse(name.Substring(colon + 1), out nth) && nth > 0)
        {
            name = name.Substring(0, colon);
            return nth;
        }
        return 1;
    }

    static void Collect(Transform t, string name, Type component, List<GameObject> found)
    {
        // An inactive object hides its whole subtree.
        if (!t.gameObject.activeSelf) return;
        // Matches are collected depth first, parent before children, and that order decides which
        // one is N-th.
        if (t.name == name && (component == null || t.GetComponent(component) != null)) found.Add(t.gameObject);
        foreach (Transform child in t) Collect(child, name, component, found);
    }

    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "--- screen at {0:F1}s ---", Time.time));
        // Layers are printed bottom first; each layer's button names go on one line after its
        // texts.
        foreach (GameObject layer in Layers(false))
        {
            sb.AppendLine("[" + layer.name + "]");
            List<string> buttons = new List<string>();
            Describe(layer.transform, sb, buttons);
            if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", buttons));
        }
        return sb.ToString().TrimEnd();
    }

    // The crossword grid: found letters in capitals, hinted ones in small letters, '_' hidden, '$' hidden with a coin.
    static void DescribePanel(Transform panel, StringBuilder sb)
    {
        // Cells are keyed row*100+col, e.g. row 2, column 3 gives 203; the grid size is the
        // largest row and column plus one, and missing cells print as blanks.
        Dictionary<int, LetterCell> cells = new Dictionary<int, LetterCell>();
        int rows = 0, cols = 0;
        foreach (LetterCell cell in panel.GetComponentsInChildren<LetterCell>())
        {
            cells[cell.row * 100 + cell.col] = cell;
            rows = Math.Max(rows, cell.row + 1);
            cols = Math.Max(cols, cell.col + 1);
        }
        for (int r = 0; r < rows; r++)
        {
            StringBuilder line = new StringBuilder("  | ");
            for (int c = 0; c < cols; c++)
            {
                LetterCell cell;
                char ch = ' ';
                if (cells.TryGetValue(r * 100 + c, out cell))
                {
                    // A visible letter prints in capitals, a hint letter as stored, and every
                    // other state as '_', or '$' when the cell holds a coin.
                    if (cell.letterState == LetterState.Visible) ch = char.ToUpper(cell.letter);
                    else if (cell.letterState == LetterState.Hint) ch = cell.letter;
                    else ch = cell.coin ? '$' : '_';
                }
                line.Append(ch).Append(' ');
            }
            sb.AppendLine(line.ToString().TrimEnd());
        }
    }

    // The letter matrix, top row first: a letter with a hint in brackets; rows numbered as in rRcC.
    static void DescribeMatrix(LetterMatrix matrix, StringBuilder sb)
    {
        // Only active letters in rows 0 to m_Rows-1 are kept, so letters above the matrix are left
        // out.
        Dictionary<int, MatrixLetter> letters = new Dictionary<int, MatrixLetter>();
        foreach (MatrixLetter letter in matrix.GetComponentsInChildren<MatrixLetter>())
            if (letter.gameObject.activeSelf && letter.row >= 0 && letter.row < matrix.m_Rows) letters[letter.row * 100 + letter.col] = letter;
        // Rows print from m_Rows-1 down to 0, so the bottom row, row 0, comes last, as in rRcC.
        for (int r = matrix.m_Rows - 1; r >= 0; r--)
        {
            StringBuilder line = new StringBuilder("  r" + r + " |");
            for (int c = 0; c < matrix.m_Cols; c++)
            {
                MatrixLetter letter;
                if (!letters.TryGetValue(r * 100 + c, out letter)) line.Append("   ");
                else if (letter.hint) line.Append('[').Append(char.ToUpper(letter.letter)).Append(']');
                else line.Append(' ').Append(char.ToUpper(letter.letter)).Append(' ');
            }
            sb.AppendLine(line.ToString());
        }
    }

    // A calendar of days, a week a line: > chosen, * star, . a day before today without a star.
    static void DescribeDays(Transform days, StringBuilder sb, List<string> buttons)
    {
        StringBuilder line = new StringBuilder();
        int n = 0;
        foreach (Transform item in days)
        {
            // An item is a day only when its first child is active; other items print as blank
            // cells.
            bool valid = item.childCount > 0 && item.GetChild(0).gameObject.activeSelf;
            string mark = " ";
            if (valid && item.Find("content/bg_today") != null && item.Find("content/bg_today").gameObject.activeSelf) mark = ">";
            string text = valid ? item.GetComponentInChildren<Text>().text : string.Empty;
            string after = valid && item.Find("content/star") != null && item.Find("content/star").gameObject.activeSelf ? "*"
                : valid && item.Find("content/bg_before") != null && item.Find("content/bg_before").gameObject.activeSelf ? "." : " ";
            // Each day takes five characters: the chosen mark, the number padded to two, the star
            // or dot, and a space.
            line.Append(mark).Append(text.PadLeft(2)).Append(after).Append(' ');
            if (valid && item.GetComponent<Button>() != null && !buttons.Contains(item.name)) buttons.Add(item.name);
            // Every seventh item ends a week; a week with no day in it is not printed.
            if (++n % 7 == 0) { if (line.ToString().Trim().Length > 0) sb.AppendLine("  " + line.ToString().TrimEnd()); line.Clear(); }
        }
    }

    static double Clockwise(LetterKey key)
    {
        // Atan2(x, y) measures the angle from straight up towards +x: (0,1) gives 0, (1,0) gives
        // π/2, and (-1,0) gives -π/2, which becomes 3π/2. Angles just below zero are kept, so a
        // key at the top is not sorted last.
        double angle = Math.Atan2(key.x, key.y);
        return angle < -1e-3 ? angle + 2 * Math.PI : angle;
    }

    static void Describe(Transform t, StringBuilder sb, List<string> buttons)
    {
        if (!t.gameObject.activeSelf) return;
        // The crossword panel prints only as its grid; its children are not walked.
        if (t.GetComponent<CrosswordPanel>() != null) { DescribePanel(t, sb); return; }
        // The matrix grid is printed, then its children are still walked for texts and buttons.
        if (t.GetComponent<LetterMatrix>() != null) DescribeMatrix(t.GetComponent<LetterMatrix>(), sb);
        // A grid layout is read as a calendar of days.
        if (t.GetComponent<GridLayoutGroup>() != null) { DescribeDays(t, sb, buttons); return; }
        if (t.GetComponent<Keyboard>() != null)
        {
            // In the order of their places, clockwise from the top, so that a shuffle is seen.
            List<LetterKey> keys = new List<LetterKey>(t.GetComponentsInChildren<LetterKey>());
            keys.Sort((a, b) => Clockwise(a).CompareTo(Clockwise(b)));
            sb.AppendLine("  keys: " + string.Join(" ", keys.ConvertAll(key => key.name)));
            return;
        }
        Text text = t.GetComponent<Text>();
        // Line breaks in a text print as " / " so each text stays on one line.
        if (text != null && text.text.Length > 0) sb.AppendLine("  " + t.name + ": " + text.text.Replace("\n", " / "));
        InputField input = t.GetComponent<InputField>();
        if (input != null) sb.AppendLine("  " + t.name + ": \"" + input.text + "\"");
        Button button = t.GetComponent<Button>();
        // Only active, enabled buttons are listed, by object name, for "click".
        if (button != null && button.isActiveAndEnabled && button.onClick != null) buttons.Add(t.name);
        foreach (Transform child in t) Describe(child, sb, buttons);
    }
}
