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

// What the breakable objects share: a hit's chop and pickaxe damage (after tool tier and modifiers) lowers the health kept
// in the owner's ZDO; at 0 the object breaks.
internal static class Obra
{
    // True when this hit takes the health to 0.
    public static bool Ferir(ZNetView nview, float maxHealth, HitData hit, HitData.DamageModifiers mods, int minToolTier)
    {
        if (hit == null || hit.m_toolTier < minToolTier || !nview || !nview.IsOwner()) return false;
        float dano = hit.m_damage.m_chop * HitData.DamageModifiers.Factor(mods.m_chop) + hit.m_damage.m_pickaxe * HitData.DamageModifiers.Factor(mods.m_pickaxe);
        ZDO zdo = nview.GetZDO();
        float vida = zdo.GetFloat(ZDOVars.s_health, maxHealth);
        if (dano <= 0f || vida <= 0f) return false;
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
        if (Obra.Ferir(m_nview, m_health, hit, m_damageModifiers, m_minToolTier))
            Obra.Quebrar(this, m_dropWhenDestroyed, m_logPrefab);
    }
}

public class TreeLog : MonoBehaviour, IDestructible
{
    public float m_health = 60f;
    public HitData.DamageModifiers m_damages = new HitData.DamageModifiers();
    public int m_minToolTier;
    public DropTable m_dropWhenDestroyed = new DropTable();
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (Obra.Ferir(m_nview, m_health, hit, m_damages, m_minToolTier))
            Obra.Quebrar(this, m_dropWhenDestroyed);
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
        if (Obra.Ferir(m_nview, m_health, hit, m_damageModifiers, m_minToolTier))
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
        if (!Obra.Ferir(m_nview, m_health, hit, m_damageModifiers, m_minToolTier)) return false;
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
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit)
    {
        if (Obra.Ferir(m_nview, m_health, hit, m_damages, m_minToolTier)) Obra.Quebrar(this, null);
    }
}

// No building piece here takes damage (none is an IDestructible): only the method the mod patches.
public class WearNTear : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) { }
}

public class Ship : MonoBehaviour, IMonoUpdater
{
    public static readonly List<IMonoUpdater> Instances = new List<IMonoUpdater>();
    public ZNetView m_nview;

    private void Awake() => m_nview = GetComponent<ZNetView>();

    private void OnEnable() => Instances.Add(this);
    private void OnDisable() => Instances.Remove(this);

    // On board: standing inside one of the ship's trigger volumes.
    public bool IsPlayerInBoat(Player player)
    {
        if (player == null) return false;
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

    private void Awake() => m_nview = GetComponent<ZNetView>();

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

public class Chair : MonoBehaviour, Interactable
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

    // A player using a free seat sits on it.
    public bool Interact(Humanoid human, bool hold, bool alt)
    {
        if (hold || !m_attachPoint || IsInUse() || !(human is Player p)) return false;
        p.AttachStart(m_attachPoint, m_attachAnimation);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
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

// A dungeon entrance/exit: takes the user to m_targetPoint (a player teleports, anyone else is moved at once).
public class Teleport : MonoBehaviour, Interactable
{
    public Teleport m_targetPoint;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || !m_targetPoint || !character) return false;
        Transform t = m_targetPoint.transform;
        if (character is Player p) return p.TeleportTo(t.position + t.forward, t.rotation, false);
        character.transform.position = t.position + t.forward;
        character.transform.rotation = t.rotation;
        return true;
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

    private string GetText() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetString(ZDOVars.s_tag) : "";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Teleport(Player player)
    {
        if (!player) return;
        string tag = GetText();
        TeleportWorld alvo = s_portais.Find(p => p != this && p && p.GetText() == tag);
        if (!alvo) return;
        Transform t = alvo.transform;
        player.TeleportTo(t.position + t.forward * m_exitDistance + Vector3.up, t.rotation, true);
    }
}

public static class Cover
{
    // underRoof: something (not a character) within 30 m straight up; the cover is all or nothing.
    public static void GetCoverForPoint(Vector3 startPos, out float coverPercentage, out bool underRoof, float minCoverDistance = 0.5f)
    {
        underRoof = false;
        foreach (RaycastHit h in Physics.RaycastAll(startPos, Vector3.up, 30f, -1, QueryTriggerInteraction.Ignore))
            if (h.distance >= minCoverDistance && h.collider && !h.collider.GetComponentInParent<Character>()) underRoof = true;
        coverPercentage = underRoof ? 1f : 0f;
    }
}

// No wards here: every point is open to the local player.
public class PrivateArea : MonoBehaviour
{
    public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false) => true;
}
