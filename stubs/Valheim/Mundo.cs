// Stand-in for Valheim's network and world types (ZNet, ZNetView, ZDO, ZDOID, ZDOVars, ZPackage, ZRoutedRpc, ZNetScene, Game, World,
// ZoneSystem, EnvMan, RandEventSystem, RandomEvent, Heightmap, AudioMan, GameCamera; global namespace): plain members the mod calls,
// one machine only (RPCs run locally); not the game's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Audio;

public class World
{
    public long m_uid;
}

public class ZRoutedRpc
{
    public static ZRoutedRpc instance;
    public long m_id;   // this peer's id
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public static World m_world;
    public double m_netTime = 1800.0;   // network clock in seconds (a fresh world: day 1, noon); advances each frame

    // This machine's peer id (0 before ZNet woke).
    internal static long LocalId => ZRoutedRpc.instance != null ? ZRoutedRpc.instance.m_id : 0L;

    private void Awake()
    {
        instance = this;
        ZRoutedRpc.instance ??= new ZRoutedRpc { m_id = new System.Random().Next(1, int.MaxValue) };
    }

    private void Update() => m_netTime += Time.deltaTime;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public DateTime GetTime() => new DateTime((long)(m_netTime * TimeSpan.TicksPerSecond));
}

public struct ZDOID
{
    public long UserID;
    public uint ID;

    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public override string ToString() => UserID + ":" + ID;
}

// A networked object's data: values keyed by name hash, its position and its owner.
public class ZDO
{
    private static uint s_nextId;
    public ZDOID m_uid;
    private long m_owner;
    private readonly Dictionary<int, object> m_values = new Dictionary<int, object>();

    public ZDO()
    {
        m_uid = new ZDOID(ZNet.LocalId, ++s_nextId);
        m_owner = ZNet.LocalId;
    }

    private T Get<T>(int name, T defaultValue) => m_values.TryGetValue(name, out object v) && v is T t ? t : defaultValue;
    public void Set(int name, int value) => m_values[name] = value;
    public void Set(int name, long value) => m_values[name] = value;
    public void Set(int name, float value) => m_values[name] = value;
    public void Set(int name, bool value) => m_values[name] = value ? 1 : 0;
    public void Set(int name, string value) => m_values[name] = value;
    public int GetInt(int name, int defaultValue = 0) => Get(name, defaultValue);
    public long GetLong(int name, long defaultValue = 0L) => Get(name, defaultValue);
    public float GetFloat(int name, float defaultValue = 0f) => Get(name, defaultValue);
    public bool GetBool(int name, bool defaultValue = false) => GetInt(name, defaultValue ? 1 : 0) != 0;
    public string GetString(int name, string defaultValue = "") => Get(name, defaultValue);

    public void SetPosition(Vector3 pos) { }   // the object's transform holds its position here
    public long GetOwner() => m_owner;
    public void SetOwner(long uid) => m_owner = uid;   // another peer's id makes it someone else's object
    public bool IsOwner() => m_owner == ZNet.LocalId;
}

public static class ZDOVars
{
    public static readonly int s_state = "state".GetStableHashCode();
    public static readonly int s_emote = "emote".GetStableHashCode();
    public static readonly int s_emoteID = "emoteID".GetStableHashCode();
    public static readonly int s_emoteOneshot = "emote_oneshot".GetStableHashCode();
    public static readonly int s_overrideHoverName = "override_hover_name".GetStableHashCode();
    public static readonly int s_health = "health".GetStableHashCode();
    public static readonly int s_tag = "tag".GetStableHashCode();
}

public class ZNetView : MonoBehaviour
{
    public const long Everybody = 0L;
    public static bool m_forceDisableInit;   // objects created while set get no ZDO (previews)
    public bool m_persistent;
    public bool m_distant;
    private ZDO m_zdo;
    [NonSerialized] private Dictionary<string, Delegate> m_rpcs = new Dictionary<string, Delegate>();   // not copied with the object

    private void Awake()
    {
        m_zdo = m_forceDisableInit ? null : new ZDO();
    }

    public ZDO GetZDO() => m_zdo;
    public bool IsValid() => m_zdo != null;
    public void ResetZDO() => m_zdo = null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();

    public void ClaimOwnership()
    {
        if (m_zdo != null) m_zdo.SetOwner(ZNet.LocalId);
    }

    public void Register(string name, Action<long> f) => m_rpcs[name] = f;
    public void Register<T>(string name, Action<long, T> f) => m_rpcs[name] = f;
    public void Register<T, U, V>(string name, Action<long, T, U, V> f) => m_rpcs[name] = f;

    // To the owner: runs here when this machine owns it.
    public void InvokeRPC(string method, params object[] parameters)
    {
        if (m_zdo != null) InvokeRPC(m_zdo.GetOwner(), method, parameters);
    }

    // Runs the handler here, with this machine as sender, when the target is everybody or this machine.
    public void InvokeRPC(long targetID, string method, params object[] parameters)
    {
        if (targetID == Everybody || targetID == ZNet.LocalId) HandleRoutedRPC(ZNet.LocalId, method, parameters);
    }

