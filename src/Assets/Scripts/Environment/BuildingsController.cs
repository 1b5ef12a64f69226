/*
 * Places roadside buildings on terrain parts as the road is generated, alternating Town with
 * either RiseField or Mountains. Start registers every environment's prefabs with ObjectsPool.
 * Restart resets the counters, selects Town and has ObstaclesController plan obstacles, whose
 * parts go into occupiedParts. Each terrain part calls GenerateRoadsideBuildings, which waits
 * until the call count reaches nextGenerationPart, then places one building per side unless its
 * part range is occupied and advances by the environment period. Once partsGenerated reaches
 * nextEnvironment, the environment switches and the next stretch of obstacles is planned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingsController : MonoBehaviour
{
    [Serializable]
    public class Environment
    {
        public enum EnvironmentType
        {
            Town,
            RiseField,
            Mountains
        }

        public EnvironmentType Type;
        public List<Building> buildings;
        /// <summary>
        /// The number of building generations before a switch, compared against partsGenerated; for
        /// Mountains the generated sequence length replaces it.
        /// </summary>
        public int lenght;
        /// <summary>
        /// Spacing between generations in terrain parts. It may be fractional, and the fraction
        /// becomes a z offset.
        /// </summary>
        public float period;
        /// <summary>
        /// Side offset used when a building's own distance is below 0.1.
        /// </summary>
        public float xDistance;
        public bool straightRoad;
    }

    public static bool IsTown
    {
        get { return Instance.currentEnvironment.Type == Environment.EnvironmentType.Town; }
    }
    public static bool IsMountains
    {
        get { return Instance.currentEnvironment.Type == Environment.EnvironmentType.Mountains; }
    }
    public static BuildingsController Instance { get; private set; }
    public List<Environment> environments;

    List<Building> buildings;
    Environment currentEnvironment;
    /// <summary>
    /// Terrain part indices reserved by planned obstacles; buildings overlapping them are skipped.
    /// It is created in Restart, so Restart must run before any generation.
    /// </summary>
    List<int> occupiedParts;
    public static BuildingsController.Environment CurrentEnvironment
    {
        get { return Instance.currentEnvironment; }
    }

    public static int LastBuildingIndex { get; private set; }

    public static int NextBuildingIndex
    {
        get { return Mathf.FloorToInt(Instance.nextGenerationPart); }
    }

    public static float LastBuildingsLenght { get; private set; }

    /// <summary>
    /// Counts GenerateRoadsideBuildings calls, one per terrain part.
    /// </summary>
    int generatingCalls;
    int partsGenerated;
    /// <summary>
    /// The call count at which the next pair of buildings is placed. The integer part gates the
    /// call, and the fraction shifts the buildings along z.
    /// </summary>
    float nextGenerationPart;
    int nextEnvironment;
    int lastRightBuilding;
    int lastLeftBuilding;

    private List<int> mountainsSequence;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        environments = EnvironmentProperties.Instance.environments;

        foreach (Environment environment in environments)
        {
            foreach (Building building in environment.buildings)
            {
                // Pool size per prefab is ceil(200 / period), doubled when the prefab may appear
                // on both sides; for example, period 10 gives 20, or 40 for both sides.
                int count = Mathf.CeilToInt(200.0f / environment.period) * (building.noLeft ? 1 : 2);

                ObjectsPool.Instance.AddPoolElement(new ObjectsPool.PoolElement
                {
                    obj = building.transform,
                    count = count
                });
            }
        }
    }

    /// <summary>
    /// Frees parts startAt through startAt + count - 1. List.Remove drops only the first match, so
    /// a part added twice stays reserved once.
    /// </summary>
    public static void RemoveOccupiedParts(int startAt, int count)
    {
        for (int i = 0; i != count; i++)
        {
            Instance.occupiedParts.Remove(i + startAt);
        }
    }

    public void Restart()
    {
        LastBuildingIndex = 0;
        // Must exist before SetEnvironment, which appends the planned obstacle parts to it.
        occupiedParts = new List<int>();
        SetEnvironment(Environment.EnvironmentType.Town, first: true);
        generatingCalls = 0;
        nextGenerationPart = 0.0f;
        partsGenerated = 0;
        // Restart always begins in Town, so Town's length is used directly.
        nextEnvironment = currentEnvironment.lenght; /*parts*/
    }

    Environment GetEnvironment(Environment.EnvironmentType type)
    {
        // Returns null when no configured environment has that type.
        return environments.FirstOrDefault(environment => environment.Type == type);
    }

    bool IsOccupied(Building building, int partForPlacement)
    {
        // A building checks lengthInParts parts on each side of its own part; for example, length
        // 10 gives 2 and checks parts p-2 through p+2.
        int lengthInParts = Mathf.FloorToInt(building.length / 4.0f);

        for (int i = -lengthInParts; i != lengthInParts + 1; i++)
        {
            if (occupiedParts.Exists(i1 => i1 == partForPlacement + i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets specified environment for building generation
    /// </summary>
    /// <param name="type"> New environment type</param>
    /// <param name="first"> Was building SWITCH EVENT, or thist Start() </param>
    int SetEnvironment(Environment.EnvironmentType type, bool first = false)
    {
        Environment env = GetEnvironment(type);

        buildings = new List<Building>();
        foreach (Building b in env.buildings)
        {
            // Only these building types are candidates for roadside placement.
            if (b.buildingType == Building.BuildingType.BackgroundLeft ||
                b.buildingType == Building.BuildingType.Mountain ||
                b.buildingType == Building.BuildingType.Risefield)
            {
                buildings.Add(b);
            }
        }

        currentEnvironment = env;
        // Setting -1 lets the Mountains branch of GenerateBuilding start at sequence index 0 after
        // its increment; for the other types, no index is excluded on the first pick.
        lastRightBuilding = -1;
        lastLeftBuilding = -1;
        int sizeOfTheseBuildings = env.lenght;

        if (type == Environment.EnvironmentType.Mountains)
        {
            sizeOfTheseBuildings = GenerateMountainsSequence();
        }

        // Obstacle span for this environment in parts; for example, size 20 with period 10 and
        // startAtPart 5 gives 195. Planning begins startAtPart after the latest terrain part, or
        // after part 0 on the first call.
        int period = ((int)Mathf.Ceil((sizeOfTheseBuildings * currentEnvironment.period))
            - ObstaclesController.Instance.startAtPart);
        int startPart = (first ? 0 : TerrainController.Instance.LastPart.IndexNumber)
            + ObstaclesController.Instance.startAtPart;

        // On a first, tutorial, non-survival run, tutorial obstacles come first. Regular planning
        // then starts TutorialLength parts later, with the span shortened to match.
        if (first && GameController.IsTutorial && !GameController.IsSurvival)
        {
            occupiedParts.AddRange(ObstaclesController.Instance.PlanTutorialObstacles());
            occupiedParts.AddRange(ObstaclesController.Instance.PlanObstacles
                (period - ObstaclesController.TutorialLength, startPart + ObstaclesController.TutorialLength, type));
        }
        else
        {
            occupiedParts.AddRange(ObstaclesController.Instance.PlanObstacles(period, startPart, type));
        }
        // The caller adds this to nextEnvironment, so for Mountains the switch waits for the whole
        // generated sequence.
        return sizeOfTheseBuildings;
    }

    /// <summary>
    /// Switches environment
    /// </summary>
    int SwitchEnvironment()
    {
        int sizeOfEnv = 0;

        // Town always leads to RiseField or Mountains at random, and either of those always leads
        // back to Town.
        switch (currentEnvironment.Type)
        {
            case Environment.EnvironmentType.Town:
                sizeOfEnv = SetEnvironment((Tools.RandomBool
                    ? Environment.EnvironmentType.RiseField
                    : Environment.EnvironmentType.Mountains));
                break;
            default:
                sizeOfEnv = SetEnvironment(Environment.EnvironmentType.Town);
                break;
        }

        // The terrain road shape follows the new environment.
        TerrainController.Instance.straight = currentEnvironment.straightRoad;
        return sizeOfEnv;
    }

    void Update()
    {
    }

    /// <summary>
    /// Delays the next building pair by amount terrain parts.
    /// </summary>
    public static void AddPlaceForNextGeneration(float amount)
    {
        Instance.nextGenerationPart += amount;
    }

    /// <summary>
    /// Gets the size of specified building without the scale
    /// </summary>
    static Vector3 GetBuildingSize(Building building)
    {
        return Tools.GetScaledMeshSize(building.gameObject);
    }

    /// <summary>
    /// Generates buildings on terrain. Should fire only once per terrain part. Defensive programming is used there.
    /// </summary>
    public static void GenerateRoadsideBuildings(Transform parent)
    {
        Instance.generatingCalls++;
        // Example: with nextGenerationPart 12.75, calls 1 to 11 return here and call 12 places
        // buildings with delta 0.75.
        if (Instance.generatingCalls < Mathf.FloorToInt(Instance.nextGenerationPart))
        {
            return;
        }
        float delta = (Instance.nextGenerationPart - Mathf.FloorToInt(Instance.nextGenerationPart));
        // Right is placed before left. Each call updates its own side's last index even if the
        // building is then skipped.
        GenerateBuilding(parent, true, delta);
        GenerateBuilding(parent, false, delta);

        Instance.partsGenerated++;

        // Captured before a possible switch so the step below averages the old and new periods;
        // for example, 8 and 12 give a step of 10.
        float currentPeriod = Instance.currentEnvironment.period;

        if (Instance.partsGenerated >= Instance.nextEnvironment)
        {
            Instance.nextEnvironment += Instance.SwitchEnvironment();
        }

        Instance.nextGenerationPart += (Instance.currentEnvironment.period + currentPeriod) / 2;
        // Records the terrain part index of the latest generation.
        LastBuildingIndex = parent.GetComponent<TerrainPart>().IndexNumber;
    }

    /// <summary>
    /// Generates the mountains buildings sequence
    /// </summary>
    private int GenerateMountainsSequence()
    {
        // Entries are prefab indices into the filtered buildings list. The list starts with one 0,
        // and counter always equals its Count.
        mountainsSequence = new List<int>() { 0 };
        int qtMountinsPrefabs = EnvironmentProperties.Instance.environments.First(environment => environment.Type == Environment.EnvironmentType.Mountains).buildings.Count;

        int counter = 1;
        // Each pass appends a whole cycle, so the result can be longer than lenght; the returned
        // counter is the real length.
        while (counter < currentEnvironment.lenght)
        {
            mountainsSequence.Add(0);
            counter++;

            if (qtMountinsPrefabs < 2)
                continue;

            // Random.Range with ints excludes the upper bound, so these runs are 5 to 14 long.
            int qtTypeOne = UnityEngine.Random.Range(5, 15);
            for (int i = 0; i != qtTypeOne; i++)
            {
                mountainsSequence.Add(1);
                counter++;
            }

            if (qtMountinsPrefabs <= 2)
                continue;

            mountainsSequence.Add(2);
            counter++;

            if (qtMountinsPrefabs < 3)
                continue;
            qtTypeOne = UnityEngine.Random.Range(5, 15);
            // The run is rounded up to an even length, so 7 becomes 8. With fewer than four
            // prefabs the entries alternate 3 and 4; otherwise each entry is 4.
            for (int i = 0; i != (qtTypeOne % 2 == 0 ? qtTypeOne : qtTypeOne + 1); i++)
            {
                mountainsSequence.Add(i % 2 == 0 && qtMountinsPrefabs < 4 ? 3 : 4);
                counter++;
            }

            if (qtMountinsPrefabs < 5)
                continue;

            mountainsSequence.Add(5);
            counter++;

            if (qtMountinsPrefabs < 6)
                continue;
            qtTypeOne = UnityEngine.Random.Range(5, 15);
            for (int i = 0; i != (qtTypeOne % 2 == 0 ? qtTypeOne : qtTypeOne + 1); i++)
            {
                mountainsSequence.Add(i % 2 == 0 && qtMountinsPrefabs < 7 ? 6 : 7);
                counter++;
            }

            if (qtMountinsPrefabs < 8)
                continue;

            mountainsSequence.Add(8);
            counter++;

            // A short run of 1 to 4 ones closes the cycle.
            qtTypeOne = UnityEngine.Random.Range(1, 5);
            for (int i = 0; i != qtTypeOne; i++)
            {
                mountainsSequence.Add(1);
                counter++;
            }
        }
        return counter;
        
    }

    static Building GenerateBuilding(Transform parent, bool right, float delta)
    {
        int index = 0;

        if (
            Instance.currentEnvironment.Type == Environment.EnvironmentType.Town ||
            Instance.currentEnvironment.Type == Environment.EnvironmentType.RiseField)
        {
            do
            {
                // Redraws until the index differs from this side's previous one, unless only one
                // building exists.
                index = UnityEngine.Random.Range(0, Instance.buildings.Count);
            } while (((index == (right ? Instance.lastRightBuilding : Instance.lastLeftBuilding)) && (Instance.buildings.Count > 1)));
        }
        else if (Instance.currentEnvironment.Type == Environment.EnvironmentType.Mountains)
        {
            // Mountains step through mountainsSequence in order, with right and left each keeping
            // their own position.
            index = (right ? Instance.lastRightBuilding : Instance.lastLeftBuilding);
            index++;
        }

        if (right)
        {
            Instance.lastRightBuilding = index;
        }
        else
        {
            Instance.lastLeftBuilding = index;
        }

        // ставим индекс на - нормальный
        int actualBuildingIndex = (
            Instance.currentEnvironment.Type == Environment.EnvironmentType.Mountains 
            ? Instance.mountainsSequence[index] 
            : index);

        if (Instance.currentEnvironment.Type == Environment.EnvironmentType.Mountains)
        {
            Debug.Log(string.Format("Building number: {0}, Instance.mountainsSequence count: {1}, current index: {2}",
                index, Instance.mountainsSequence.Count, actualBuildingIndex));
            Debug.Log(string.Format("Instance.buildings Count: {0}", Instance.buildings.Count));
        }

        Building building = Instance.buildings[actualBuildingIndex];

        // An occupied part range, or a left placement of a noLeft building, returns null and takes
        // nothing from the pool.
        if (Instance.IsOccupied(building, parent.GetComponent<TerrainPart>().IndexNumber))
        {
            return null;
        }

        if (!right && building.noLeft)
        {
            return null;
        }

        // Maps delta from the 0 to 1 range to a z offset from -4 to 4; for example, 0.75 gives 2.
        float autoDelta = (delta * 2.0f - 1) * 4.0f;

        // Left buildings get a negated x, and rotateLeft turns them 180 degrees about y.
        return GenerateBuilding(parent, building,
                                new Vector3((right ? 1 : -1)
                                            * (building.distance >= 0.1f ? building.distance : Instance.currentEnvironment.xDistance),
                                            0,
                                            autoDelta),
                                right || !building.rotateLeft ? Vector3.zero : new Vector3(0, 180, 0)
            );
    }

    static Building GenerateBuilding(Transform parent, Building building, Vector3 localPos, Vector3 rotate)
    {
        // The instance comes from ObjectsPool. Rotation is reset before Rotate so the turn is
        // relative to the parent part rather than added to a previous use.
        Transform obj = ObjectsPool.Push(building.transform);
        obj.parent = parent;
        obj.localRotation = Quaternion.identity;
        obj.localPosition = localPos;
        obj.Rotate(rotate);

        return obj.GetComponent<Building>();
    }
}
