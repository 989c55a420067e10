using UnityEngine;

/// <summary>
/// A Game Center player on a leaderboard: name, score, id and avatar.
/// </summary>
public class GCPlayer {
	public string playerName;
	public string playerScore;
	public string playerID;
	public Texture2D texture;
}
