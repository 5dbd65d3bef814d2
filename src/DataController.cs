/*
 * Keeps the player's progress in memory and writes it to one binary file, playerInfo.dat, in
 * persistentDataPath. One instance survives scene loads and is reached through the static
 * controller field. Awake resets the lists, then Start calls Load, which overwrites them from the
 * file or writes defaults for a new player. Unlock methods change only memory, and the state
 * reaches disk when Save or SaveButton runs. Save can also show a rating prompt through
 * MenuController and grant a delayed free key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;

//This class is used to save and load player preferences
public class DataController : MonoBehaviour {

    [Serializable]
    class PlayerData
    {
        public bool tutorialComplete = false;
        public int keyCount = 0;
        public int coins = 0;

        public bool hasAskedToRate = false;
        public bool hasRemovedAds = false;
        public bool hasGottenEmail = false;
        public bool hasRated = false;
        public long lastTimeGotKey = 0;
        public string identifier;
        public bool hasSeenNew = false;
        public List<int> unlockedLevels = new List<int>();
        public List<string> unlockedAchievements = new List<string>();
        public Hashtable bestTimes = new Hashtable();
        public List<int> unlockedTails = new List<int>();
    }

    // Only lets the types of the save file through when reading it back
    sealed class PlayerDataBinder : SerializationBinder
    {
        static readonly Type[] allowedTypes = { typeof(PlayerData), typeof(List<int>), typeof(List<string>), typeof(Hashtable) };

        /// <summary>
        /// Type.GetType with false returns null for unknown names, which ends in the exception
        /// below. Primitives and strings pass, so Hashtable entries with such keys and values can
        /// be read.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type != null && (Array.IndexOf(allowedTypes, type) >= 0 || type.IsPrimitive || type == typeof(string)))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }

    public static DataController controller;
    public List<int> unlockedTails;
    public List<int> unlockedLevels;
    public List<string> unlockedAchievements;

    public Hashtable bestTimes;

    public int keyCount;
    public int coins;

    public bool hasAskedToRate;

    public bool tutorialComplete;

    public bool hasRemovedAds;

    public bool hasGottenEmail;

    public long lastTimeGotKey;

    public bool hasRated;

    public bool hasSeenNew;

    public string identifier;
    public bool isOnline;
    // Use this for initialization
    void Awake () {
        // The first instance becomes the singleton and is kept across scenes. Any later copy
        // destroys its own GameObject.
        if (controller == null)
        {
            DontDestroyOnLoad(gameObject);
            controller = this;
        }
        else if (controller != this)
        {
            Destroy(gameObject);
        }

        unlockedTails = new List<int>();
        unlockedLevels = new List<int>();
        unlockedAchievements = new List<string>();
        bestTimes = new Hashtable();

        // Level 1 and tail 1 start unlocked. They stay so after Load, which ignores saved lists
        // that are empty.
        UnlockLevel(1);
        UnlockTail(1);
    }

    public void UnlockTail(int tailNumber)
    {
        if (!unlockedTails.Contains(tailNumber))
        {
            unlockedTails.Add(tailNumber);
        }
    }

    /// <summary>
    /// Runs as a coroutine after the rating prompt. Five seconds later it adds a key, shows the
    /// count, and saves again. By then hasAskedToRate is true, so that Save does not prompt again.
    /// </summary>
    IEnumerator DoGiveFreeKey()
    {
        yield return new WaitForSeconds(5);
        keyCount++;
        StartCoroutine(MenuController.menu.ShowKeyCount());
        Save();
    }

    private string GenerateRandomIdentifier()
    {
        // Range with int arguments excludes the upper bound, so each part has five digits, 10000
        // to 99998. The result takes the form "12345-67890-54321".
        int random1 = UnityEngine.Random.Range(10000, 99999);
        int random2 = UnityEngine.Random.Range(10000, 99999);
        int random3 = UnityEngine.Random.Range(10000, 99999);

        string newIdentifier = random1.ToString() + "-" + random2.ToString() + "-" + random3.ToString();
        return newIdentifier;
    }

    public void Save()
    {
        // Once level 10 is unlocked, the rating prompt appears once. hasAskedToRate is set before
        // the state below is written, so the saved file already records it.
        if (!hasAskedToRate && !hasRated && unlockedLevels.Contains(10))
        {
            hasAskedToRate = true;
            MenuController.menu.ShowRatingPanel();
            StartCoroutine(DoGiveFreeKey());
        }

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;

        if (!File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            file = File.Create(Application.persistentDataPath + "/playerInfo.dat");
        }
        else
        {
            file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);

        }

        PlayerData data = new PlayerData();
        // The lists and the Hashtable are assigned by reference and serialized right away. No copy
        // is kept.
        data.unlockedLevels = unlockedLevels;

        data.keyCount= keyCount;

        data.unlockedAchievements = unlockedAchievements;

        data.bestTimes = bestTimes;

        data.coins = coins;

        data.tutorialComplete = tutorialComplete;
        data.hasAskedToRate = hasAskedToRate;

        data.unlockedTails = unlockedTails;

        data.hasRemovedAds = hasRemovedAds;
        data.hasGottenEmail = hasGottenEmail;
        
        data.hasRated = hasRated;
        data.lastTimeGotKey = lastTimeGotKey;
        data.identifier = identifier;
        data.hasSeenNew = hasSeenNew;

        bf.Serialize(file, data);
        file.Close();
    }

    /// <summary>
    /// Writes the same fields as Save, but File.Create always starts a new file, and it skips the
    /// rating check. It reports progress through MenuController's test text.
    /// </summary>
    public void SaveButton()
    {
        MenuController.menu.SetTestText("Attempting To Save");
        PlayerData data = new PlayerData();
        data.unlockedLevels = unlockedLevels;

        data.keyCount = keyCount;

        data.unlockedAchievements = unlockedAchievements;

        data.bestTimes = bestTimes;

        data.coins = coins;

        data.tutorialComplete = tutorialComplete;

        data.unlockedTails = unlockedTails;

        data.hasRemovedAds = hasRemovedAds;

        data.hasGottenEmail = hasGottenEmail;

        data.hasRated = hasRated;
        data.hasAskedToRate = hasAskedToRate;
        data.lastTimeGotKey = lastTimeGotKey;
        data.identifier = identifier;
        data.hasSeenNew = hasSeenNew;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/playerInfo.dat");
        bf.Serialize(file, data);
        file.Close();
        MenuController.menu.SetTestText("Saved");
    }

    public void LoadButton()
    {
        Load();
        MenuController.menu.SetTestText("Loaded: " + unlockedLevels.Count + " levels, " + keyCount + " keys");
    }

    /// <summary>
    /// If the file exists, it is read with the type-limiting binder. The finally block closes the
    /// file even when deserializing throws, and the exception still reaches the caller. Saved lists
    /// and the Hashtable replace the in-memory ones only when non-null and non-empty. If no file
    /// exists, a new player gets 1 key, 100 coins and a fresh identifier, is saved right away, and
    /// is reported to AnalysisController.
    /// </summary>
    public void Load()
    {
        
        // Load the file
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new PlayerDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);
            PlayerData data;
            try
            {
                data = (PlayerData)bf.Deserialize(file);
            }
            finally
            {
                file.Close();
            }
            if (data.unlockedLevels != null)
            {
                if (data.unlockedLevels.Count > 0)
                {
                    unlockedLevels = data.unlockedLevels;
                }
            }
            if (data.unlockedAchievements != null)
            {
                if (data.unlockedAchievements.Count > 0)
                {
                    unlockedAchievements = data.unlockedAchievements;
                }

            }

            if (data.bestTimes != null)
            {
                if (data.bestTimes.Count > 0)
                {
                    bestTimes = data.bestTimes;
                }
            }
            if (data.unlockedTails != null)
            {
                if (data.unlockedTails.Count > 0)
                {
                    unlockedTails = data.unlockedTails;
                }
            }

            bool everyThingIsFine = false;
            // A missing or empty identifier, as ClearData writes, gets a new one. The flag then
            // makes Load write the file back with it.
            if (data.identifier == null || data.identifier == string.Empty)
            {
                everyThingIsFine = true;
                identifier = GenerateRandomIdentifier();
            }
            else
            {
                identifier = data.identifier;
                Debug.Log("identifier exists");
            }
            keyCount = data.keyCount;
            coins = data.coins;

            tutorialComplete = data.tutorialComplete;
            hasAskedToRate = data.hasAskedToRate;
            hasRemovedAds = data.hasRemovedAds;
            hasGottenEmail = data.hasGottenEmail;

            hasRated = data.hasRated;
            lastTimeGotKey = data.lastTimeGotKey;
            hasSeenNew = data.hasSeenNew;
            if (everyThingIsFine) {
                Debug.Log("Data already existed but had to generate new identifier.");
                // Runs after the file is closed because Save reopens it.
                Save();
            }
        }
        else {
            keyCount = 1;
            coins = 100;
            tutorialComplete = false;
            hasAskedToRate = false;
            hasRemovedAds = false;
            hasGottenEmail = false;
            hasRated = false;
            lastTimeGotKey = 0;
            identifier = GenerateRandomIdentifier();
            hasSeenNew = false;
            Save();

            AnalysisController.instance.UpdateData(Analyze.Install,true);
            
            Debug.Log("New player");
        }
    }

    /// <summary>
    /// Does nothing if no file exists. Otherwise it writes default values with an empty identifier,
    /// so the next Load creates a new one. Only the file changes, apart from the tutorialComplete
    /// field. Because Load ignores empty saved lists, loading afterwards keeps the lists already in
    /// memory.
    /// </summary>
    public void ClearData()
    {        
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;

        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);
        }
        else {
            return;
        }

        PlayerData data = new PlayerData();
        data.unlockedLevels = new List<int>();

        data.keyCount = 1;

        data.unlockedAchievements = new List<string>();

        data.bestTimes = new Hashtable();

        data.coins = 100;

        data.unlockedTails = new List<int>();
        tutorialComplete= false;
        data.hasRemovedAds = false;

        data.hasGottenEmail = false;

        data.hasRated = false;
        data.lastTimeGotKey = 0;
        data.identifier = string.Empty;
        data.hasSeenNew = false;

        bf.Serialize(file, data);
        file.Close();
    }

    public void UnlockLevel(int level)
    {
        
        if (!unlockedLevels.Contains(level))
        {
            unlockedLevels.Add(level);
        }
    }

    /// <summary>
    /// Returns true only the first time an id is added, and false for an id already unlocked.
    /// </summary>
    public bool UnlockAchievement(string achievementNumber)
    {
        if (!unlockedAchievements.Contains(achievementNumber))
        {
            unlockedAchievements.Add(achievementNumber);
            return true;
        }
        return false;
    }

    public bool LevelLocked(int level)
    {
        return !unlockedLevels.Contains(level);
    }

    /// <summary>
    /// Reads the flag straight from the file rather than from memory, and stores it in the field as
    /// well. Returns false when no file exists.
    /// </summary>
    public bool CheckForTutorialComplete() {
        bool tutorialComplete = false;

        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new PlayerDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);
            PlayerData data;
            try
            {
                data = (PlayerData)bf.Deserialize(file);
            }
            finally
            {
                file.Close();
            }
            tutorialComplete = data.tutorialComplete;

            this.tutorialComplete = data.tutorialComplete;
        }
        return tutorialComplete;
    }

    /// <summary>
    /// Awake has already created the lists by the time Load may keep or replace them.
    /// </summary>
    void Start () {
        Load();
    }

    // Update is called once per frame
    void Update () {
	
	}
}
