/*
 * Registers PlayerInfo with Parse on Awake so that Parse queries return PlayerInfo objects.
 */
using UnityEngine;

public class ExtraParseInitialization : MonoBehaviour
{
	void Awake()
	{
		Parse.ParseObject.RegisterSubclass<PlayerInfo>();
	}
}
