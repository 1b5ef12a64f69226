/*
 * Switches a group of particle systems and plain renderers on or off together. Enable and Disable
 * both route through SetEnabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialEffect : MonoBehaviour
{
	public List<ParticleSystem> particles;
	public List<Renderer> nonParticles;
	public EffectType type;

	public enum EffectType
	{
		Once, Continuous
	}
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void SetEnabled(bool b)
	{
		foreach (var particle in particles)
		{
			// Continuous effects keep running and only toggle emission, so particles already
			// emitted live out their lifetime. Once effects are stopped outright.
			switch(type)
			{
			case EffectType.Continuous:
				if (b) particle.Play(); 
				particle.enableEmission = b;
				break;
			case EffectType.Once:
				if (b) particle.Play(); 
				else particle.Stop(); 
				break;
			}
		}

		foreach (var r in nonParticles)
		{
			r.enabled = b;
		}
	}
	
	public void Disable()
	{
		SetEnabled(false);
	}
	
	public void Enable()
	{
		SetEnabled(true);
	}
}
