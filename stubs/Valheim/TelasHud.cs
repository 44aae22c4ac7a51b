// Stand-in for Valheim's HUD, map, messages, console/chat, language and character-select screen (Hud, Minimap, MessageHud,
// EnemyHud, Menu, FejdStartup, PlayerProfile, Terminal, Chat, Console, Localization, StringExtensionMethods; global namespace):
// plain members the mod calls; what the game would show is printed to the console. Not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Valheim.UI;

public static class StringExtensionMethods
{
    // Same string, same number, on every run and machine.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int h = 5381;
            foreach (char c in str) h = (h * 33) ^ c;
            return h;
        }
    }
}

// Texts stay as given: "$" tokens are not translated here.
public class Localization
{
    public static Localization instance = new Localization();

    public string Localize(string text) => text;
    public string Localize(string text, params string[] words) => text;
    public string GetSelectedLanguage() => PlayerPrefs.GetString("language", "English");
}

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public GameObject m_rootObject;
    public RadialBase m_radialMenu;
    public OpenRadialConfig m_config;

    // Its parts are made here: the root, the radial menu, its opening config and its element templates.
    private void Awake()
    {
        instance = this;
        m_rootObject = gameObject;
        m_radialMenu = gameObject.AddComponent<RadialBase>();
        m_config = ScriptableObject.CreateInstance<OpenRadialConfig>();
        var data = ScriptableObject.CreateInstance<RadialDataSO>();
        data.GroupElement = ScriptableObject.CreateInstance<GroupElement>();
        data.EmoteElement = ScriptableObject.CreateInstance<EmoteElement>();
        gameObject.AddComponent<RadialDataInitializer>()._dataObject = data;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public static bool InRadial() => instance && instance.m_radialMenu && instance.m_radialMenu.Active;
}

public class Minimap : MonoBehaviour
{
    public enum PinType { Player = 10 }

    public class PinData
    {
        public string m_name;
        public Vector3 m_pos;
    }

    public bool m_pinUpdateRequired;
    public readonly List<PinData> m_pins = new List<PinData>();   // what the map shows (the host reads it)

    // The large map is never opened here.
    public static bool IsOpen() => false;

    private void Update()
    {
        UpdatePlayerPins(Time.deltaTime);
        m_pinUpdateRequired = false;   // pins redrawn
    }

    // The other players' pins; one machine has none.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdatePlayerPins(float dt) { }

    public PinData AddPin(Vector3 pos, PinType type, string name, bool save, bool isChecked, long ownerID = 0L, Splatform.PlatformUserID author = default)
    {
        var pin = new PinData { m_name = name, m_pos = pos };
        m_pins.Add(pin);
        m_pinUpdateRequired = true;
        return pin;
    }

    public void RemovePin(PinData pin)
    {
        m_pins.Remove(pin);
        m_pinUpdateRequired = true;
    }
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }

    public static MessageHud instance;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null, bool priority = false)
    {
        System.Console.Out.WriteLine((type == MessageType.Center ? "[center] " : "[topleft] ") + Localization.instance.Localize(text));
    }
}

// Health bars over characters; a bar's timer counts the time since its character was last hovered. Nothing hovered
// gets a bar here, so m_huds stays as the mod leaves it.
public class EnemyHud : MonoBehaviour
{
    public class HudData
    {
        public float m_hoverTimer = 99999f;
    }

    public Dictionary<Character, HudData> m_huds = new Dictionary<Character, HudData>();

    private void Update() => UpdateHuds(Player.m_localPlayer, Time.deltaTime);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateHuds(Player player, float dt)
    {
        foreach (HudData h in m_huds.Values) h.m_hoverTimer += dt;
    }
}

// The pause menu, never opened here.
public class Menu : MonoBehaviour
{
    public static bool IsVisible() => false;
}

// A saved character as the select screen knows it: here, its custom data.
public class PlayerProfile
{
    private readonly Dictionary<string, string> m_customData = new Dictionary<string, string>();

    public void SavePlayerData(Player player)
    {
        m_customData.Clear();
        foreach (KeyValuePair<string, string> kv in player.m_customData) m_customData[kv.Key] = kv.Value;
    }

    public void LoadPlayerData(Player player)
    {
        foreach (KeyValuePair<string, string> kv in m_customData) player.m_customData[kv.Key] = kv.Value;
    }
}

// The character-select screen: the chosen character stands at the preview point.
public class FejdStartup : MonoBehaviour
{
    public GameObject m_playerPrefab;
    public Transform m_characterPreviewPoint;
    public GameObject m_playerInstance;

    private void Awake()
    {
        m_characterPreviewPoint = new GameObject("CharacterPreviewPoint").transform;
        m_characterPreviewPoint.SetParent(transform, false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupCharacterPreview(PlayerProfile profile)
    {
        ClearCharacterPreview();
        if (!m_playerPrefab) return;
        ZNetView.m_forceDisableInit = true;
        try
        {
            m_playerInstance = Instantiate(m_playerPrefab, m_characterPreviewPoint.position, m_characterPreviewPoint.rotation);
        }
        finally
        {
            ZNetView.m_forceDisableInit = false;
        }
        Player p = m_playerInstance.GetComponent<Player>();
        if (p && profile != null) profile.LoadPlayerData(p);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClearCharacterPreview()
    {
        if (m_playerInstance) Destroy(m_playerInstance);
        m_playerInstance = null;
    }
}

// Console and chat: registered commands (static table) run from a typed line; output lines go to the console.
public class Terminal : MonoBehaviour
{
    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public class ConsoleEventArgs
    {
        public string[] Args;
        public Terminal Context;

        public ConsoleEventArgs(string line, Terminal context)
        {
            Args = line.Split(' ');
            Context = context;
        }
    }

    // Creating a command registers its action (by its lowercase name).
    public class ConsoleCommand
    {
        public ConsoleCommand(string command, string description, ConsoleEvent action, bool isCheat = false) =>
            s_commands[command.ToLowerInvariant()] = action;
    }

    private static readonly Dictionary<string, ConsoleEvent> s_commands = new Dictionary<string, ConsoleEvent>();

    protected virtual void Awake() => InitTerminal();

    // Of the game's own commands only the chat's emotes (/wave ...) are stood in for: the local player starts one.
    // Mods add theirs after this.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitTerminal()
    {
        foreach (var e in Player.s_emotes)
            new ConsoleCommand(e.Key, "", args => { if (Player.m_localPlayer) Player.m_localPlayer.StartEmote(e.Key, e.Value); });
    }

    // Runs a typed line (without the chat's "/"): the first word names the command.
    public void TryRunCommand(string text, bool silentFail = false, bool skipAllowedCheck = false)
    {
        text = (text ?? "").Trim();
        if (text.Length == 0) return;
        string name = text.Split(' ')[0].ToLowerInvariant();
        if (s_commands.TryGetValue(name, out ConsoleEvent action)) action?.Invoke(new ConsoleEventArgs(text, this));
        else if (!silentFail) AddString("Unknown command: " + name);
    }

    public void AddString(string text) => System.Console.Out.WriteLine(text);
}

// The console (F5) is never opened here.
public class Console : Terminal
{
    public static Console instance;
}

public class Chat : Terminal
{
    public static Chat instance;

    protected override void Awake()
    {
        instance = this;
        base.Awake();
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // A speech balloon over the talker.
    public void SetNpcText(GameObject talker, Vector3 offset, float cullDistance, float ttl, string topic, string text, bool large)
    {
        System.Console.Out.WriteLine("[balloon] " + text);
    }
}
