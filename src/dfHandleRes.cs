using UnityEngine;

/// <summary>
/// A dfControl is required on the same object. This component itself does nothing.
/// </summary>
[RequireComponent(typeof(dfControl))]
public class dfHandleRes : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
