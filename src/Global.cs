/*
 * Shared constants for scenes, tags and physics layers, with helpers that classify tags and look
 * up layer indices by name.
 */
using UnityEngine;

public static class Global
{
    public enum Scene
    {
        START_SCREEN = 0,
        GAMEPLAY,
        ME_SHOP,
        WATERPARK,
        /// <summary>
        /// MAX is the number of scenes, not a scene itself.
        /// </summary>
        MAX
    }

    public const string PLAYER_TAG      = "Player";
    public const string OBSTACLE_TAG    = "Obstacle";
    public const string LADDER_TAG      = "Ladder";
    public const string ITEM_TAG        = "Item";

    public static bool IsObstacleTag(string _tag)
    {
        // Any check made through this helper counts ladders as obstacles.
        return (_tag == OBSTACLE_TAG || _tag == LADDER_TAG);
    }
    
    public const string GAMECENTER_LEADERBOARD_ID = "highscore";

    /// <summary>
    /// Layers are looked up by name on every access, and Unity returns -1 for an undefined layer
    /// name. The player and obstacle layers reuse the tag strings above.
    /// </summary>
    public static int playerLayer       { get { return LayerMask.NameToLayer(PLAYER_TAG); } }
    public static int obstacleLayer     { get { return LayerMask.NameToLayer(OBSTACLE_TAG); } }
    public static int rollLayer         { get { return LayerMask.NameToLayer("Roll"); } }
    public static int wallLayer         { get { return LayerMask.NameToLayer("Wall"); } }
    public static int popupLayer        { get { return LayerMask.NameToLayer("Popup"); } }
    public static int uiLayer           { get { return LayerMask.NameToLayer("UI"); } }
    public static int waterLayer        { get { return LayerMask.NameToLayer("Water"); } }
    public static int stopperLayer      { get { return LayerMask.NameToLayer("Stopper"); } }
}
