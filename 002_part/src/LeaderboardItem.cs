/*
 * Holds one leaderboard row as bindable properties and fills them from a leaderboard player
 * record, turning the record's own-player flag into a highlight colour.
 */
using UnityEngine;
using EZData;

public class LeaderboardItem : Context
{
	readonly Property<string> _privatePlayerNameProperty = new Property<string>();
	
	public Property<string> PlayerNameProperty { get { return _privatePlayerNameProperty; } }
	
	public string PlayerName { get { return PlayerNameProperty.GetValue(); } set { PlayerNameProperty.SetValue(value); } }
	
	
	readonly Property<int> _privateRankProperty = new Property<int>();
	
	public Property<int> RankProperty { get { return _privateRankProperty; } }
	
	public int Rank { get { return RankProperty.GetValue(); } set { RankProperty.SetValue(value); } }
	
	readonly Property<int> _privateScoreProperty = new Property<int>();
	
	public Property<int> ScoreProperty { get { return _privateScoreProperty; } }
	
	public int Score { get { return ScoreProperty.GetValue(); } set { ScoreProperty.SetValue(value); } }
	
	/// <summary>
	/// IsMe holds a colour, not a flag: white for other players' rows and the caller's colour for
	/// the local player's row.
	/// </summary>
	readonly Property<Color> _privateIsMeProperty = new Property<Color>();
	
	public Property<Color> IsMeProperty { get { return _privateIsMeProperty; } }
	
	public Color IsMe { get { return IsMeProperty.GetValue(); } set { IsMeProperty.SetValue(value); } }
	
	
	public void SetFromPlayerRec(JALVANEXLeaderboards.PlayerRec rec, Color isMeColor)
	{
		// A null record only blanks the name and returns; rank, score and colour keep whatever
		// they held before.
		if(rec == null)
		{
			PlayerName = string.Empty;
			return;
		}
		
		PlayerName = rec.displayName;
		Rank = rec.rank;
		Score = rec.score;
		IsMe = rec.IsMe ? isMeColor : Color.white;
	}
}
