// Stand-in for Valheim's combat data (HitData, Attack, IDestructible, DestructibleType, EffectList), skills (Skills) and status effects
// (SEMan, StatusEffect, SE_Stats) (the game's types, global namespace): plain members the mod calls; not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface IDestructible
{
    void Damage(HitData hit);
}

// None first: a Destructible's default.
public enum DestructibleType { None, Tree }

public class HitData
{
    // Chop and Pickaxe name the two kinds DamageModifiers carries.
    public enum DamageType { Chop, Pickaxe, Fire, Poison }

    // Normal first: a field's default.
    public enum DamageModifier { Normal, Resistant, VeryResistant, Immune, Ignore }

    public enum HitType { Undefined, Burning }

    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_chop, m_pickaxe, m_fire;

        public float GetTotalDamage() => m_blunt + m_slash + m_chop + m_pickaxe + m_fire;

        public void Modify(float multiplier)
        {
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_chop *= multiplier;
            m_pickaxe *= multiplier;
            m_fire *= multiplier;
        }
    }

    [Serializable]
    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    public struct DamageModifiers
    {
        public DamageModifier m_chop, m_pickaxe;

        public void Apply(List<DamageModPair> modifiers)
        {
            foreach (var p in modifiers ?? new List<DamageModPair>())
            {
                if (p.m_type == DamageType.Chop) m_chop = p.m_modifier;
                else if (p.m_type == DamageType.Pickaxe) m_pickaxe = p.m_modifier;
            }
        }

        internal static float Factor(DamageModifier m) => m switch
        {
            DamageModifier.Resistant => 0.5f,
            DamageModifier.VeryResistant => 0.25f,
            DamageModifier.Immune or DamageModifier.Ignore => 0f,
            _ => 1f,
        };
    }

    public DamageTypes m_damage;
    public bool m_blockable;
    public Vector3 m_point, m_dir;
    public float m_radius;
    public short m_toolTier;
    public Skills.SkillType m_skill;
    public HitType m_hitType;
    public int m_statusEffectHash;
    public Collider m_hitCollider;
    private Character m_attacker;

    /// <summary>
    /// Holds the attacker object itself; the game's HitData keeps the attacker's ZDOID and looks
    /// the character up through ZNetScene.
    /// </summary>
    public Character GetAttacker() => m_attacker ? m_attacker : null;
    public void SetAttacker(Character attacker) => m_attacker = attacker;
    public float GetTotalPhysicalDamage() => m_damage.m_blunt + m_damage.m_slash + m_damage.m_chop + m_damage.m_pickaxe;
    public float GetTotalElementalDamage() => m_damage.m_fire;
}

[Serializable]
public class Attack
{
    public float m_attackRange = 1.5f;
    public string m_drawAnimationState = "";
    public bool m_hitTerrain = true;

    internal Attack Clone() => (Attack)MemberwiseClone();
}

// No effect prefabs here: nothing is spawned.
[Serializable]
public class EffectList
{
    /// <summary>
    /// Both overloads always return an empty array and spawn nothing here; the game's EffectList
    /// instantiates the prefabs it lists and returns the created objects.
    /// </summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1) => new GameObject[0];

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent, float scale, int variant, ZDOID ownerID) => new GameObject[0];
}

public class Skills : MonoBehaviour
{
    // None first: an item's default skill.
    public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, Unarmed, Crossbows }

    [Serializable]
    public class SkillDef
    {
        public SkillType m_skill;
        public Sprite m_icon;
        public float m_increseStep = 1f;
    }

    public List<SkillDef> m_skills = new List<SkillDef>();
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_category = "";
    public Sprite m_icon;
    public float m_ttl;   // seconds; 0 lasts until removed
    internal float m_time;
    private int m_nameHash;

    public int NameHash() => m_nameHash != 0 ? m_nameHash : m_nameHash = (name ?? "").GetStableHashCode();
    internal void SetNameHash(int hash) => m_nameHash = hash;
    public float GetRemaningTime() => m_ttl - m_time;
    internal StatusEffect Clone() => (StatusEffect)MemberwiseClone();
}

