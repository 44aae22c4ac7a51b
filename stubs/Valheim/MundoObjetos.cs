// Stand-in for Valheim's world objects (TreeBase, TreeLog, MineRock, MineRock5, Destructible, WearNTear, DropTable, Ship, Vagon, Chair, Door,
// Teleport, TeleportWorld, Cover, PrivateArea; global namespace): plain members the mod calls, health that hits lower, drops, a cart that
// follows its puller in a straight line; not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class DropTable
{
    [Serializable]
    public struct DropData
    {
        public GameObject m_item;
        public int m_stackMin;
        public int m_stackMax;
    }

    public List<DropData> m_drops = new List<DropData>();

    // Every entry, a random stack of it (at least one) each.
    public List<GameObject> GetDropList()
    {
        var list = new List<GameObject>();
        foreach (DropData d in m_drops)
            if (d.m_item)
                for (int n = UnityEngine.Random.Range(Math.Max(1, d.m_stackMin), Math.Max(1, d.m_stackMax) + 1); n > 0; n--)
                    list.Add(d.m_item);
        return list;
    }
}

// What the breakable objects share: damage after tool tier and modifiers, health kept in the ZDO, breaking.
internal static class Obra
{
    public static float Dano(HitData hit, HitData.DamageModifiers mods, int minToolTier)
    {
        if (hit == null || hit.m_toolTier < minToolTier) return 0f;
        return Mod(hit.m_damage.m_chop, mods.m_chop) + Mod(hit.m_damage.m_pickaxe, mods.m_pickaxe);
    }

    private static float Mod(float v, HitData.DamageModifier m) =>
        m == HitData.DamageModifier.Immune || m == HitData.DamageModifier.Ignore ? 0f
        : m == HitData.DamageModifier.Resistant ? v * 0.5f
        : m == HitData.DamageModifier.VeryResistant ? v * 0.25f : v;

    // Lowers the health in the owner's ZDO; true when this hit takes it to 0.
    public static bool Ferir(Component obj, ref ZNetView nview, float maxHealth, float dano)
    {
        if (!nview) nview = obj.GetComponent<ZNetView>();
        if (dano <= 0f || !nview || !nview.IsOwner()) return false;
        ZDO zdo = nview.GetZDO();
        float vida = zdo.GetFloat(ZDOVars.s_health, maxHealth);
        if (vida <= 0f) return false;
        zdo.Set(ZDOVars.s_health, vida - dano);
        return vida - dano <= 0f;
    }

    // Spawns the drops (and what it turns into) where it stood, then removes it.
    public static void Quebrar(Component obj, DropTable drops, GameObject vira = null)
    {
        Transform t = obj.transform;
        if (vira) UnityEngine.Object.Instantiate(vira, t.position, t.rotation);
        if (drops != null)
            foreach (GameObject item in drops.GetDropList())
                UnityEngine.Object.Instantiate(item, t.position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.5f, UnityEngine.Random.Range(-0.5f, 0.5f)), Quaternion.identity);
        ZNetScene.Sumir(obj.gameObject);
    }
}

public class TreeBase : MonoBehaviour, IDestructible
{
    public float m_health = 100f;
    public HitData.DamageModifiers m_damageModifiers = new HitData.DamageModifiers();
    public int m_minToolTier;
    public GameObject m_logPrefab;   // the fallen trunk (a TreeLog)
    public DropTable m_dropWhenDestroyed = new DropTable();
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => RPC_Damage(ZNet.LocalId, hit);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (Obra.Ferir(this, ref m_nview, m_health, Obra.Dano(hit, m_damageModifiers, m_minToolTier)))
            Obra.Quebrar(this, m_dropWhenDestroyed, m_logPrefab);
    }
}

public class TreeLog : MonoBehaviour, IDestructible
{
    public float m_health = 60f;
    public HitData.DamageModifiers m_damages = new HitData.DamageModifiers();
    public int m_minToolTier;
    public GameObject m_subLogPrefab;
    public DropTable m_dropWhenDestroyed = new DropTable();
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (Obra.Ferir(this, ref m_nview, m_health, Obra.Dano(hit, m_damages, m_minToolTier)))
            Obra.Quebrar(this, m_dropWhenDestroyed, m_subLogPrefab);
    }
}

public class MineRock : MonoBehaviour, IDestructible
{
    public float m_health = 100f;
    public HitData.DamageModifiers m_damageModifiers = new HitData.DamageModifiers();
    public int m_minToolTier;
    public DropTable m_dropItems = new DropTable();
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => RPC_Hit(ZNet.LocalId, hit, 0);

    // The stand-in rock is one hit area.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Hit(long sender, HitData hit, int hitAreaIndex)
    {
        if (Obra.Ferir(this, ref m_nview, m_health, Obra.Dano(hit, m_damageModifiers, m_minToolTier)))
            Obra.Quebrar(this, m_dropItems);
    }
}

