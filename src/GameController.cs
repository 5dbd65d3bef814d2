/*
 * Runs one level session at a time. Awake takes the level number and sandbox flag from the menu
 * objects, Start caches the camera and loads the level, and Restart spawns the player. LoadLevel
 * must run before Restart, because Restart reads startPosition and currentLevelObject. Throwing
 * and camera movement stay off until the ResetCamera coroutine has brought the camera back to
 * camStartPosition. A win raises currentLevelNumber and unlocks that level, and GoToNextLevel then
 * loads it and restarts.
 */
using System.Collections;
using UnityEngine;

public class GameController : MonoBehaviour
{
    public string currentLevel = "Level1";
    public string currentPlayerType = "PaperBall";
    public PlayerController.TailType currentTailType = PlayerController.TailType.Default;
    /// <summary>
    /// Set three ways: by the menu in Awake, by the LevelController in LoadLevel, and by the
    /// increment in DoWinAction, which decides what GoToNextLevel loads.
    /// </summary>
    public int currentLevelNumber = 1;
    public GameObject playerPrefab;
    /// <summary>
    /// Taken from the loaded level's "StartPosition" child, where Restart places each new player.
    /// </summary>
    private GameObject startPosition;

    [HideInInspector]
    public GameObject player;

    private LineController lc;
    private Selector selector;
    private Camera cam;
    private CameraController cc;
    private Vector3 camStartPosition;
    private GameObject currentLevelObject;
    /// <summary>
    /// Stays false from Restart until ResetCamera finishes; Update also needs the line to be
    /// unconnected and a player to exist.
    /// </summary>
    private bool allowCameraMove = false;
    private HelpPanelController helpPanelController;
    private InGameMenuController inGameMenuController;

    /// <summary>
    /// Polled in Update, which clears it at once so LevelComplete is started only once each time it
    /// is set.
    /// </summary>
    public bool completeLevel = false;
    public bool resetCameraCoroutineIsRunning = false;

    /// <summary>
    /// When true, the level object already in the scene tagged "Level" is used instead of one built
    /// from Resources.
    /// </summary>
    public bool testMode = true;
    private bool isTutorial = false;

    public bool sandboxMode = false;

    public void Awake()
    {
        GameObject menuController = GameObject.FindGameObjectWithTag("Menu");

        helpPanelController = GameObject.FindGameObjectWithTag("HelpCanvas").GetComponent<HelpPanelController>();
        inGameMenuController = GameObject.FindGameObjectWithTag("InGameMenu").GetComponent<InGameMenuController>();
        inGameMenuController.DisableAll();

        if (menuController != null)
        {
            currentLevelNumber = menuController.GetComponent<MenuController>().levelNumber;
            // For example, a menu levelNumber of 4 gives "Level4".
            currentLevel = "Level" + currentLevelNumber;
        }

        if (MenuController.menu != null)
        {
            sandboxMode = MenuController.menu.sandboxMode;
        }
    }

    void Start()
    {
        cam = Camera.main;
        cc = cam.GetComponent<CameraController>();
        camStartPosition = cam.transform.position;

        LoadLevel(currentLevel);
        // In a tutorial scene, Restart does not show the pause button.
        isTutorial = GameObject.FindGameObjectWithTag("TutorialController") != null;

        Restart();
    }

    public void LoadLevel(string levelName)
    {
        if (!testMode)
        {
            // The prefab exists only while DoMakeLevel runs; its result becomes the level object
            // and the prefab copy is then destroyed.
            GameObject levelPrefab = (GameObject)Instantiate(Resources.Load("Levels/" + levelName));
            ThreeDMaker threeDmaker = GetComponent<ThreeDMaker>();
            currentLevelObject = threeDmaker.DoMakeLevel();
            Destroy(levelPrefab);
        }
        else
        {
            currentLevelObject = GameObject.FindGameObjectWithTag("Level");
        }

        currentLevelObject.name = levelName;

        LevelController levelController = currentLevelObject.GetComponent<LevelController>();

        camStartPosition = levelController.camStartPosition;
        cc.SetStartPosition(camStartPosition);
        // The starting lock state is stored so every Restart can put the camera lock back to it.
        cc.lockCamera = cc.lockCameraStartingState = levelController.lockCamera;

        currentPlayerType = levelController.playerType;
        currentLevelNumber = levelController.levelNumber;

        // Any open panel is closed first so the new level's help text replaces it.
        if (helpPanelController.PanelIsOpen())
        {
            helpPanelController.ClosePanel();
        }

        helpPanelController.OpenPanelWithText(currentLevelNumber);

        startPosition = currentLevelObject.transform.Find("StartPosition").gameObject;

        levelController.ResetAndStartTimer();
    }

