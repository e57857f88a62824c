/*
 * Invoke raises Trigger, sender this component, only while the assigned Tween is playing.
 */
using System;
using UnityEngine;

public class InvokeEventWhenTweenIsPlaying : MonoBehaviour {
  public dfTweenPlayableBase Tween;

  public event EventHandler Trigger;

  public void Invoke() {
    if (Tween.IsPlaying && this.Trigger != null) {
      this.Trigger(this, null);
    }
  }
}
