using UnityEngine;

public class PushedObject : MonoBehaviour {
	
	public PushedObject () {
	}
	
	public bool Pushed { get; set; }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Only the component's presence counts. Pushed is not checked.
	/// </summary>
	public static bool IsPushedObject(GameObject gObj) {
		var pushed = gObj.GetComponent<PushedObject>(); 
		return pushed != null;
	}
}
