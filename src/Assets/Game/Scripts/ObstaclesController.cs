/*
 * Plans and spawns obstacles, alcohol bottles and powerups along a track of numbered terrain
 * parts. The planning methods build ObstacleRequest lists keyed by part index and append them to
 * the shared requests list. They return the part indices that obstacle lengths cover.
 * GenerateObstacle later takes a terrain part's transform, picks the requests with that part's
 * index, pulls instances from ObjectsPool and initializes them. Awake must run first, since it
 * sets the static Instance and builds the template and frequency objects; Restart must then run
 * before any planning or request call, because it creates requests and noObstaclesParts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObstaclesController : MonoBehaviour
{
    /// <summary>
    /// Template objects gathered in Awake from HidrancesProperties and ItemsProperties; GetObstacle
    /// looks templates up here by type, and Start registers each one with the pool.
    /// </summary>
    public List<Obstacle> obstacles;
    /// <summary>
    /// GenerateObstacle ignores any terrain part whose index is below this value.
    /// </summary>
    public int startAtPart;
    /// <summary>
    /// In survival mode, alcohol spacing is scaled by currentIndex/1000 up to this index and used
    /// at full size after it.
    /// </summary>
    private const int AlcoholSurvivalDecreacingLenght = 1000;
    public List<Obstacle> generatedObstacles;
    private List<int> obstaclesLastIndexes;
    /// <summary>
    /// Pending spawn requests shared by all planning and spawning methods; this stays null until
    /// Restart creates it.
    /// </summary>
    private List<ObstacleRequest> requests;
    public bool generationEnabled = true;

    private List<Obstacle> Obstacles
    {
        get; set;
    }

    /// <summary>
    /// Computed as ceil(1/alcoholFreq); with the default 0.5 this is 2, the same spacing
    /// PlanAlcoholNormal uses between bottles.
    /// </summary>
    public int AlcoholPeriod
    {
        get
        {
            return Mathf.CeilToInt(1/alcoholFreq);
        }
    }

    private List<Obstacle> Powerups
    {
        get; set;
    }

    private Obstacle Wine
    {
        get; set;
    }

    /// <summary>
    /// Drives the gap between planned obstacle slots; its Period is read again after each Change,
    /// so the spacing drifts as the run is planned.
    /// </summary>
    private ChangingFrequency obstaclesFreq;

    private ChangingFrequency doubleStripeFreq;

    /// <summary>
    /// One object to spawn at part IndexNumber. Stripe is the lane from -1 to 1, and is a float
    /// because alcohol lane changes use half-lane values. Height is a vertical placement value, and
    /// InitObj is passed to InitObstacle.
    /// </summary>
    public class ObstacleRequest
    {
        public ObstacleRequest()
        {
        }

        /// <summary>
        /// Copies every property except FreeStripes, so the copy starts with FreeStripes null.
        /// </summary>
        public ObstacleRequest(ObstacleRequest request)
        {
            Type = request.Type;
            IndexNumber = request.IndexNumber;
            InitObj = request.InitObj;
            Stripe = request.Stripe;
            Height = request.Height;
        }

        public Obstacle.ObstacleType Type
        {
            get; set;
        }

        public int IndexNumber
        {
            get; set;
        }

        public object InitObj
        {
            get; set;
        }

        public float Stripe
        {
            get; set;
        }

        public float Height
        {
            get; set;
        }

        public List<int> FreeStripes
        {
            get; set;
        }

        // This method wouldn't be initialized in constructor because of ObjectsController.
        public void Init()
        {
            // Arc types fill FreeStripes with the lane the player can pass through, and a plain
            // Arc gets a random lane from -1 to 1. Other types keep FreeStripes null, which
            // GetAlcoholInfo treats as no lane preference.
            switch (Type)
            {
                case Obstacle.ObstacleType.Arc:
                    FreeStripes = new List<int>() { UnityEngine.Random.Range(-1, 2)};
                    break;
                case Obstacle.ObstacleType.ArcMiddle:
                    FreeStripes = new List<int>() { 0 };
                    break;
                case Obstacle.ObstacleType.ArcLeft:
                    FreeStripes = new List<int>() { -1 };
                    break;
                case Obstacle.ObstacleType.ArcRight:
                    FreeStripes = new List<int>() { 1 };
                    break;
            }
        }

        public override string ToString()
        {
            return String.Format("ObstacleRequest. Type: {0}. Index: {1}. Stripe: {2}. Height: {3}. InitObj: {4}.", Type, IndexNumber, Stripe, Height, InitObj);
        }
    }

    private int wineSeriesLenght = 20;
    private int noWineSeriesLenght = 10;

    private int allStripesSeriesLenght = 5;
    private int oneStripeSeriesLenght = 5;

    /// <summary>
    /// A value multiplied by ChangeCoefficient on each Change and clamped to [Min, Max]. Reset
    /// returns it to the value last assigned through Frequency. Min, Max and ChangeCoefficient can
    /// only be read inside this class.
    /// </summary>
    public class ChangingFrequency
    {
        private float initialFrequency;

        public ChangingFrequency()
        {
        }

        private float frequency;

        public float Min
        {
            private get; set;
        }

        public float Max
        {
            private get; set; 
        }

        public float ChangeCoefficient
        {
            private get; set; 
        }

        public void Change()
        {
            // Max is applied before Min, so if Min were set above Max the result would end at Min.
            frequency *= ChangeCoefficient;
            if (frequency > Max)
                frequency = Max;
            if (frequency < Min)
                frequency = Min;
        }

        public float Frequency
        {
            get { return frequency; }
            // Assigning also records the value that Reset later restores, so Change never affects
            // the restore point.
            set { frequency = value; initialFrequency = frequency; }
        }

        public int Period
        {
            get
            {
                // The period is the part count between events. For example, a frequency of 0.3
                // gives ceil(3.33) = 4.
                return Mathf.CeilToInt(1 / this.Frequency);
            }
        }

        public void Reset()
        {
            frequency = initialFrequency;
        }
    }

    private List<Obstacle> oneStripeObstacles;
    private List<Obstacle> allStripeObstacles;

    private float alcoholFreq = 0.5f;
    private float powerupsFreq = 0.005f;

    /// <summary>
    /// Part indices of the ten tutorial requests, in the same order as the list built in
    /// PlanTutorialObstacles.
    /// </summary>
    private static readonly int[] TutorialObstaclePositionsConst = new int[] { 50, 70, 90, 110, 160, 175, 190, 232, 250, 260};

    public static ObstaclesController Instance
    {
        get; private set; 
    }
    
    public const int TutorialLength = 330; // tutorial = 330 parts.
    /// <summary>
    /// Parts marked by RemoveObstacleRequests(startAt, count); PlanObstacles plans no obstacle at
    /// these indices, and only Restart clears them.
    /// </summary>
    private List<int> noObstaclesParts;

    private int obstaclesGenerated = 0;

    public int[] tutorialObstaclePositions;

    /// <summary>
    /// Searches only the pending requests of the given type, and returns null when none lies within
    /// dist parts.
    /// </summary>
    public static ObstacleRequest NearestObstacleOfType(Obstacle.ObstacleType type, int index, int dist)
    {
        return NearestObstacle(Instance.requests.Where(request => request.Type == type).ToList(), index, dist);
    }

    /// <summary>
    /// Returns an exact index match at once; otherwise it returns the closest request within dist.
    /// Ties keep the earlier one because the comparison is strict. Example: index 100, dist 5,
    /// requests at 97, 103 and 106. 106 is skipped, 97 is taken first, 103 is not closer, so 97 is
    /// returned. An empty list or no request in range gives null.
    /// </summary>
    private static ObstacleRequest NearestObstacle(ICollection<ObstacleRequest> reqs, int index, int dist)
    {
        if (reqs.Count == 0)
            return null;
        ObstacleRequest nearest = null;
        foreach (var req in reqs)
        {
            if (Mathf.Abs(req.IndexNumber - index) > dist)
                continue;
            if (req.IndexNumber - index == 0)
                return req;
            if (nearest == null)
            { 
                nearest = req;
            }
            else if (Mathf.Abs(req.IndexNumber - index) < Mathf.Abs(nearest.IndexNumber - index))
            {
                nearest = req;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Returns the first template with that type, or null when there is none.
    /// </summary>
    private static Obstacle GetObstacle(Obstacle.ObstacleType type)
    {
        return Instance.obstacles.FirstOrDefault(obstacle => obstacle.Type == type);
    }

    /// <summary>
    /// Keeps only the templates whose environmentTypes list contains the given environment.
    /// </summary>
    private List<Obstacle> GetObstaclesForEnvironment(List<Obstacle> obstacles, BuildingsController.Environment.EnvironmentType environment)
    {
        return obstacles.Where(obstacle => obstacle.environmentTypes.Exists(type => type == environment)).ToList();
    }

    /// <summary>
    /// Plans the fixed tutorial sequence: four arcs with their free lanes set directly, then
    /// bridges, lantern arcs and dragon fire. It returns the parts each obstacle's length covers.
    /// </summary>
    public List<int> PlanTutorialObstacles()
    {
        tutorialObstaclePositions = TutorialObstaclePositionsConst;
        var obstaclesReq = new List<ObstacleRequest>()
        {
            new ObstacleRequest (){Type = Obstacle.ObstacleType.ArcLeft, IndexNumber = tutorialObstaclePositions[0],
                FreeStripes = new List<int>{-1}},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.ArcMiddle, IndexNumber = tutorialObstaclePositions[1],
                FreeStripes = new List<int>{0}},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.ArcRight, IndexNumber = tutorialObstaclePositions[2],
                FreeStripes = new List<int>{1}},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.ArcMiddle, IndexNumber = tutorialObstaclePositions[3],
                FreeStripes = new List<int>{0}},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.Bridge, IndexNumber = tutorialObstaclePositions[4]},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.Bridge, IndexNumber = tutorialObstaclePositions[5]},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.Bridge, IndexNumber = tutorialObstaclePositions[6]},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.ArcLanterns, IndexNumber = tutorialObstaclePositions[7]},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.DragonsFire, IndexNumber = tutorialObstaclePositions[8]},
            new ObstacleRequest (){Type = Obstacle.ObstacleType.DragonsFire, IndexNumber = tutorialObstaclePositions[9]}
        };




        var res = new List<int>();

        // Obstacles processing.
        foreach (var req in obstaclesReq)
        {
            var obst = GetObstacle(req.Type);
            // Each part is 4 length units. A length of 12 gives 3, so parts index-3 through
            // index+3 (seven parts) are reported. Any length from 0.001 up to 4 reports only the
            // index itself.
            var lenghtInParts = Mathf.FloorToInt(obst.lenght/4);
            if (obst.lenght < 0.001f)
                continue;

            for (var i = -lenghtInParts; i != lenghtInParts + 1; i++)
            {
                res.Add(req.IndexNumber + i);
            }
        }
        // Requires Restart to have created requests.
        requests.AddRange(obstaclesReq);
        return res;
    }

    /// <summary>
    /// Plans count parts starting at startAt. Obstacle slots come every obstaclesFreq.Period parts
    /// and alternate between series of all-lane and one-lane obstacles. Alcohol and powerups are
    /// then planned around those obstacles. Every request is appended to requests, but covered
    /// parts are returned only in the RiseField environment.
    /// </summary>
    public List<int> PlanObstacles(int count, int startAt, BuildingsController.Environment.EnvironmentType environment)
    {
        var obstaclesReq = new List<ObstacleRequest>();
        var res = new List<int>();
        var oneStripeSeries = 0;
        var oneStripe = false;

        // The first slot is one period in, not at part 0.
        var nextObstacle = obstaclesFreq.Period;
        for (int i = 0; i != count; i++)
        {
            if (i != nextObstacle)
                continue;

            // Both frequencies change at every slot reached, including slots that later plan no
            // obstacle.
            obstaclesFreq.Change();
            doubleStripeFreq.Change();

            // The counter is checked before it is incremented, so with both lengths at 5 each
            // series holds six slots. When a one-lane series ends, that slot stays empty and the
            // next slot is pushed 20 parts ahead, leaving a gap before the all-lane series.
            if ((!oneStripe && oneStripeSeries >= allStripesSeriesLenght + 1) ||
                (oneStripe && oneStripeSeries >= oneStripeSeriesLenght + 1))
            {
                oneStripe = !oneStripe;
                oneStripeSeries = 0;
                if (!oneStripe)
                {
                    nextObstacle = i + 20;
                    continue;
                }
            }
            // Read after Change, so the next gap uses the updated frequency.
            nextObstacle += obstaclesFreq.Period;
            oneStripeSeries++;




            // A blocked part still uses up its slot and its place in the series count.
            if (noObstaclesParts.Contains(i + startAt))
                // This part hasn't to be generated with an obstacle
                continue;

            var obstacleCandidates = GetObstaclesForEnvironment(oneStripe ? oneStripeObstacles : allStripeObstacles, environment);

            var frequencies = obstacleCandidates.Select(obstacle => obstacle.Frequency).ToArray();
            // The returned index selects the template among the candidates, using the candidates'
            // Frequency values as input.
            var generated = Tools.IntFromProbabilities(frequencies);
            var obstacle = obstacleCandidates[generated];
            // One-lane obstacles get a random lane from -1 to 1, because the int upper bound of
            // Random.Range is exclusive; all-lane obstacles are centred at 0.
            var obstacleStripe = obstacle.Width == Obstacle.ObstacleWidth.OneStripe ? UnityEngine.Random.Range(-1, 2) : 0;
            // Character-level obstacles take the person's stationary height; the others take the
            // terrain's height.
            var obstacleHeight = obstacle.Position == Obstacle.ObstaclePosition.CharacterLevel? PersonController.Instance.StationaryPosition.y : TerrainController.Instance.transform.position.y;



            // Dragon requests are placed 20 parts further ahead and carry their lane as InitObj, a
            // boxed int. The covered-part range below still uses the unshifted index.
            var req = new ObstacleRequest()
            {
                IndexNumber = i + startAt + (obstacle.Type == Obstacle.ObstacleType.Dragon?20:0),
                Type = obstacle.Type,
                Stripe = obstacleStripe,
                Height = obstacleHeight,
                InitObj = (obstacle.Type == Obstacle.ObstacleType.Dragon) ? (object)obstacleStripe : null,
            };
            // Fills FreeStripes for arc types, so that bottles planned later can be put in the
            // open lane.
            req.Init();
            obstaclesReq.Add(req);

            // In a one-lane series, a second copy goes in another lane when the double-lane
            // frequency is at least 0.1 and not below a random roll from 0 to 1. Example: the
            // original is in lane 1, so the copy goes in lane -1 or 0.
            if (oneStripe && doubleStripeFreq.Frequency >= 0.1f && doubleStripeFreq.Frequency >= UnityEngine.Random.value)
            {
                var doubleStripesReq = new ObstacleRequest(req);
                var freeStripes = new List<int> { -1, 0, 1 };
                freeStripes.Remove(Mathf.RoundToInt(req.Stripe));
                doubleStripesReq.Stripe = freeStripes[UnityEngine.Random.Range(0, freeStripes.Count)];
                obstaclesReq.Add(doubleStripesReq);

            }
            // Only the RiseField environment reports covered parts to the caller.
            if (obstacle.lenght > 0.001f && environment == BuildingsController.Environment.EnvironmentType.RiseField)
            {
                var lenghtInParts = Mathf.FloorToInt(obstacle.lenght/4);

                for (var j = -lenghtInParts; j != lenghtInParts + 1; j++)
                {
                    res.Add(i + startAt + j);
                }
            }
        }

        // Alcohol is planned after obstacles because it reads obstaclesReq to choose lanes and
        // heights near obstacles.
        var alcoholReq = GameController.IsSurvival ? PlanAlcoholSurvival(count, startAt, obstaclesReq) : PlanAlcoholNormal(count, startAt, obstaclesReq);
        // With powerupsFreq 0.005 the period is 200, so powerups fall at i = 199, 399 and so on.
        var powerupPeriod = Mathf.CeilToInt(1 / powerupsFreq);
        var powerupsReq = new List<ObstacleRequest>();
        for (int i = 0; i != count; i++)
        {
            if ((i + 1)%powerupPeriod != 0)
                continue;
            var pUpFrequencies = Powerups.Select(pUp => pUp.Frequency).ToArray();
            var pwerUpGenIndex = Tools.IntFromProbabilities(pUpFrequencies);
            var pwrUp = Powerups[pwerUpGenIndex];

            // When an obstacle is within 5 parts, the powerup moves to 5 parts before it. Example:
            // part 1199 with an obstacle at 1202 gives a powerup at 1197.
            var nearestObstacle = NearestObstacle(obstaclesReq, i + startAt, 5);
            var powerupX = nearestObstacle == null? i + startAt : nearestObstacle.IndexNumber - 5;
            var nearestAlco = NearestObstacle(alcoholReq, powerupX, 2);
            int powerupStripe;
            // Re-rolls until the lane differs from any bottle within 2 parts; only one lane is
            // excluded, so the loop ends.
            do powerupStripe = UnityEngine.Random.Range(-1, 2);
            while (nearestAlco != null && Mathf.RoundToInt(powerupStripe) == Mathf.RoundToInt(nearestAlco.Stripe));

            // Height is 1 only when a random bool is true and the person is not in fly mode;
            // otherwise it is -1.
            powerupsReq.Add(new ObstacleRequest()
            { 
                Type = pwrUp.Type,
                IndexNumber = powerupX,
                Stripe = powerupStripe,
                Height = Tools.RandomBool && !PersonController.Instance.IsFlyMode ? 1 : -1
            });
        }
        // GenerateObstacle spawns a part's requests in list order, so obstacles come before
        // alcohol and alcohol comes before powerups.
        var oReq = new List<ObstacleRequest>();
        oReq.AddRange(obstaclesReq);
        oReq.AddRange(alcoholReq);
        oReq.AddRange(powerupsReq);
        requests.AddRange(oReq);
        return res;
    }

    /// <summary>
    /// Finds the speed at the time the person reaches z = currentIndex * 8. The base period is
    /// speed * 20 / alcoholDecSpeed / 8. Below index 1000 the lower value given to Tools.RandomExp
    /// is scaled down; at index 500 it is half the period. The floored result is added to
    /// currentIndex.
    /// </summary>
    private int GetNextAlcoholSurvivalIndex(int currentIndex)
    {
        var currentSpeed = PersonController.Instance.SpeedAtTime(
                PersonController.Instance.TimeAtZ(currentIndex * 4 * 2 /* 2 parts in this case */));
        var period = currentSpeed * 20 /* additional time for infimity stars and other powerups */
                                            / PersonController.Instance.alcoholDecSpeed / 8;
        var actualPeriod = currentIndex > AlcoholSurvivalDecreacingLenght? period : period*(currentIndex/(float)AlcoholSurvivalDecreacingLenght); 
        return currentIndex + Mathf.FloorToInt(Tools.RandomExp(2, actualPeriod, period));
    }

    /// <summary>
    /// Places a survival-mode bottle at each scheduled index inside the range. The lane comes from
    /// a nearby obstacle's free lanes or is random. No previous bottles or period are passed, so an
    /// up-or-down obstacle picks its side at random.
    /// </summary>
    private List<ObstacleRequest> PlanAlcoholSurvival(int count, int startAt, List<ObstacleRequest> obstaclesReq)
    {
        var res = new List<ObstacleRequest>();

        // The schedule starts again from startAt on every planning call, so the first bottle comes
        // after startAt.
        var nextIndex = GetNextAlcoholSurvivalIndex(startAt);


        for (int i = 0; i != count; i++)
        {
            if (i + startAt != nextIndex)
                continue;

            nextIndex = GetNextAlcoholSurvivalIndex(nextIndex);


            var alcoholInfo = GetAlcoholInfo(i + startAt, obstaclesReq, null, null);
            res.Add(
                new ObstacleRequest()
                {
                    IndexNumber = i + startAt,
                    Type = Obstacle.ObstacleType.Alcohol,
                    Stripe = alcoholInfo.StripeSet ? alcoholInfo.Stripe : UnityEngine.Random.Range(-1, 2),
                    Height = alcoholInfo.Height
                }
            );
        }
        return res;
    }

    /// <summary>
    /// Alternates wine series, where a bottle is placed every period parts, with empty series.
    /// Lanes shift at scheduled points or follow a nearby obstacle's free lane. Earlier bottles are
    /// rewritten to half-lane values so that lane changes ramp smoothly.
    /// </summary>
    private List<ObstacleRequest> PlanAlcoholNormal(int count, int startAt, List<ObstacleRequest> obstaclesReq)
    {
        int noWineSeries = 0;
        var isSeriesOfWine = true;
        var currentStripe = UnityEngine.Random.Range(-1, 2);
        var nextWineSeries = 0;
        var res = new List<ObstacleRequest>();

        var period = Mathf.CeilToInt(1 / alcoholFreq);

        for (int i = 0; i != count; i++)
        {
            // noWineSeries only advances on parts off the period grid. With period 2, a wine
            // series spans about 40 parts (about 20 bottles) and an empty series about 20 parts.
            if ((!isSeriesOfWine && noWineSeries >= noWineSeriesLenght) ||
                (isSeriesOfWine && noWineSeries >= wineSeriesLenght))
            {
                isSeriesOfWine = !isSeriesOfWine;
                noWineSeries = 0;
                nextWineSeries = 0;
            }
            else if (i % period != 0)
            {
                noWineSeries++;
            }

            // The grid is relative to the loop counter i, not to the absolute part index.
            if (!isSeriesOfWine || i % period != 0)
            {
                continue;
            }

            var alcoholInfo = GetAlcoholInfo(i + startAt, obstaclesReq, res, period);

            // A lane change is due when the counter reaches nextWineSeries; since both reset to 0
            // on a switch, the first bottle of a series is a change point.
            var isCurrentSeries = noWineSeries == nextWineSeries;
            var currentOldStripe = 0;
            if (alcoholInfo.StripeSet || isCurrentSeries)
            {
                if (alcoholInfo.StripeSet)
                {
                    if (currentStripe != alcoholInfo.Stripe)
                    {
                        // The ramp length depends on both lanes. From -1 to 1 it gives 4, so up to
                        // three earlier bottles are rewritten as -0.5, 0 and 0.5 before the new
                        // bottle in lane 1.
                        var turnCount =
                            Mathf.Abs(alcoholInfo.Stripe)*2 +
                            Mathf.Abs(currentStripe*2);
                        for (var j = 0; j != turnCount - 1; j++)
                        {
                            // j = 0 needs one earlier bottle; later steps compare two adjacent
                            // bottles and so need j + 2.
                            if (res.Count < (j == 0 ? 1 : j + 2))
                                break;
                            // The ramp stops at the first bottle that is not exactly one period
                            // from the next one, so it never crosses a gap.
                            if (j == 0 &&
                                Mathf.Abs(res[res.Count - j - 1].IndexNumber - (i + startAt)) != period)
                                break;
                            if (j != 0 &&
                                Mathf.Abs(res[res.Count - j - 1].IndexNumber - res[res.Count - j - 2].IndexNumber) != period)
                                break;
                            res[res.Count - j - 1].Stripe = alcoholInfo.Stripe +
                                                            ((currentStripe > alcoholInfo.Stripe ? 1 : -1)*((j + 1)/2f));
                        }
                        currentStripe = alcoholInfo.Stripe;
                    }
                }
                else if (isCurrentSeries)
                {
                    // A scheduled shift moves an edge lane inward and moves the middle lane left
                    // or right at random; the old lane is kept for the midpoint step below.
                    currentOldStripe = currentStripe;
                    if (currentStripe == -1)
                    {
                        currentStripe++;
                    }
                    else if (currentStripe == 1)
                    {
                        currentStripe--;
                    }
                    else
                    {
                        currentStripe += Tools.RandomBool ? 1 : -1; 
                    }
                }
                // Schedules the next shift after a further number of off-grid parts, drawn from
                // Tools.RandomExp and rounded up. This also runs after a lane forced by an
                // obstacle.
                nextWineSeries = noWineSeries + Mathf.CeilToInt(Tools.RandomExp(2, 2, 7.5f));
            }
            // At a change point, an adjacent previous bottle moves to the midpoint of the new lane
            // and currentOldStripe (the lane before a scheduled shift, otherwise 0). Example: from
            // 0 to 1 it moves to 0.5.
            if( isCurrentSeries && res.Count > 0 && Mathf.Abs(res[res.Count -1].IndexNumber - (i + startAt)) == period)
            {
                res[res.Count - 1].Stripe = (currentStripe + currentOldStripe)/2f;
            }

            res.Add(
                new ObstacleRequest()
                {
                    IndexNumber = i + startAt,
                    Type = Obstacle.ObstacleType.Alcohol,
                    Stripe = currentStripe,
                    Height = alcoholInfo.Height
                }
                );
        }
        return res;
    }

    /// <summary>
    /// The result of GetAlcoholInfo. StripeSet tells whether Stripe came from a nearby obstacle's
    /// free lanes.
    /// </summary>
    private class AlcoholBottleInfo
    {
        public AlcoholBottleInfo()
        {
        }

        public float Height
        {
            get; set;
        }

        public int Stripe
        {
            get; set;
        }

        public bool StripeSet { get; set; }
    }

    /// <summary>
    /// Uses the nearest obstacle request within 5 parts. Its free lanes give the lane. Its AvoidWay
    /// gives the height sign: Up is positive, Down is negative, and UpDown follows the previous
    /// bottle or is random. The height's size is (5 - dist)/5: 1 at distance 0, 0.4 at 3 and 0 at
    /// 5. Any other AvoidWay leaves the height at 0.
    /// </summary>
    private AlcoholBottleInfo GetAlcoholInfo(int currentIndex, List<ObstacleRequest> obstaclesReq, List<ObstacleRequest> alcoReq, int? alcoholPeriod)
    {
        var nearestObstacle = NearestObstacle(obstaclesReq, currentIndex, 5); 
        var nearestObstacleType = nearestObstacle != null ? GetObstacle(nearestObstacle.Type) : null;
        var nearestObstacleDist = nearestObstacle != null ? Mathf.Abs(nearestObstacle.IndexNumber - currentIndex) : 0;
        var wineHeight = 0f;
        var wineStripe = 0;
        bool stripeSet;
        if (nearestObstacle != null && nearestObstacle.FreeStripes != null && nearestObstacle.FreeStripes.Count > 0)
        {
            wineStripe = nearestObstacle.FreeStripes[UnityEngine.Random.Range(0, nearestObstacle.FreeStripes.Count)];
            stripeSet = true;
        }
        else
        {
            stripeSet = false;
        }

        if (nearestObstacleType != null)
        {
            if (nearestObstacleType.AvoidWay == Obstacle.ObstacleAvoidWay.Up || nearestObstacleType.AvoidWay == Obstacle.ObstacleAvoidWay.Down || nearestObstacleType.AvoidWay == Obstacle.ObstacleAvoidWay.UpDown)
            {
                int sign = 0;
                if (nearestObstacleType.AvoidWay == Obstacle.ObstacleAvoidWay.Up)
                    sign = 1;
                else if (nearestObstacleType.AvoidWay == Obstacle.ObstacleAvoidWay.Down)
                    sign = -1;
                else if(alcoholPeriod.HasValue)
                {
                    // Only PlanAlcoholNormal passes a period, and it passes it together with its
                    // bottle list, so alcoReq is set here. Using the previous bottle's sign keeps
                    // neighbouring bottles on the same side.
                    var prevAlco = NearestObstacle(alcoReq, currentIndex, alcoholPeriod.Value + 1);
                    if (prevAlco != null && Mathf.Abs(prevAlco.Height) > 0.0001f)
                    {
                        sign = (prevAlco.Height > 0) ? 1 : -1;
                    }
                    else
                    {
                        sign = (Tools.RandomBool) ? 1 : -1;
                    }
                }
                else
                {
                    sign = Tools.RandomBool ? 1 : -1;
                }
                wineHeight = (5 - nearestObstacleDist) / 5f * sign;
            }
        }
        return new AlcoholBottleInfo() { Height = wineHeight, Stripe = wineStripe, StripeSet = stripeSet };
    }

    /// <summary>
    /// Calls InitObstacle(null) again on every spawned alcohol instance still being tracked.
    /// </summary>
    public static void ReinitBottles()
    {
        var alco = Instance.generatedObstacles.Where(obstacle => obstacle.Type == Obstacle.ObstacleType.Alcohol).ToList();
        foreach (var a in alco)
        {
            a.InitObstacle(null);
        }
    }

    /// <summary>
    /// Sets Instance and splits the templates into obstacles, powerups, wine, and one-lane and
    /// all-lane lists. In survival mode only GoldenStaff and Claw count as powerups. First throws
    /// if there is no alcohol template.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        obstacles = new List<Obstacle>();
        obstacles.AddRange(HidrancesProperties.Instance.obstacles);
        obstacles.AddRange(ItemsProperties.Instance.obstacles);
        Obstacles = obstacles.Where(obstacle => Obstacle.IsObstacle(obstacle.gameObject)).ToList();
        Powerups = obstacles.Where(obstacle => !GameController.IsSurvival? Obstacle.IsPowerUp(obstacle.gameObject) : obstacle.Type == Obstacle.ObstacleType.GoldenStaff || obstacle.Type == Obstacle.ObstacleType.Claw).ToList();
        Wine = obstacles.Where(obstacle => Obstacle.IsAlcohol(obstacle.gameObject)).First();
        oneStripeObstacles = Obstacles.Where(obstacle => obstacle.Width == Obstacle.ObstacleWidth.OneStripe).ToList();
        allStripeObstacles = Obstacles.Where(obstacle => obstacle.Width == Obstacle.ObstacleWidth.AllStripes).ToList();
        // Values are set through the Frequency setter, so Reset returns to these configured
        // values.
        obstaclesFreq = new ChangingFrequency()
        {
            Frequency = SpeedProperties.Instance.obstaclesFreqFrequence,
            Min = SpeedProperties.Instance.obstaclesFreqMin,
            Max = SpeedProperties.Instance.obstaclesFreqMax,
            ChangeCoefficient = SpeedProperties.Instance.obstaclesFreqChangeCoefficient
        };
        doubleStripeFreq = new ChangingFrequency()
        {
            Frequency = SpeedProperties.Instance.doubleStripeFreqFrequence,
            Min = SpeedProperties.Instance.doubleStripeFreqMin,
            Max = SpeedProperties.Instance.doubleStripeFreqMax,
            ChangeCoefficient = SpeedProperties.Instance.doubleStripeFreqChangeCoefficient
        };
    }

    /// <summary>
    /// Pre-registers each template with the pool: 100 copies for alcohol and 15 for every other
    /// type.
    /// </summary>
    private void Start()
    {
        foreach (var obstacle in obstacles)
        {
            ObjectsPool.Instance.AddPoolElement(new ObjectsPool.PoolElement()
            {
                obj = obstacle.transform,
                count = obstacle.Type == Obstacle.ObstacleType.Alcohol ? 100 : 15
            });
        }
    }

    /// <summary>
    /// Resets per-run state and rebuilds Powerups, because the survival flag can differ between
    /// runs.
    /// </summary>
    public void Restart()
    {
        Powerups = obstacles.Where(obstacle => !GameController.IsSurvival ? Obstacle.IsPowerUp(obstacle.gameObject) : obstacle.Type == Obstacle.ObstacleType.GoldenStaff || obstacle.Type == Obstacle.ObstacleType.Claw).ToList();
        requests = new List<ObstacleRequest>();
        obstaclesGenerated = 0;
        generatedObstacles = new List<Obstacle>();
        obstaclesLastIndexes = new List<int>();
        noObstaclesParts = new List<int>();

        for (int i = 0; i != obstacles.Count; i++)
        {
            obstaclesLastIndexes.Add(-1);
        }
        obstaclesFreq.Reset();
        doubleStripeFreq.Reset();
    }

    /// <summary>
    /// Each frame, stops tracking obstacles whose terrain part has gone.
    /// </summary>
    private void Update()
    {
        UpdatedDestroyedObstacles();
    }

    /// <summary>
    /// Converts the distance speed * time into parts of 4 units. Example: index 100, speed 20, time
    /// 3 gives 60/4 = 15, so part 115.
    /// </summary>
    public static void AddObstacleRequest(Obstacle.ObstacleType type, object initObject, int currentIndex, float speed, float time)
    {
        var obstacleIndex = currentIndex + Mathf.RoundToInt((speed * time)/4);
        AddObstacleRequest(type, initObject, obstacleIndex);
    }

    /// <summary>
    /// Stripe and Height keep their default of 0, and FreeStripes stays null.
    /// </summary>
    public static void AddObstacleRequest(Obstacle.ObstacleType type, object initObject, int index)
    {
        Instance.requests.Add(
            new ObstacleRequest()
            {
                Type = type,
                IndexNumber = index,
                InitObj = initObject,
            }
        );
    }

    /// <summary>
    /// Removes only obstacle-type requests in [startAt, startAt + count), frees those parts in
    /// BuildingsController and marks them so later planning skips them. Marking the same part twice
    /// adds it twice.
    /// </summary>
    public static void RemoveObstacleRequests(int startAt, int count)
    {
        var toRemove = Instance.requests.Where(request => Obstacle.IsObstacleType(request.Type) && request.IndexNumber >= startAt && request.IndexNumber < startAt + count).ToList();

        foreach (var req in toRemove)
        {
            Instance.requests.Remove(req);
        }
        BuildingsController.RemoveOccupiedParts(startAt, count);
        for (int i = 0; i != count; i++)
        {
            Instance.noObstaclesParts.Add(i + startAt);
        }
    }

    /// <summary>
    /// Deactivates only the spawned instances that IsObstacle accepts; bottles and powerups stay
    /// visible if it rejects them.
    /// </summary>
    public static void HideCurrentObstacles()
    {
        foreach (var obstacle in Instance.generatedObstacles)
        {
            if (Obstacle.IsObstacle(obstacle.gameObject))
                obstacle.gameObject.SetActiveRecursively(false);
        }
    }

    // Check for obstacles in the destroyed parts.
    private void UpdatedDestroyedObstacles()
    {
        // An obstacle whose parent no longer has a TerrainPart is treated as destroyed. ToList
        // takes a snapshot, so removal does not alter the sequence being enumerated.
        IEnumerable<Obstacle> destroyed = generatedObstacles.Where(obst => obst.transform.parent.GetComponent<TerrainPart>() == null).ToList();
        foreach (var d in destroyed)
        {
            generatedObstacles.Remove(d);
        }
    }

    /// <summary>
    /// Walks generatedObstacles and keeps the latest matching instance in last. currLastIndex is
    /// copied from last at the top of each pass, and -1 is returned when nothing matched.
    /// </summary>
    private static int GetLastObstacleIndex(Obstacle.ObstacleType type)
    {
        Obstacle last = null;
        var currLastIndex = -1;
        foreach (var obstacle in Instance.generatedObstacles)
        {
            if (last != null)
            {
                currLastIndex = last.IndexNumber;
            }
            if (obstacle.Type == type && obstacle.IndexNumber > currLastIndex)
                last = obstacle;
        }
        return currLastIndex;
    }

    /// <summary>
    /// Collects every pending request at exactly this index, in list order.
    /// </summary>
    private static List<ObstacleRequest> GetObstacleRequest(int currIndex)
    {
        var requests = new List<ObstacleRequest>();
        for (int i = 0; i != Instance.requests.Count; i++)
        {
            if (Instance.requests[i].IndexNumber != currIndex)
                continue;
            requests.Add(Instance.requests[i]);
        }
        return requests;
    }

    /// <summary>
    /// Removes every pending request at this index, whatever its type.
    /// </summary>
    public static void RemoveObstacleRequests(int currIndex)
    {
        var requests = GetObstacleRequest(currIndex);

        foreach (var req in requests)
        {
            Instance.requests.Remove(req);
        }

    }

    private static bool ObstacleRequested(Obstacle.ObstacleType type)
    {
        return Instance.requests.Any(request => request.Type == type);
    }

    /// <summary>
    /// Drops pending requests whose index is below the given part.
    /// </summary>
    private static void RemoveOlderRequests(int index)
    {
        var toRemove = Instance.requests.Where(request => request.IndexNumber < index).ToList();
        foreach (var req in toRemove)
        {
            Instance.requests.Remove(req);
        }
    }

    /// <summary>
    /// Spawns the requests for the given terrain part, which must carry a TerrainPart. The requests
    /// stay in the list after spawning. Powerups are skipped while the person already has a powerup
    /// active.
    /// </summary>
    public static void GenerateObstacle(Transform parent)
    {
        if (!Instance.generationEnabled)
            return;

        var index = parent.GetComponent<TerrainPart>().IndexNumber;

        if (index < Instance.startAtPart)
            return;

        var obsReqs = GetObstacleRequest(index);
        foreach (var objectReq in obsReqs)
        {
            if (Obstacle.IsPowerUpType(objectReq.Type) && PersonController.Instance.IsPowerUp())
                continue;

            var obstTemplate = GetObstacle(objectReq.Type);
            // Takes a pooled copy of the template and parents it to the terrain part, so
            // UpdatedDestroyedObstacles can tell when the part is gone.
            var obstacle = ObjectsPool.Push(obstTemplate.transform).GetComponent<Obstacle>();
            obstacle.transform.parent = parent;


            // Placement is copied from the request before InitObstacle runs, so it is already in
            // place during initialization.
            obstacle.Height = objectReq.Height;
            obstacle.Stripe = objectReq.Stripe;
            obstacle.FreeStripes = objectReq.FreeStripes;

            obstacle.InitObstacle(objectReq.InitObj);

            Instance.generatedObstacles.Add(obstacle);
            Instance.obstaclesGenerated++;
        }
    }

    private void OnGUI()
    {
    }


}
