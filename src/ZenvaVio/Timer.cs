using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenvaVio {
	/// <summary>
	/// Counts down in game time, or in real time so that it runs while Time.timeScale is 0.
	/// The counter ends at exactly 0 and onFinishCallback runs once per countdown.
	/// </summary>
	public class Timer : CustomBehaviour {
		private static readonly Dictionary<string, Timer> s_timers = new Dictionary<string, Timer>();

		public Action onFinishCallback;

		private float m_counter;
		private float m_duration;
		private bool m_realTime;
		private bool m_running;
		private bool m_paused;
		private float m_lastRealTime;

		public float counter { get { return m_counter; } }
		public float reverseNormalizedTime { get { return m_duration > 0f ? m_counter / m_duration : 0f; } }

		/// <summary>
		/// One timer per name, made on first use in the current scene.
		/// </summary>
		public static Timer GetTimer(string _name) {
			Timer timer;
			if (!s_timers.TryGetValue(_name, out timer) || null == timer) {
				timer = new GameObject(_name).AddComponent<Timer>();
				s_timers[_name] = timer;
			}
			return timer;
		}

		public void CountDown(float _seconds, bool _realTime = false) {
			m_duration = m_counter = Mathf.Max(0f, _seconds);
			m_realTime = _realTime;
			m_running = true;
			m_paused = false;
			m_lastRealTime = Time.realtimeSinceStartup;
		}

		public void Pause(bool _pause) {
			m_paused = _pause;
		}

		void OnEnable() {
			m_lastRealTime = Time.realtimeSinceStartup;
		}

		void Update() {
			float now = Time.realtimeSinceStartup;
			float delta = m_realTime ? now - m_lastRealTime : Time.deltaTime;
			m_lastRealTime = now;
			if (!m_running || m_paused) { return; }

			m_counter -= delta;
			if (m_counter > 0f) { return; }

			// Cleared before the callback, which may start the next countdown.
			m_counter = 0f;
			m_running = false;
			if (null != onFinishCallback) { onFinishCallback(); }
		}
	}
}
