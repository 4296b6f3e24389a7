/// <summary>
/// Parameterless void callback type for elapsed events; it passes no data.
/// </summary>
public delegate void ElapsedEventHandler();
