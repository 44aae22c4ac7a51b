// Stand-in for Valheim's creature AI and body parts (BaseAI, MonsterAI, AnimalAI, Tameable, Pathfinding, ZSyncAnimation,
// CharacterAnimEvent, VisEquipment, Utils, IMonoUpdater; the game's types, global namespace): plain members the mod calls;
// straight-line paths, no animation; not the game's code.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface IMonoUpdater { }

public class BaseAI : MonoBehaviour
{
    public static int m_viewBlockMask;

    public ZNetView m_nview;
    public Pathfinding.AgentType m_pathAgentType;
    public float m_viewRange = 50f, m_viewAngle = 90f, m_hearRange = 9999f, m_moveMinAngle = 10f, m_jumpInterval, m_randomMoveRange = 5f;
    public bool m_smoothMovement = true, m_avoidWater = true, m_avoidFire, m_afraidOfFire, m_aggravatable = true, m_passiveAggresive, m_canBeAlerted = true;
    public string m_spawnMessage = "", m_deathMessage = "", m_alertedMessage = "";
    public EffectList m_idleSound = new EffectList(), m_alertedEffects = new EffectList();

    internal Character m_character;

    public virtual void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_character = GetComponent<Character>();
    }

    public virtual void OnDisable() { }

    protected void FixedUpdate() => UpdateAI(Time.deltaTime);

    // Thinks only on the machine that owns the creature.
    public virtual bool UpdateAI(float dt) => m_nview && m_nview.IsValid() && m_nview.IsOwner() && m_character;

    // Sides differ; a tamed creature sides with the players.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsEnemy(Character a, Character b)
    {
        if (!a || !b || a == b) return false;
        Character.Faction fa = a.IsTamed() ? Character.Faction.Players : a.m_faction;
        Character.Faction fb = b.IsTamed() ? Character.Faction.Players : b.m_faction;
        return fa != fb;
    }

    public static bool CanSeeTarget(Transform me, Vector3 eyePoint, float viewRange, float viewAngle, bool alerted, bool passiveAggresive, Character target)
    {
        if (!target) return false;
        Vector3 to = target.GetCenterPoint() - me.position;
        if (to.magnitude > viewRange) return false;
        if (!alerted && Vector3.Angle(new Vector3(to.x, 0f, to.z), me.forward) > viewAngle * 0.5f) return false;
        return !Physics.Linecast(eyePoint, target.GetCenterPoint(), m_viewBlockMask);
    }

    public void LookAt(Vector3 point)
    {
        if (m_character) m_character.SetLookDir(point - transform.position);
    }

    public bool IsLookingAt(Vector3 point, float minAngle, bool inverted = false)
    {
        Vector3 to = point - transform.position;
        to.y = 0f;
        return (Vector3.Angle(to, transform.forward) < minAngle) != inverted;
    }

    public void MoveTowards(Vector3 dir, bool run)
    {
        if (!m_character) return;
        m_character.SetMoveDir(dir);
        m_character.m_run = run;
        if (dir.sqrMagnitude > 0f) m_character.SetLookDir(dir);
    }

    // Straight at the point; true once within dist of it.
    public bool MoveTo(float dt, Vector3 point, float dist, bool run)
    {
        Vector3 to = point - transform.position;
        to.y = 0f;
        if (to.magnitude <= Mathf.Max(dist, 0.1f))
        {
            StopMoving();
            return true;
        }
        MoveTowards(to.normalized, run);
        return false;
    }

    public void StopMoving() => MoveTowards(Vector3.zero, false);
}

// Hunts the nearest enemy it sees within its view range and swings at it within reach, every two seconds at most.
public class MonsterAI : BaseAI
{
    public Character m_targetCreature;
    private float m_nextAttack;

    public override bool UpdateAI(float dt)
    {
        if (!base.UpdateAI(dt) || m_character.IsDead()) return false;
        Character t = m_targetCreature;
        if (!t || t.IsDead() || !IsEnemy(m_character, t) || Vector3.Distance(t.transform.position, transform.position) > m_viewRange)
            m_targetCreature = t = FindEnemy();
        if (!t)
        {
            StopMoving();
            return true;
        }
        Humanoid h = m_character as Humanoid;
        float reach = h?.GetCurrentWeapon()?.m_shared.m_attack?.m_attackRange ?? 1.5f;
        if (!MoveTo(dt, t.transform.position, reach + 0.5f, false)) return true;
        LookAt(t.GetCenterPoint());
        if (h && Time.time >= m_nextAttack && h.StartAttack(t, false)) m_nextAttack = Time.time + 2f;
        return true;
    }

    private Character FindEnemy()
    {
        Character best = null;
        float bestDist = m_viewRange;
        foreach (Character c in Character.GetAllCharacters())
        {
            float d = Vector3.Distance(c.transform.position, transform.position);
            if (c.IsDead() || d >= bestDist || !IsEnemy(m_character, c)
                || !CanSeeTarget(transform, m_character.m_eye.position, m_viewRange, m_viewAngle, true, false, c)) continue;
            best = c;
            bestDist = d;
        }
        return best;
    }
}

public class AnimalAI : BaseAI { }

public class Tameable : MonoBehaviour
{
    public EffectList m_petEffect = new EffectList();
}

// The host puts one in the world; paths are the straight line.
public class Pathfinding : MonoBehaviour
{
    public enum AgentType { Humanoid }

    public static Pathfinding instance;

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public bool GetPath(Vector3 from, Vector3 to, List<Vector3> path, AgentType agentType, bool requireFullPath = false, bool cleanup = true, bool havePath = false)
    {
        // This always succeeds with the two-point straight line from start to end and ignores the
        // agent type and flags; the game searches its navigation mesh and can return false when no
        // path is found.
        path.Clear();
        path.Add(from);
        path.Add(to);
        return true;
    }
}

public class ZSyncAnimation : MonoBehaviour
{
    public Animator m_animator;

    /// <summary>
    /// These set only the local Animator; the game's ZSyncAnimation also writes the value to the
    /// object's ZDO so other peers see it.
    /// </summary>
    public void SetBool(string name, bool value)
    {
        if (m_animator) m_animator.SetBool(name, value);
    }

    public void SetTrigger(string name)
    {
        if (m_animator) m_animator.SetTrigger(name);
    }

    public void SetSpeed(float speed) { }   // no animation plays here
}

public class CharacterAnimEvent : MonoBehaviour
{
    public float m_pauseTimer;

    public void FreezeFrame(float delay) => m_pauseTimer = delay;
}

// What the character wears and looks like; nothing is drawn, so the looks are not kept.
public class VisEquipment : MonoBehaviour
{
    public GameObject m_leftItemInstance, m_rightItemInstance;

    /// <summary>
    /// Every setter here ignores its argument; the game stores each value in the object's ZDO and
    /// then updates the shown model, hair or colours from it.
    /// </summary>
    public void SetModel(int index) { }
    public void SetHairItem(int hash) { }
    public void SetBeardItem(int hash) { }
    public void SetHairColor(Vector3 color) { }
    public void SetSkinColor(Vector3 color) { }
}

public static class Utils
{
    public static float DistanceXZ(Vector3 v0, Vector3 v1)
    {
        float dx = v1.x - v0.x, dz = v1.z - v0.z;
        return (float)System.Math.Sqrt(dx * dx + dz * dz);
    }

    // "Greydwarf(Clone)" -> "Greydwarf".
    public static string GetPrefabName(GameObject obj)
    {
        string n = obj.name;
        int i = n.IndexOf('(');
        return (i >= 0 ? n.Substring(0, i) : n).Trim();
    }
}