public class MineRock5 : MonoBehaviour, IDestructible
{
    public float m_health = 100f;
    public HitData.DamageModifiers m_damageModifiers = new HitData.DamageModifiers();
    public int m_minToolTier;
    public DropTable m_dropItems = new DropTable();
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => DamageArea(0, hit);

    // The stand-in rock is one area; true when this hit breaks it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DamageArea(int hitAreaIndex, HitData hit)
    {
        if (!Obra.Ferir(this, ref m_nview, m_health, Obra.Dano(hit, m_damageModifiers, m_minToolTier))) return false;
        Obra.Quebrar(this, m_dropItems);
        return true;
    }
}

public class Destructible : MonoBehaviour, IDestructible
{
    public float m_health = 10f;
    public HitData.DamageModifiers m_damages = new HitData.DamageModifiers();
    public DestructibleType m_destructibleType;
    public int m_minToolTier;
    public GameObject m_spawnWhenDestroyed;
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => RPC_Damage(ZNet.LocalId, hit);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (Obra.Ferir(this, ref m_nview, m_health, Obra.Dano(hit, m_damages, m_minToolTier)))
            Obra.Quebrar(this, null, m_spawnWhenDestroyed);
    }
}

public class WearNTear : MonoBehaviour
{
    public float m_health = 100f;
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (hit != null && Obra.Ferir(this, ref m_nview, m_health, hit.m_damage.GetTotalDamage())) Obra.Quebrar(this, null);
    }
}

public class Ship : MonoBehaviour, IMonoUpdater
{
    public static readonly List<IMonoUpdater> Instances = new List<IMonoUpdater>();
    public ZNetView m_nview;
    public List<Player> m_players = new List<Player>();   // players on board (the host may add them)

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_players = new List<Player>();
    }

    private void OnEnable() => Instances.Add(this);
    private void OnDisable() => Instances.Remove(this);

    // On board: listed, or standing inside one of the ship's trigger volumes.
    public bool IsPlayerInBoat(Player player)
    {
        if (player == null) return false;
        if (m_players.Contains(player)) return true;
        Vector3 p = player.transform.position;
        foreach (Collider c in GetComponentsInChildren<Collider>())
            if (c.isTrigger && (c.bounds.ClosestPoint(p) - p).sqrMagnitude < 1e-4f) return true;
        return false;
    }

    public static Ship GetLocalShip()
    {
        Player p = Player.m_localPlayer;
        if (p == null) return null;
        foreach (IMonoUpdater u in Instances)
            if (u is Ship s && s && s.IsPlayerInBoat(p)) return s;
        return null;
    }
}

public class Vagon : MonoBehaviour
{
    public static readonly List<Vagon> m_instances = new List<Vagon>();
    public Transform m_attachPoint;
    public Vector3 m_attachOffset;
    public float m_detachDistance = 2f;
    public ZNetView m_nview;
    private GameObject m_attached;

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_attached = null;
    }

    private void OnEnable() => m_instances.Add(this);
    private void OnDisable() => m_instances.Remove(this);

    public bool CanAttach(GameObject go)
    {
        if (!go || !m_attachPoint || (transform.rotation * Vector3.up).y < 0.1f) return false;
        Humanoid h = go.GetComponent<Humanoid>();
        if (h && h.IsTeleporting()) return false;
        return Vector3.Distance(go.transform.position + m_attachOffset, m_attachPoint.position) < m_detachDistance;
    }

    public void AttachTo(GameObject go) => m_attached = go;
    public void Detach() => m_attached = null;
    public bool IsAttached() => m_attached;
    public bool IsAttached(Character character) => character && m_attached && m_attached == character.gameObject;

    // Pulled: turns toward the puller and keeps its attach point at the puller's hitch (on the ground plane).
    private void LateUpdate()
    {
        if (m_attached is null) return;
        if (!m_attached)
        {
            m_attached = null;
            return;
        }
        Vector3 hitch = m_attached.transform.position + m_attachOffset;
        Vector3 rumo = hitch - transform.position;
        rumo.y = 0f;
        if (rumo.sqrMagnitude > 0.01f) transform.rotation = Quaternion.LookRotation(rumo.normalized);
        if (!m_attachPoint) return;
        Vector3 d = hitch - m_attachPoint.position;
        d.y = 0f;
        transform.position += d;
    }
}

public class Chair : MonoBehaviour
{
    public string m_attachAnimation = "attach_chair";
    public Transform m_attachPoint;
    public bool m_inShip;

    // In use: a player sits attached on its attach point.
    public bool IsInUse()
    {
        if (!m_attachPoint) return false;
        foreach (Player p in Player.GetAllPlayers())
            if (p && p.IsAttached() && Vector3.Distance(p.transform.position, m_attachPoint.position) < 0.5f) return true;
        return false;
    }
}

