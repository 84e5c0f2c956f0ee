/// <summary>
/// Four side values: top, left, right and bottom.
/// </summary>
public enum MaskType
{
    Top,
    Left,
    Right,
    Bottom,
}
