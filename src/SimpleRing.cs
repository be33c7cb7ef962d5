/*
 * Spins this GameObject about its z axis with EGTween at rotateSpeed, linear and looping; enabling
 * initializes the tween and starts it, and disabling stops it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleRing : MonoBehaviour {
	public float rotateSpeed = 50f;
	public List<GameObject> Rings = new List<GameObject>();

	private void OnEnable() {
		EGTween.Init (this.gameObject);
		StartRotation ();
	}
	private void OnDisable() {
		EGTween.Stop (this.gameObject);
	}

	public void StartRotation() {
		EGTween.RotateBy (this.gameObject, EGTween.Hash ("z", 1f,
			"speed", rotateSpeed,
			"easeType", EGTween.EaseType.linear,
			"loopType", EGTween.LoopType.loop));
	}
}
