/*
 * Sound effect ids kept as strings and grouped by prefix: PC for player actions, UI for interface
 * cues and ENV for environment sounds.
 */
using UnityEngine;

public static class SoundFx
{
	/// <summary>
	/// The fields are static but neither readonly nor const, so any code can reassign an id at
	/// runtime.
	/// </summary>
	public static string RUN_1					= "PC_RUN_LEFT";
	public static string RUN_2					= "PC_RUN_RIGHT";
	public static string JUMP					= "PC_JUMP";

    public static string LANDED = "PC_LANDED";
    public static string SWITCH_GROUND = "PC_SWITCH";
    public static string SWITCH_AIR = "PC_SWITCH";

    public static string COUNT_DOWN = "UI_COUNTDOWN";
    public static string LEVEL_UP = "UI_LEVEL_UP";
    public static string TOP_SCORE = "UI_TOP_SCORE";
    public static string RUNNING_SCORE = "UI_RUNNING_SCORE"; 
    public static string UI_BUTTON				= "UI_BUTTON"; 
    public static string UI_ACHIEVEMENT			= "UI_ACHIEVEMENT";
	public static string ACHIEVEMENT_UNLOCKED	= "PC_ACHIEVEMENT";
	public static string PICKUP_ITEM			= "PC_GETPOWER"; 
	public static string GLIDE					= "PC_GLIDE";
	public static string KICK					= "PC_KICK";
	public static string UI_CONTINUE			= "UI_WHISTLE_CONTINUE";
	public static string WHISTLE				= "UI_WHISTLE_END";
	public static string CHEER_CROWD			= "ENV_FREEKICK_CHEER"; 
	public static string VEHICLE				= "ENV_VEHICLE";
	public static string START					= "PC_START";
}