    public void Restart()
    {
        if (MenuController.menu != null)
        {
            currentTailType = MenuController.menu.currentTailType;
        }

        if (player != null)
        {
            // Objects this player rescaled are reset before it is destroyed, so the level goes
            // back to its starting sizes.
            foreach (ScaleChanger changedObject in player.GetComponent<PlayerController>().changedObjects)
            {
                changedObject.Reset();
            }

            Destroy(player);
        }

        player = Instantiate(playerPrefab, startPosition.transform.position, startPosition.transform.rotation);
        lc = player.GetComponent<LineController>();

        LevelController levelController = currentLevelObject.GetComponent<LevelController>();
        levelController.ResetAchievementCounters();
        levelController.UpdateBestTimeText();

        selector = player.GetComponent<Selector>();
        selector.allowThrow = false;
        allowCameraMove = false;

        cc.player = player;
        cc.lockCamera = cc.lockCameraStartingState;

        if (MenuController.menu != null && !isTutorial)
        {
            MenuController.menu.Show(MenuController.menu.pauseButton);
        }

        StartCoroutine(ResetCamera());
    }

    public void PortalAction(Vector3 newPosition, Vector2 newDirection, Vector2 velocity)
    {
        if (player != null)
        {
            PlayerController pc = player.GetComponent<PlayerController>();

            // The list is copied before ShrinkAndDestroy, so the new player still carries the
            // changed objects and a later Restart can reset them.
            System.Collections.Generic.List<ScaleChanger> changedObjectsCopy = new
                System.Collections.Generic.List<ScaleChanger>(pc.changedObjects);

            pc.ShrinkAndDestroy();

            player = Instantiate(playerPrefab, newPosition, Quaternion.identity);

            PlayerController pc2 = player.GetComponent<PlayerController>();
            pc2.changedObjects = changedObjectsCopy;

            selector = player.GetComponent<Selector>();
            lc = player.GetComponent<LineController>();

            cc.player = player;

            Rigidbody2D rb = player.GetComponent<Rigidbody2D>();
            rb.gravityScale = 1;
            // Only the speed is kept and the direction is replaced; for example, velocity (3,4)
            // with newDirection (0,1) gives (0,5).
            rb.velocity = velocity.magnitude * newDirection;
        }
    }

    private IEnumerator ResetCamera()
    {
        resetCameraCoroutineIsRunning = true;

        cam.fieldOfView = 60;
        cam.transform.rotation = Quaternion.identity;

        // Unity's Vector3 inequality compares with a small tolerance, so the loop ends once the
        // camera is close enough, calling cc.ResetCamera once per frame until then.
        while (cam.transform.position != camStartPosition)
        {
            cc.ResetCamera();

            yield return null;
        }

        selector.allowThrow = true;
        allowCameraMove = true;
        resetCameraCoroutineIsRunning = false;
    }

    public void DoWinAction()
    {
        StartCoroutine(ResetCamera());

        LevelController levelController = currentLevelObject.GetComponent<LevelController>();
        levelController.UpdateAchievements();
        levelController.CheckForNewBestTime();

        inGameMenuController.DoWinAction();
        helpPanelController.ClosePanel();
        MenuController.menu.DisableAll();

        // Only levels 3, 7 and 11 are reported to AnalysisController.
        if (currentLevelNumber == 3)
        {
            AnalysisController.instance.UpdateData(Analyze.HasBeatLevel3, true);
        }
        else if (currentLevelNumber == 7)
        {
            AnalysisController.instance.UpdateData(Analyze.HasBeatLevel7, true);
        }
        else if (currentLevelNumber == 11)
        {
            AnalysisController.instance.UpdateData(Analyze.HasBeatLevel11, true);
        }

        // For example, beating level 5 unlocks and saves level 6, which NextLevel then loads.
        currentLevelNumber++;

        DataController.controller.UnlockLevel(currentLevelNumber);
        DataController.controller.Save();

        if (player != null)
        {
            Destroy(player);
        }
    }

    public void NextLevel()
    {
        StartCoroutine(GoToNextLevel());
    }

    public static int totalLevels = 30;

    private IEnumerator GoToNextLevel()
    {
        Destroy(currentLevelObject);

        //Joint destroyed on next frame, which can cause an issue
        GameObject joint = GameObject.FindGameObjectWithTag("Joint");
        if (joint != null)
        {
            Destroy(joint);
        }

        // Destroy takes effect at the end of the frame, so waiting here keeps LoadLevel's tag
        // lookup from finding the old level.
        yield return null;

        LoadLevel("Level" + currentLevelNumber);

        // A second frame passes before Restart spawns the player into the new level.
        yield return null;

        Restart();
    }

    void Update()
    {
        // The camera may move only after the reset has finished, while no line is connected and a
        // player exists.
        cc.allowCameraMove = allowCameraMove && !lc.connected && player != null;

        if (completeLevel)
        {
            completeLevel = false;
            StartCoroutine(player.GetComponent<PlayerController>().LevelComplete());
        }
    }
}
