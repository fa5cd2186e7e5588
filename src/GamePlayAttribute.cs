/*
 * Holds the tuning values and per-run state shared by gameplay, and owns the game state: setting
 * gameState zeroes stepDistance and then notifies onStateChange with the old and new state. While
 * in PLAY, it also watches each frame's progress to flag a stuck player.
 */
using UnityEngine;
using System;
using ZenvaVio;

public class GamePlayAttribute : SingletonBehaviour<GamePlayAttribute> {
	/// <summary>
	/// PLAY is 0 and MAX counts the states after it, so PLAY through RESULT and OVER can index
	/// arrays sized by MAX.
	/// </summary>
	public enum GameState {
		NONE = -1,
		PLAY = 0,
		PAUSE,
		RETRY,
		RESULT,
		OVER,
		MAX
	}

	public float starterSpeed	  	 = 5f;
	public int	 starterLife	  	 = 1;

	public float strafeSpeed	  	 = 6f;

	public float bounceSpeed		 = 2.5f;	
	public float gravity 			 = 20f;
	public float jumpSpeed 			 = 6f;
	public float quickLandingSpeed 	 = 20;	
	public float knockbackSpeed		 = 3f;
	public float ascendHeight		 = 5f;	
	public float ascendingSpeed		 = 5f;	
	public float playerSafeDistance  = 20f;
	public float distanceMultiplier	 = 1;
	public int	 life				 = 1;		
	public int	 mangoMultiplier	 = 1;

	public float speed;	
	public float stepDistance;
	public float timeScale = 1f;
	public int   mango;
	public bool	 canDoubleJump;	

	public GameState			 m_state = GameState.NONE;
	public Action<GameState, GameState>	onStateChange;

	private const int MAX_STUCK_FRAME = 5;
	private int	  m_stuckFrame;

	public bool isPlayerStuck {
		get {
			return m_stuckFrame >= MAX_STUCK_FRAME;
		}
	}

	public GameState gameState {
		get {
			return m_state;
		}
		set {
			GameState prev = m_state;
			m_state = value;
			// Only PLAY runs a distance: the last frame's step does not carry into another state.
			stepDistance = 0;
			Debug.LogWarning("GameState is changing from " + prev + " to " + value);
			if (onStateChange != null) {
				onStateChange(prev, value);
			}
		}
	}

	/// <summary>
	/// Restores the per-run values to their starting levels before a new run, with speed and life
	/// taken from starterSpeed and starterLife.
	/// </summary>
	public void Reset() {
		speed			 = starterSpeed;
		life			 = starterLife;
		mango			 = 0;
		mangoMultiplier  = 1;
		m_stuckFrame	 = 0;
		canDoubleJump	 = false;
	}
	
	private void Update() {
		if (gameState == GameState.PLAY) {
			// A frame counts as stuck when its step is under a tenth of the expected travel; for
			// example, speed 5 at 0.02 s expects 0.1, so a step under 0.01 counts. Five such
			// frames in a row set isPlayerStuck, and one normal frame resets the count.
			float estimatedDist = speed * Time.deltaTime * 0.1f;
			
			if(stepDistance < estimatedDist) {
				++m_stuckFrame;
			} else {
				m_stuckFrame = 0;
			}
			
			if(isPlayerStuck) {
				Debug.LogWarning("Player getting stuck!");
			}
		}
	}
}
