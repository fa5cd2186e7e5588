/*
 * Base for input sources: a subclass reduces raw input to one InputDirection per frame. The base
 * queues that direction for a short lifetime and offers it to inputReceiverCallback each step
 * until the receiver accepts it or it expires.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class InputHandler : ZenvaVio.CustomBehaviour {
	public enum InputDirection {
		NONE	= -1,
		LEFT  = 1 << 0,
		RIGHT = 1 << 1,
		UP    = 1 << 2,
		DOWN  = 1 << 3
	}

	/// <summary>
	/// Returning true means the direction was consumed and removes it from the queue.
	/// </summary>
	public delegate bool InputListenerDelegate(InputDirection _inputDirection);

	struct InputStruct {
		public InputDirection direction;
		public float lifeTime;
	}

	private List<InputStruct> m_inputQueue;

	[SerializeField]
	private float m_inputLifeTime = 0.2f;
	[SerializeField]
	private int m_queueSize = 4;

	private bool m_updated;

	public InputListenerDelegate inputReceiverCallback { get; set; }

	private void Awake() {
		m_inputQueue = new List<InputStruct>(m_queueSize);
	}

	private void OnDisable() {
		m_inputQueue.Clear();
	}

	private void FixedUpdate() {
		//invokes just once 
		if (m_updated) {
			return;
		}
		m_updated = true;

		//Reset queue and skip update for Pausing
		if (Time.timeScale == 0.0f) {
			m_inputQueue.Clear();
			return ;
		}
		//Get player input and add it into the queue
		InputDirection	l_InputDirection = InterpretInput();
		// A new direction is dropped while the queue already holds m_queueSize entries.
		if (l_InputDirection != InputDirection.NONE && m_inputQueue.Count < m_queueSize) {
			InputStruct	l_InputStruct = new InputStruct();
			
			l_InputStruct.direction = l_InputDirection;
			l_InputStruct.lifeTime = m_inputLifeTime;
			m_inputQueue.Add(l_InputStruct); 
		}

		if (inputReceiverCallback != null) {			
			float	l_DeltaTime = Time.deltaTime;
			int l_InputCntr = 0;
			while (l_InputCntr < m_inputQueue.Count) {
				InputStruct l_InputStruct = m_inputQueue[l_InputCntr];
				// An entry is offered for about m_inputLifeTime seconds; 0.2 s at 0.02 s per step
				// gives ten tries. After a removal the index stays put, so the next entry is not
				// skipped.
				l_InputStruct.lifeTime -= l_DeltaTime;		

				if (inputReceiverCallback(m_inputQueue[l_InputCntr].direction) ||
				    (l_InputStruct.lifeTime < 0.0f)) {
					m_inputQueue.RemoveAt(l_InputCntr);
				} else {
					m_inputQueue[l_InputCntr] = l_InputStruct;
					++l_InputCntr;
				}
			}
		}
	}

	private void LateUpdate() {
		m_updated = false;
	}

	protected abstract InputDirection InterpretInput();
}
