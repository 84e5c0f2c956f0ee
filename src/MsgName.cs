/// <summary>
/// Message code constants; DIALOG_EXTRA_WORDS is one such what value.
/// </summary>
public class MsgName
{
    public const int DIALOG_EXTRA_WORDS = 20005;
}
