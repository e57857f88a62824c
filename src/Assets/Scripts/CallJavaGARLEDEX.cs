/*
 * Wraps the Java object returned by the static getInstance of an Android activity class and lets
 * Unity ask it to exit the game. Dispose releases that reference, and OnExit logs an error instead
 * of throwing when no instance was obtained.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class CallJavaGARLEDEX : IDisposable
    {
        private AndroidJavaObject GARLEDEXApp { get; set; }

        public CallJavaGARLEDEX()
        {
            using (AndroidJavaClass jclass = new AndroidJavaClass("com.dalbetra.unitygame.MainActivity"))
            {
                GARLEDEXApp = jclass.CallStatic<AndroidJavaObject>("getInstance");
            }
        }

        public void Dispose()
        {
            if (GARLEDEXApp != null)
                GARLEDEXApp.Dispose();
        }


        public void OnExit()
        {
            if (GARLEDEXApp != null)
            {
                Debug.Log("Call(\"ExitGame\")");
                GARLEDEXApp.Call("ExitGame");
            }
            else
            {
                Debug.LogError("GARLEDEXApp is null");
            }
        }

    }
}
