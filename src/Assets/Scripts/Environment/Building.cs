using UnityEngine;

public class Building : MonoBehaviour
{
    public enum BuildingType
    {
        BackgroundLeft,
        Mountain,
        Risefield
    }

    public BuildingType buildingType;
    public bool noLeft;         // stands on the right side of the road only
    public bool rotateLeft;     // turned round to face the road on the left side
    public float length;        // along the road, in meters
    public float distance;      // from the middle of the road; 0 takes the environment's xDistance
}
