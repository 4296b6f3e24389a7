/// <summary>
/// In-app item kinds: consumable, non-consumable or subscription, numbered 0 to 2.
/// </summary>
public enum AN_InAppType {
Consumable = 0,
NonConsumable = 1,
Subscription = 2,
}
