/// <summary>
/// Collection scope where FRIENDS is 0 and GLOBAL is 1, despite declaration order.
/// </summary>
public enum GK_CollectionType {
GLOBAL = 1,
FRIENDS = 0,
}
