/// <summary>
/// A team's base for the AI: its flag and the maze cell the flag stands in.
/// </summary>
public class FlagPoint {
	public TheFlag Flag;
	public Cell Maze { get { return Flag.MyMaze; } }
	public FlagPoint(PlayerTeam team){
		Flag = team == PlayerTeam.Red ? Virtual.FlagsMain.RedTeam : Virtual.FlagsMain.BlueTeam;
	}
}