public class Door : MonoBehaviour, Interactable
{
    public ItemDrop m_keyItem;
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    // Opens away from the user (state 1 or -1) or closes (0); a locked door needs its key in the user's inventory.
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || m_nview == null || !m_nview.IsValid()) return false;
        ZDO zdo = m_nview.GetZDO();
        int state = zdo.GetInt(ZDOVars.s_state);
        if (state == 0)
        {
            if (m_keyItem && (character == null || character.GetInventory() == null
                || !character.GetInventory().ContainsItemByName(m_keyItem.m_itemData.m_shared.m_name))) return false;
            Vector3 lado = character ? character.transform.position - transform.position : Vector3.zero;
            state = Vector3.Dot(transform.forward, lado) < 0f ? 1 : -1;
        }
        else
        {
            state = 0;
        }
        zdo.Set(ZDOVars.s_state, state);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

// Through a teleport: a player teleports (Player.TeleportTo), anyone else is moved at once.
internal static class Passagem
{
    public static bool Mover(Character c, Vector3 pos, Quaternion rot, bool distant)
    {
        if (c is Player p) return p.TeleportTo(pos, rot, distant);
        c.transform.position = pos;
        c.transform.rotation = rot;
        return true;
    }
}

// A dungeon entrance/exit: takes the user to m_targetPoint.
public class Teleport : MonoBehaviour, Interactable
{
    public Teleport m_targetPoint;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || !m_targetPoint || !character) return false;
        Transform t = m_targetPoint.transform;
        return Passagem.Mover(character, t.position + t.forward, t.rotation, false);
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

// A portal: sends the player to another portal with the same tag.
public class TeleportWorld : MonoBehaviour
{
    private static readonly List<TeleportWorld> s_portais = new List<TeleportWorld>();
    public bool m_allowAllItems;
    public float m_exitDistance = 1f;
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();
    private void OnEnable() => s_portais.Add(this);
    private void OnDisable() => s_portais.Remove(this);

    // The local player stepping into it goes through.
    private void Update()
    {
        Player p = Player.m_localPlayer;
        if (p && !p.IsTeleporting() && Vector3.Distance(p.transform.position, transform.position) < 1f) Teleport(p);
    }

    public string GetText() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetString(ZDOVars.s_tag) : "";

    public void SetText(string text)
    {
        if (m_nview && m_nview.IsValid()) m_nview.GetZDO().Set(ZDOVars.s_tag, text ?? "");
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Teleport(Player player)
    {
        // Ores and the like stay behind unless the portal lets everything through.
        if (!player || (!m_allowAllItems && player.GetInventory() != null && !player.GetInventory().IsTeleportable(false))) return;
        string tag = GetText();
        TeleportWorld alvo = s_portais.Find(p => p != this && p && p.GetText() == tag);
        if (!alvo) return;
        Transform t = alvo.transform;
        Passagem.Mover(player, t.position + t.forward * m_exitDistance + Vector3.up, t.rotation, true);
    }
}

public static class Cover
{
    // underRoof: something overhead; coverPercentage: share of upward rays (straight up and 8 slanted) that meet something.
    public static void GetCoverForPoint(Vector3 startPos, out float coverPercentage, out bool underRoof, float minCoverDistance = 0.5f)
    {
        underRoof = Bate(startPos, Vector3.up, minCoverDistance);
        int batidas = underRoof ? 1 : 0;
        for (int i = 0; i < 8; i++)
        {
            float a = i * MathF.PI / 4f;
            if (Bate(startPos, new Vector3(MathF.Cos(a), 1f, MathF.Sin(a)) * 0.7071f, minCoverDistance)) batidas++;
        }
        coverPercentage = batidas / 9f;
    }

    // A ray meeting anything but a character within 30 m.
    private static bool Bate(Vector3 from, Vector3 dir, float minDistance)
    {
        foreach (RaycastHit h in Physics.RaycastAll(from, dir, 30f, -1, QueryTriggerInteraction.Ignore))
            if (h.distance >= minDistance && h.collider && !h.collider.GetComponentInParent<Character>()) return true;
        return false;
    }
}

// A ward: inside an enabled one, only its creator and the permitted have access.
public class PrivateArea : MonoBehaviour
{
    public static readonly List<PrivateArea> m_allAreas = new List<PrivateArea>();
    public float m_radius = 10f;
    public bool m_wardEnabled;   // switched on
    public long m_creator;                                // player id
    public List<long> m_permitted = new List<long>();

    private void OnEnable() => m_allAreas.Add(this);
    private void OnDisable() => m_allAreas.Remove(this);

    public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false)
    {
        long eu = Player.m_localPlayer ? Player.m_localPlayer.GetPlayerID() : 0L;
        foreach (PrivateArea a in m_allAreas)
        {
            if (!a || !a.m_wardEnabled || a.m_creator == eu || a.m_permitted.Contains(eu)) continue;
            Vector3 d = a.transform.position - point;
            d.y = 0f;
            if (d.magnitude < a.m_radius + radius) return false;
        }
        return true;
    }
}
