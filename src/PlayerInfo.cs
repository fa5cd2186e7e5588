/*
 * A typed Parse object for one leaderboard entry. Each property reads and writes through
 * GetProperty/SetProperty, and its ParseFieldName attribute maps it to a backend key, so queries
 * on "fbid" or "score" target FBID and Score. PlayerInfo must be registered with RegisterSubclass
 * before use.
 */
using UnityEngine;

[Parse.ParseClassName("PlayerInfo")]
public class PlayerInfo : Parse.ParseObject
{
	[Parse.ParseFieldName("fbid")]
	public string FBID
	{
		get { return GetProperty<string>("FBID"); }
		set { SetProperty<string>(value, "FBID"); }
	}

	[Parse.ParseFieldName("name")]
	public string Name
	{
		get { return GetProperty<string>("Name"); }
		set { SetProperty<string>(value, "Name"); }
	}

	[Parse.ParseFieldName("score")]
	public int Score
	{
		get { return GetProperty<int>("Score"); }
		set { SetProperty<int>(value, "Score"); }
	}

	[Parse.ParseFieldName("pic_url")]
	public string PictureURL
	{
		get { return GetProperty<string>("PictureURL"); }
		set { SetProperty<string>(value, "PictureURL"); }
	}

	[Parse.ParseFieldName("distance")]
	public int Distance
	{
		get { return GetProperty<int>("Distance"); }
		set { SetProperty<int>(value, "Distance"); }
	}
}
