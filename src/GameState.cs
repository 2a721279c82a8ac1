/// <summary>
/// Two states of a run: still being played, or ended.
/// </summary>
public enum GameState
{
	Gaming,
	End
}
