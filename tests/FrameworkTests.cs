/*
 * Tests the app's start and its settings from a fresh save. The first run shows Home with 125
 * coins and a locked daily challenge. The back key asks before quitting, and only btn_negative
 * requests the quit. Sound and music switches stop the background music and are kept by the save
 * across a Restart.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void FirstRunShowsHomeWith125CoinsAndTheBackKeyAsksBeforeQuitting()
    {
        StartGame();
        // The first run opens a layer that "close" dismisses before Home is on top.
        Do("click close");
        Assert.Equal("Home", Top());
        Assert.Equal("125", Text("coin_text"));
        Assert.Equal("Unlock at Lv 11!", Text("unlock_text"));

        Do("click daily_challenge_");
        Assert.Equal("Home", Top());

        Do("back");
        Assert.Equal("QuitGameDialog", Top());
        Do("click btn_positive");
        Assert.Equal("Home", Top());
        Assert.False(Application.isQuitRequested);

        // The quit request is only checked after half a second has run.
        Do("back", "click btn_negative", "wait 0.5");
        Assert.True(Application.isQuitRequested);
    }
}

public class SettingsTests : GameTest
{
    [Fact]
    public void SoundAndMusicSwitchAndAreRememberedAfterARestart()
    {
        StartGame();
        Do("click close", "click setting");
        Assert.Equal("Settings", Top());
        Assert.Equal("ON", Text("sound_on"));
        Assert.True(GameMain.m_BgmAudioSource.isPlaying);
        Do("click sound", "click music");
        Assert.Equal("OFF", Text("sound_off"));
        Assert.Equal("OFF", Text("music_off"));
        Assert.True(SettingsMain.closeSound);
        Assert.False(GameMain.m_BgmAudioSource.isPlaying);

        // Restart reloads the same save, so both switches must still read OFF.
        Restart();
        Do("click setting");
        Assert.Equal("OFF", Text("sound_off"));
        Assert.Equal("OFF", Text("music_off"));
        Do("click music");
        Assert.Equal("ON", Text("music_on"));
        Assert.False(SettingsMain.closeMusic);
    }

    [Fact]
    public void AboutShowsTheVersionAndHomeAndCloseReturn()
    {
        StartGame();
        Do("click close", "click setting", "click about");
        Assert.Equal("AboutUsDialog", Top());
        Assert.Equal("V1.0.8 (18)", Text("version"));
        Do("click btn_close");
        Assert.Equal("Home", Top());

        Do("click setting", "click home");
        Assert.Equal("Home", Top());
        Do("click setting", "click close");
        Assert.Equal("Home", Top());
    }
}
