/*
 * Declares an empty label type; all its behaviour comes from GamePlayLabel.
 */
using UnityEngine;

public class BallCounter : GamePlayLabel
{
}
