/// <summary>
/// Values of one won deal, passed to GameOverScript.SetResult. score excludes timeBonus, and time
/// is in seconds, which SetResult shows as minutes:seconds.
/// </summary>
public class GameResult
{
    public bool vegasMode;

    public int score;
    public float time;
    public int moves;
    public int timeBonus;

    public GameResult(int score, float time, int moves, int timeBonus, bool vegasMode)
    {
        this.score = score;
        this.time = time;
        this.moves = moves;
        this.timeBonus = timeBonus;
        this.vegasMode = vegasMode;
    }
}
