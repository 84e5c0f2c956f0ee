/*
 * Carries an int code, two int arguments, a payload object and an extra string between layers, and
 * converts the int and extra fields to and from JSON text.
 */
using SimpleJSON;

/// <summary>
/// A message between layers, and between the game and its Android host (as JSON).
/// </summary>
public class Message
{
    public int what;
    public int arg1;
    public int arg2;
    public object obj;
    public string extra = string.Empty;

    public static Message Obtain(int what, int arg1, int arg2, object obj)
    {
        Message msg = new Message();
        msg.what = what;
        msg.arg1 = arg1;
        msg.arg2 = arg2;
        msg.obj = obj;
        return msg;
    }

    public static Message Obtain(string json)
    {
        JSONNode node = JSON.Parse(json);
        // obj is never written to JSON, so it is null after parsing and lost in any round trip.
        Message msg = Obtain(node["what"].AsInt, node["arg1"].AsInt, node["arg2"].AsInt, null);
        string extra = node["extra"];
        // A missing extra falls back to the empty string, matching the field's initial value.
        msg.extra = extra ?? string.Empty;
        return msg;
    }

    public string ToJson()
    {
        JSONObject node = new JSONObject();
        node.Add("what", what);
        node.Add("arg1", arg1);
        node.Add("arg2", arg2);
        node.Add("extra", extra ?? string.Empty);
        return node.ToString();
    }
}
