/*
 * Swaps the main texture on a list of renderers to match the game mode. The normal and survival
 * textures are assigned in the inspector, and modes without a case leave the textures as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurvivalObject : MonoBehaviour
{
	public Texture2D normalTexture;
	public Texture2D survivalTexture;

	public List<Renderer> renderers;

	public void SetTexture(GameController.GameMode mode)
	{
		foreach(var r in renderers)
		{
			switch(mode)
			{
			case GameController.GameMode.Normal:
				r.material.mainTexture = normalTexture;
				break;
			case GameController.GameMode.Survival:
				r.material.mainTexture = survivalTexture;
				break;
			}
		}
	}

	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
