/*
 * Forwards Unity's threaded log messages to a list of registered callbacks. The static constructor
 * subscribes once to Application.logMessageReceivedThreaded. RegisterLogCallback skips a callback
 * already in the list, and HandleLog invokes the callbacks in registration order while holding the
 * list lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class LogCallbackHandler
{
    static readonly List<Application.LogCallback> callbacks;

	static LogCallbackHandler ()
	{
		callbacks = new List<Application.LogCallback>();
		
		// The threaded event can run off the main thread, so the callback list is locked.
		Application.logMessageReceivedThreaded += HandleLog;
	}

	public static void RegisterLogCallback(Application.LogCallback logCallback){
		lock (callbacks) {
			if (!callbacks.Contains (logCallback)) {
				callbacks.Add (logCallback);
			}
		}
	}

	public static bool UnregisterLogCallback(Application.LogCallback logCallback){
		lock (callbacks) {
			return callbacks.Remove (logCallback);
		}
	
	}

	static void HandleLog (string condition, string stackTrace, LogType type)
	{
		lock (callbacks) {
			for (int i = 0; i < callbacks.Count; i++) {
				callbacks[i](condition, stackTrace, type);
			}
		}
	}
}
