/// <summary>
/// Outcome a level script reports to MetaGame.
/// </summary>
public enum WinLoseState { Win, Lose }