    // Runs the handler with that sender (host hook: the host delivers another peer's RPC through it).
    public void HandleRoutedRPC(long sender, string method, params object[] parameters)
    {
        if (m_zdo == null || !m_rpcs.TryGetValue(method, out Delegate f)) return;
        var args = new object[parameters.Length + 1];
        args[0] = sender;
        parameters.CopyTo(args, 1);
        f.DynamicInvoke(args);
    }
}

// Binary package: values written in order, read back in the same order.
public class ZPackage
{
    private readonly MemoryStream m_stream = new MemoryStream();
    private readonly BinaryWriter m_writer;
    private readonly BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public byte[] GetArray() => m_stream.ToArray();

    public void Write(int v) => m_writer.Write(v);
    public void Write(float v) => m_writer.Write(v);
    public void Write(bool v) => m_writer.Write(v);
    public void Write(string v) => m_writer.Write(v ?? "");

    public int ReadInt() => m_reader.ReadInt32();
    public float ReadSingle() => m_reader.ReadSingle();
    public bool ReadBool() => m_reader.ReadBoolean();
    public string ReadString() => m_reader.ReadString();
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // A non-persistent object left outside the zones loaded around the local player is gone, as the game removes it.
    private void Update()
    {
        if (!Player.m_localPlayer || !ZoneSystem.instance) return;
        foreach (ZNetView v in FindObjectsByType<ZNetView>(FindObjectsSortMode.None))
            if (!v.m_persistent && v.IsValid() && !ZoneSystem.instance.IsZoneLoaded(v.transform.position)) Sumir(v.gameObject);
    }

    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    public GameObject GetPrefab(int hash) => m_prefabs.Find(p => p && p.name.GetStableHashCode() == hash);

    public void Destroy(GameObject go) => Sumir(go);

    // Drops the object's ZDO (its ZNetView stops being valid at once) and destroys it.
    internal static void Sumir(GameObject go)
    {
        if (!go) return;
        ZNetView nview = go.GetComponent<ZNetView>();
        if (nview) nview.ResetZDO();
        UnityEngine.Object.Destroy(go);
    }
}

public class Game : MonoBehaviour
{
    public static float m_skillGainRate = 1f;
    public static float m_foodRate = 1f;
    public static float m_staminaRate = 1f;
    public static float m_staminaRegenRate = 1f;
    public static float m_moveStaminaRate = 1f;
    public static float m_carryWeightRate = 1f;
    public static float m_durabilityRate = 1f;
    public GameObject m_playerPrefab;
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public int m_activeArea = 2;   // zones loaded around the local player, each way

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // The world's global keys (a boss's defeat sets one).
    private readonly HashSet<string> m_globalKeys = new HashSet<string>();
    public void SetGlobalKey(string name) => m_globalKeys.Add(name);
    public bool GetGlobalKey(string name) => m_globalKeys.Contains(name);

    public bool IsZoneLoaded(Vector3 point)
    {
        Player p = Player.m_localPlayer;
        if (p == null) return false;
        Vector3 eu = p.transform.position;
        return Math.Abs(Zona(point.x) - Zona(eu.x)) <= m_activeArea && Math.Abs(Zona(point.z) - Zona(eu.z)) <= m_activeArea;
    }

    private static int Zona(float v) => (int)Math.Floor((v + 32f) / 64f);   // 64 m zones
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;
    public long m_dayLengthSec = 1200;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    private double Agora => ZNet.instance != null ? ZNet.instance.m_netTime : Time.time;

    public int GetDay() => (int)(Agora / m_dayLengthSec);

    public static bool IsNight()
    {
        if (instance == null) return false;
        float f = (float)(instance.Agora % instance.m_dayLengthSec / instance.m_dayLengthSec);
        return f < 0.25f || f > 0.75f;
    }

    // Host hook (the game's name): the weather forced on the world; "Rain" is wet, anything else dry.
    private string m_forceEnv = "";
    public void SetForceEnvironment(string env) => m_forceEnv = env ?? "";
    public static bool IsWet() => instance != null && instance.m_forceEnv == "Rain";
}

[Serializable]
public class RandomEvent
{
    public string m_name = "";
    public Vector3 m_pos;
}

public class RandEventSystem : MonoBehaviour
{
    public static RandEventSystem instance;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // Host hooks (the game's names): an event starts at a spot, or ends.
    private RandomEvent m_activeEvent;
    public void SetRandomEventByName(string name, Vector3 pos) => m_activeEvent = new RandomEvent { m_name = name, m_pos = pos };
    public void ResetRandomEvent() => m_activeEvent = null;
    public RandomEvent GetActiveEvent() => m_activeEvent;
}

public class Heightmap : MonoBehaviour
{
    public enum Biome { None, Meadows, Swamp, Mountain, BlackForest, Plains, AshLands, DeepNorth, Ocean, Mistlands }   // the biomes the mod has lines for
}

public class AudioMan : MonoBehaviour
{
    public static AudioMan instance;
    public AudioMixer m_masterMixer;
}

public class GameCamera : MonoBehaviour
{
    public static GameCamera instance;
    public Camera m_camera;

    private void Awake()
    {
        instance = this;
        m_camera = GetComponent<Camera>();
    }
}
