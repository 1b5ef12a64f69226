/*
 * Records the world position and rotation at Awake so that Restart can return the object there.
 */
using UnityEngine;



public class ResettableObject : MonoBehaviour
{
	private Vector3 startPos;
	private Quaternion startRot;
	
	public ResettableObject() {}
	
	void Awake() {
		startPos = transform.position;
		startRot = transform.rotation;
	}
	
	void Update () {}
	
	public void Restart() {
		transform.position = startPos;
		transform.rotation = startRot;
	}
}
