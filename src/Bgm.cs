/*
 * Music track ids for the start screen and gameplay, kept as strings.
 */
using UnityEngine;

public static class Bgm
{
	public static string START_SCREEN			= "BGM_UI"; 
	public static string GAME_PLAY				= "BGM_GAME";
}
