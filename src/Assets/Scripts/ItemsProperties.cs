/*
 * Keeps the item prefab list and exposes the last instance woken as Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsProperties : MonoBehaviour
{
	public List<Obstacle> obstacles;
	public static ItemsProperties Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}
}
