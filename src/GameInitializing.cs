/*
 * Boot coroutine: additively loads GamePlay and waits each frame until the GameController
 * singleton exists. It then disables the cameras FindObjectsOfType returns, starts the controller,
 * and one frame later loads StartScreen.
 */
using UnityEngine;
using System.Collections;
using ZenvaVio;

public class GameInitializing : MonoBehaviour
{
    IEnumerator Start()
    {        
        Application.LoadLevelAdditive( "GamePlay" );

        while( null == SingletonBehaviour<GameController>.instance ) {
            yield return null;
        }
        Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
        foreach( var c in cameras ) {
            c.enabled = false;
        }

        SingletonBehaviour<GameController>.instance.Start();

        yield return null;
        Application.LoadLevel( "StartScreen" );
    }
}
