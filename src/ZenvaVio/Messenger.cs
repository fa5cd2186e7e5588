/*
 * Maps each message name to one multicast delegate in a static dictionary shared by the whole
 * program. Register appends a listener, so one registered twice runs twice. Unregister removes its
 * last added copy, and Invoke calls the listeners in registration order.
 */
using System;
using System.Collections.Generic;

namespace ZenvaVio {
	/// <summary>
	/// Named messages without arguments.
	/// </summary>
	public static class Messenger {
		private static readonly Dictionary<string, Action> s_listeners = new Dictionary<string, Action>();

		public static void Register(string _message, Action _listener) {
			Action listeners;
			s_listeners.TryGetValue(_message, out listeners);
			s_listeners[_message] = listeners + _listener;
		}

		public static void Unregister(string _message, Action _listener) {
			Action listeners;
			if (s_listeners.TryGetValue(_message, out listeners)) {
				s_listeners[_message] = listeners - _listener;
			}
		}

		public static void Invoke(string _message) {
			Action listeners;
			// Removing the last listener leaves the name mapped to null, hence this check.
			if (s_listeners.TryGetValue(_message, out listeners) && null != listeners) {
				listeners();
			}
		}
	}
}
