/*
 * Polls the device orientation every frame and raises the static OnOrientationChange event
 * whenever it differs from the last value seen.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils
{
	class DeviceChange : MonoBehaviour
	{
		public static event Action<DeviceOrientation> OnOrientationChange = delegate { };

		private DeviceOrientation CurrentOrientation;

		void OnDestroy()
		{
			// Replacing the event with an empty delegate drops every subscriber and keeps
			// invocation free of null checks.
			OnOrientationChange = new Action<DeviceOrientation>(delegate { });
		}

		// Use this for initialization
		void Start()
		{
			CurrentOrientation = DeviceOrientation.Unknown;
		}

		// Update is called once per frame
		public void Update()
		{
			if (Input.deviceOrientation != CurrentOrientation)
			{
				CurrentOrientation = Input.deviceOrientation;
				OnOrientationChange(CurrentOrientation);
			}
		}
	}
}
