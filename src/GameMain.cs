/*
 * Readies the game and then plays it. Awake adds two AudioSources to this object, one for effects
 * and one for looping music. Start seeds the saved data on first run, loads the levels, copies the
 * saved sound, music and permission switches into SettingsMain, builds the layers and pushes Home.
 * Each frame, Escape is passed to the top layer. PlayLevel opens levels; OnCompleteLevel records
 * the furthest finished level and hands it to GiftUtil.
 */
using System;
using UnityEngine;

/// <summary>
/// The root of the game, on /Canvas: readies the saved data, the levels and the sound settings,
/// shows Home, routes the back key, and plays the levels and the sounds.
/// </summary>
public class GameMain : LayerManager
{
    /// <summary>
    /// These are static so the static PlaySound and PlayBgm can reach them; they stay null until
    /// Awake, and both play methods return quietly while they are null.
    /// </summary>
    public static AudioSource m_SoundAudioSource;
    public static AudioSource m_BgmAudioSource;

    public AdManager m_AdManager;

    private DateTime mPauseTime;

    void Awake()
    {
        m_SoundAudioSource = gameObject.AddComponent<AudioSource>();
        m_BgmAudioSource = gameObject.AddComponent<AudioSource>();
        // Only the music source loops; effects use PlayOneShot, so several can overlap on one
        // source.
        m_BgmAudioSource.loop = true;
    }

    void Start()
    {
        InitGameData();
        LevelManager.LoadLevels();

        GameData gameData = GameData.GetInstance();
        // The switches are read before InitLayers and PushLayer, so they are set before any layer
        // is built.
        SettingsMain.closeSound = gameData.GetBool(KeyDef.GD_SOUND_CLOSE);
        SettingsMain.closeMusic = gameData.GetBool(KeyDef.GD_MUSIC_CLOSE);
        SettingsMain.closePermission = gameData.GetBool(KeyDef.GD_PERMISSION_CLOSE);

        InitLayers();
        PromotionalGift.CheckGiftConfig(this);
        PushLayer("Home");
    }

    private void InitGameData()
    {
        GameData gameData = GameData.GetInstance();
        // The GD_INITED flag limits seeding to the first run, so a later start keeps the coins and
        // the rate start time.
        if (!gameData.GetBool(KeyDef.GD_INITED))
        {
            gameData.SetBool(KeyDef.GD_INITED, true);
            gameData.SetInt(KeyDef.GD_VERSION, KeyDef.GD_CURRENT_VERSION);
            gameData.SetInt(KeyDef.GD_COINS, KeyDef.GD_INIT_COINS);
            gameData.SetLong(KeyDef.GD_GUIDE_RATE_START_TIME, TimeUtil.GetCurrentTimeStamp());
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            LayerMain top = GetCurrentLayer();
            // The back key reaches the top layer only when CanClick allows it; with no layer
            // nothing happens.
            if (top != null && CanClick(top))
            {
                top.OnBackPressed();
            }
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            mPauseTime = DateTime.Now;
            OnAppPause();
        }
        else
        {
            // This is the time spent away, in seconds: a pause at 10:00:00 and a resume at
            // 10:01:30 pass 90.
            OnAppResume((float)(DateTime.Now - mPauseTime).TotalSeconds);
        }
    }

    public void PlayNextLevel()
    {
        // The next level is one past the furthest finished, so 5 finished plays 6. It is animated
        // and has entrance 1.
        PlayLevel(LevelManager.sLevelFinished + 1, true, 1);
    }

    /// <summary>
    /// Opens the crossword on that level (past the last one, says that more are coming soon); entrance tells where the player came from.
    /// </summary>
    public void PlayLevel(int levelId, bool animate, int entrance)
    {
        // Ids up to Count still open, so with 30 configs, 30 plays and 31 shows the dialog.
        if (levelId > LevelManager.mAllLevelConfigs.Count)
        {
            GeneralDialog.ShowGeneralDialog("ComingSoonDialog", this, delegate (Dialog dialog, GameObject go)
            {
                dialog.Dismiss();
            });
            return;
        }
        // Message 20002 carries the level id and the entrance as its two ints.
        PushLayer("Crossword", animate, Message.Obtain(20002, levelId, entrance, null));
    }

    public void OnCompleteLevel(int levelId)
    {
        // This only raises the value, so replaying an earlier level leaves it as it was. The
        // growth gift check still runs with the furthest level.
        if (levelId > LevelManager.sLevelFinished)
        {
            LevelManager.sLevelFinished = levelId;
        }
        GiftUtil.getInstance().CheckGrowthGift(LevelManager.sLevelFinished);
    }

    public static void PlaySound(string name)
    {
        if (SettingsMain.closeSound || m_SoundAudioSource == null)
        {
            return;
        }
        // The clip is loaded from Resources under Sounds/ on every call; a missing clip plays
        // nothing.
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        if (clip != null)
        {
            m_SoundAudioSource.PlayOneShot(clip);
        }
    }

    public static void PlayBgm(string name)
    {
        if (SettingsMain.closeMusic || m_BgmAudioSource == null)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        // The same clip already playing is left running, but the same clip when stopped is started
        // again.
        if (clip == null || (m_BgmAudioSource.clip == clip && m_BgmAudioSource.isPlaying))
        {
            return;
        }
        m_BgmAudioSource.clip = clip;
        m_BgmAudioSource.Play();
    }
}
