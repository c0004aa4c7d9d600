// Stand-in for the Amazon GameCircle leaderboard record: plain data, made only by tests.
public class AGSLeaderboard
{
	public string id;
	public string name;
}
