/*
 * Marks an object as floor; IsFloor checks for this component.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
	public static bool IsFloor(GameObject gObj)
	{
		return gObj.GetComponent<Floor>() != null;
	}
}
