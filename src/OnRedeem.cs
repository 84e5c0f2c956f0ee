/// <summary>
/// Callback type that receives a redeemed item's type string and value.
/// </summary>
public delegate void OnRedeem(string type, int value);
