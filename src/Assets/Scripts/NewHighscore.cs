using UnityEngine;

/// <summary>
/// Slides a "new highscore" texture in from the left, holds it, then slides it out to the right. It
/// fires once per run until the score drops under minHighscore again.
/// </summary>
public class NewHighscore : MonoBehaviour {

    public static NewHighscore Instance;
    public bool showHighscore = true;

    private const float showTime = 1.5f;        //чем больше - тем дольше показывается (без учета времени перемещения)
    private const float flyTime = 1;            //чем больше - тем медленнее переносится (без учета времени показывания)
    private const int minHighscore = 1000;        //минимальный счет для отображения new highscore

    private const float startX = -1;            //отступ от левого края экрана, с которого начинается надпись (в процентах)
    private const float finishX = 1.7f;           //отступ от левого края экрана, на который завершается перемещение справа (в процентах)
    private float messageX = 0.25f;       //примерно по середине экрана. старт и финиш - за его пределами
    private bool started;
    private float currentX;                     //отступ от левого края экрана в текущий момент
    private float currentAlpha;                 //альфа в данный момент
    private float startTime;
    private float screenMultiplier;

    public AudioClip highscoreSound;


	// Use this for initialization
    void Awake()
    {
        Instance = this;
    }
	void Start ()
    {
        highscoreSound = SoundsProperties.Instance.highscoreSound;
        // 910 px is the reference height. For example, a 1820 px screen doubles messageX to 0.5.
        screenMultiplier = ((float)Screen.height) / 910;
        messageX *= screenMultiplier;
        started = false;
	}
	
	// Update is called once per frame
	void Update () {
        // A score under 1000, as at the start of a new run, re-arms the message.
        if (StatsController.Instance.Score < minHighscore)
        {
            showHighscore = true;
        }
        if (PersonController.stopped)
        {
            this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, 0);
        }

        if (!PersonController.stopped && !GameController.IsPaused)
        {
            //если достигли рекорда
            if (StatsController.Instance.Score > StatsController.Instance.HighestScore && showHighscore && !started && (StatsController.Instance.Score > minHighscore))
            {
                started = true;
                transform.position = new Vector3(startX, transform.position.y, transform.position.z);
                currentX = transform.position.x;
                currentAlpha = 0;
                startTime = Time.time;
                AudioController.PlaySound(highscoreSound);
            }

            if (started)
            {
                //выезд до середины
                if (Time.time <= startTime + flyTime)
                {
                    currentX = Mathf.Lerp(startX, messageX, (Time.time - startTime) / flyTime);
                    // The alpha lerp starts at -2, so it stays at or below 0 for the first two
                    // thirds of flyTime. It then fades in over the last third, reaching 0 at about
                    // 0.67 s.
                    currentAlpha = Mathf.Lerp(-2, 1, (Time.time - startTime) / flyTime);
                }

                //выезд с середины вправо
                if (Time.time > startTime + flyTime + showTime)
                {
                    currentX = Mathf.Lerp(messageX, finishX, (Time.time - startTime - flyTime - showTime) / flyTime);
                    currentAlpha = Mathf.Lerp(1, -2, (Time.time - startTime - flyTime - showTime) / flyTime);
                }

                transform.position = new Vector3(currentX, transform.position.y, transform.position.z);
                this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, currentAlpha);

                //закончили показывать эту надпись
                if (Time.time > startTime + flyTime + showTime + flyTime)
                {
                    started = false;
                    showHighscore = false;
                }
            }
        }
        else
        {
            this.guiTexture.color = new Color(this.guiTexture.color.r, this.guiTexture.color.g, this.guiTexture.color.b, 0);
        }

	}
}
