/*
 * Builds the Settings layer: close, resume, challenge, theme, home, about and support buttons,
 * plus sound, music and permission switches. SettingsMain goes on the layer and receives the three
 * switches, the permission row and the challenge text; the other buttons are not stored.
 */
using UnityEngine;

public static class SettingsBuilder
{
    public static LayerMain Build(GameObject layers)
    {
        GameObject settings = UIBuilder.Stretch(layers, "Settings");
        UIBuilder.Button(settings, "close", 420f, 700f);
        UIBuilder.Button(settings, "resume", 0f, -600f);

        GameObject challenge = UIBuilder.Button(settings, "challenge", 0f, 400f, 400f, 120f);
        GameObject challengeText = UIBuilder.Label(challenge, "challenge_text", "CHALLENGE").gameObject;

        SimpleSwitch soundSwitch = Switch(settings, "sound", 200f);
        SimpleSwitch musicSwitch = Switch(settings, "music", 50f);
        GameObject permissionItem = UIBuilder.Node(settings, "permission_item", 0f, -100f, 600f, 120f);
        // The permission switch sits at y 0 inside its row, and the row is at y -100 on the layer,
        // so the switch ends up at y -100 too.
        SimpleSwitch permissionSwitch = Switch(permissionItem, "permission", 0f);

        UIBuilder.Button(settings, "theme", -300f, -300f);
        UIBuilder.Button(settings, "home", -100f, -300f);
        UIBuilder.Button(settings, "about", 100f, -300f);
        UIBuilder.Button(settings, "support", 300f, -300f);

        SettingsMain main = settings.AddComponent<SettingsMain>();
        main.m_PermissionItem = permissionItem;
        main.soundSwitch = soundSwitch;
        main.musicSwitch = musicSwitch;
        main.permissionSwitch = permissionSwitch;
        main.challengeText = challengeText;
        return main;
    }

    /// <summary>
    /// Each switch is a 400 by 120 button with ON and OFF labels stacked on its centre and named
    /// after the switch, for example sound_on and sound_off.
    /// </summary>
    private static SimpleSwitch Switch(GameObject parent, string name, float y)
    {
        GameObject button = UIBuilder.Button(parent, name, 0f, y, 400f, 120f);
        SimpleSwitch simpleSwitch = button.AddComponent<SimpleSwitch>();
        simpleSwitch.m_On = UIBuilder.Label(button, name + "_on", "ON").gameObject;
        simpleSwitch.m_Off = UIBuilder.Label(button, name + "_off", "OFF").gameObject;
        return simpleSwitch;
    }
}