public class SE_Stats : StatusEffect
{
    public float m_healthUpFront;
    public float m_healthOverTime;   // spread over m_ttl
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_addMaxCarryWeight;
    public List<HitData.DamageModPair> m_mods = new List<HitData.DamageModPair>();
}

// A character's status effects: each runs for its ttl; SE_Stats heal and change regen and carry weight.
public class SEMan
{
    private static readonly string[] s_known = { "Burning", "CampFire", "Encumbered", "Poison", "Rested" };
    public static readonly int s_statusEffectBurning = "Burning".GetStableHashCode();
    public static readonly int s_statusEffectCampFire = "CampFire".GetStableHashCode();
    public static readonly int s_statusEffectEncumbered = "Encumbered".GetStableHashCode();
    public static readonly int s_statusEffectPoison = "Poison".GetStableHashCode();
    public static readonly int s_statusEffectRested = "Rested".GetStableHashCode();

    public Character m_character;
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public SEMan(Character character) => m_character = character;

    internal void Update(float dt)
    {
        foreach (var se in m_statusEffects.ToList())
        {
            se.m_time += dt;
            if (se is SE_Stats st && st.m_healthOverTime > 0f && st.m_ttl > 0f) m_character.Heal(st.m_healthOverTime / st.m_ttl * dt);
            if (se.m_ttl > 0f && se.m_time >= se.m_ttl) m_statusEffects.Remove(se);
        }
    }

    // An effect known only by its hash gets a plain one of that name.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f, short worldLevel = 0)
    {
        // The level arguments are ignored here; the game looks the hash up in ObjectDB and returns
        // null without adding anything when no effect has that hash.
        StatusEffect have = GetStatusEffect(nameHash);
        if (have != null) return AddStatusEffect(have, resetTime);
        var se = new StatusEffect();
        se.name = se.m_name = s_known.FirstOrDefault(n => n.GetStableHashCode() == nameHash) ?? nameHash.ToString();
        se.SetNameHash(nameHash);
        m_statusEffects.Add(se);
        return se;
    }

    public StatusEffect AddStatusEffect(StatusEffect statusEffect, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        if (statusEffect == null) return null;
        StatusEffect have = GetStatusEffect(statusEffect.NameHash());
        if (have != null)
        {
            if (resetTime) have.m_time = 0f;
            return have;
        }
        StatusEffect se = statusEffect.Clone();
        se.m_time = 0f;
        m_statusEffects.Add(se);
        if (se is SE_Stats st && st.m_healthUpFront > 0f) m_character.Heal(st.m_healthUpFront);
        return se;
    }

    public bool RemoveStatusEffect(int nameHash, bool quiet = false) => m_statusEffects.RemoveAll(se => se.NameHash() == nameHash) > 0;
    public StatusEffect GetStatusEffect(int nameHash) => m_statusEffects.Find(se => se.NameHash() == nameHash);
    public List<StatusEffect> GetStatusEffects() => m_statusEffects;
    public bool HaveStatusEffect(int nameHash) => GetStatusEffect(nameHash) != null;
    public bool HaveStatusEffectCategory(string cat) => m_statusEffects.Exists(se => se.m_category == cat);

    private IEnumerable<SE_Stats> Stats => m_statusEffects.OfType<SE_Stats>();

    public void ModifyHealthRegen(ref float regenMultiplier)
    {
        foreach (var st in Stats) regenMultiplier *= st.m_healthRegenMultiplier;
    }

    public void ModifyStaminaRegen(ref float staminaMultiplier)
    {
        foreach (var st in Stats) staminaMultiplier *= st.m_staminaRegenMultiplier;
    }

    public void ModifyMaxCarryWeight(float baseLimit, ref float limit)
    {
        foreach (var st in Stats) limit += st.m_addMaxCarryWeight;
    }

    // No effect here carries armour or skill changes.
    public void ApplyArmorMods(ref float armor) { }
    public void ModifyRaiseSkill(Skills.SkillType skill, ref float value) { }
    public void ModifySkillLevel(Skills.SkillType skill, ref float level) { }
}
