/// <summary>
/// Handler with no arguments, as for the board clock's events.
/// </summary>
public delegate void SimpleHandler();
