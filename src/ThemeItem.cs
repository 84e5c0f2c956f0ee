/*
 * Describes one theme: id, coin and unlock-level values, a type, a state meant to take one of the
 * STATE_ codes 101 to 105, and two strings.
 */
using SimpleJSON;
using UnityEngine;

public class ThemeItem
{
    public const int STATE_OWN = 101;
    public const int STATE_LOCK = 102;
    public const int STATE_SELECTED = 103;
    public const int STATE_NEW_UNLOCK = 104;

    public const int STATE_READY_DOWNLOAD = 105;
    public int id { get; set; }
	public int coin { get; set; }
	public int unlockLevel { get; set; }
    public int state { get; set; }
	public int type { get; set; }

    public string url { get; set; }
    public string preview { get; set; }
}
