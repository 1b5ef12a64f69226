/*
 * One placed road piece, holding its curvature, half-edge lengths and generation index for
 * TerrainController.
 */
using UnityEngine;

public class TerrainPart : MonoBehaviour
{	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public int IndexNumber { get; set;}

	public TerrainPartType partType = TerrainPartType.Forward;
	
public enum TerrainPartType{
	Forward, Right, Left
}
	
	public float curvature;
	public float m;
	public float n;

	public bool IsVisible {
	 get
      {
           // Looks only at direct children, not at this object's own renderer, and returns true at
           // the first visible one.
           foreach (Transform childT in transform)
           {
               if(childT.renderer != null && childT.renderer.IsVisibleFrom(PersonController.CurrentCamera))
               {
                   return true;
               }
           }
           return false;
       }
	}

	public override string ToString()
	{
		return string.Format("[TerrainPart: IndexNumber={0}, IsVisible={1}]", IndexNumber, IsVisible);
	}
}
