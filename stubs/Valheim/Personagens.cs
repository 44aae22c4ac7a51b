// Stand-in for Valheim's Character/Humanoid/Player/PlayerController (the game's types, global namespace): plain members the mod calls;
// not the game's code. Health, hits and death, worn items, a straight-line walk and the player's stamina; no animation or physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public class Character : MonoBehaviour, IDestructible
{
    // Players must stay first (a Character's default); the others name the sides the host gives its creatures.
    public enum Faction { Players, AnimalsVeg, ForestMonsters, Boss }

    private static readonly List<Character> s_characters = new List<Character>();

    public string m_name = "";
    public string m_group = "";
    public Faction m_faction;
    public bool m_boss;
    public string m_defeatSetGlobalKey = "";   // the world's key its death sets
    protected Transform m_attachPoint;          // the seat it sat on (Player.AttachStart)
    public Transform m_eye;
    public Rigidbody m_body;
    public ZNetView m_nview;
    public ZSyncAnimation m_zanim;
    public SEMan m_seman;
    public HitData m_lastHit;
    public Vector3 m_moveDir;
    public bool m_running;
    public Action<float, Character> m_onDamaged;

    internal bool m_run;
    internal float m_stamina;
    private BaseAI m_baseAI;
    private float m_health = 100f, m_maxHealth = 100f;
    private bool m_dead, m_tamed;
    protected bool m_crouchToggled;   // the player's crouch key toggles it
    private Vector3 m_velocity;
    private readonly Dictionary<Skills.SkillType, float> m_skillLevels = new Dictionary<Skills.SkillType, float>();

    protected virtual void Awake()
    {
        s_characters.Add(this);
        m_nview = GetComponent<ZNetView>();
        m_body = GetComponent<Rigidbody>();
        m_zanim = GetComponent<ZSyncAnimation>();
        m_baseAI = GetComponent<BaseAI>();
        m_seman = new SEMan(this);
        if (!m_eye) m_eye = transform;
    }

    protected virtual void OnDestroy() => s_characters.Remove(this);

    // Only the owner moves it and runs its status effects.
    protected virtual void FixedUpdate()
    {
        if (m_nview && !m_nview.IsOwner()) return;
        m_seman.Update(Time.deltaTime);
        UpdateMotion();
    }

    public static List<Character> GetAllCharacters() => s_characters;

    // Host hook (the game's name): a tamed creature.
    public void SetTamed(bool tamed) => m_tamed = tamed;

    public BaseAI GetBaseAI() => m_baseAI;
    public SEMan GetSEMan() => m_seman;
    public ZDOID GetZDOID() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().m_uid : default;
    public int GetLevel() => 1;   // no starred creatures here
    public bool IsBoss() => m_boss;
    public bool IsTamed() => m_tamed;
    public bool IsDead() => m_dead;
    public virtual bool IsPlayer() => false;
    public virtual bool IsTeleporting() => false;
    public virtual bool InAttack() => false;
    public virtual bool IsBlocking() => false;

    // No water, flight, ships underfoot, dodges or staggers in the stand-in world.
    public bool IsFlying() => false;
    public bool IsSwimming() => false;
    public bool IsOnGround() => true;
    public bool IsAttachedToShip() => false;
    public bool InDodge() => false;
    public bool IsStaggering() => false;
    public Ship GetStandingOnShip() => null;
    // Seated while still on the seat's attach point: moving off it stands up.
    [MethodImpl(MethodImplOptions.NoInlining)] public bool IsAttached() => m_attachPoint && Vector3.Distance(transform.position, m_attachPoint.position) < 0.5f;
    [MethodImpl(MethodImplOptions.NoInlining)] public bool IsCrouching() => m_crouchToggled;

    // Dungeons sit high above the world.
    public bool InInterior() => transform.position.y > 3000f;

    // In an emote while the character's ZDO names one.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool InEmote() => m_nview && m_nview.IsValid() && !string.IsNullOrEmpty(m_nview.GetZDO().GetString(ZDOVars.s_emote, ""));

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsEncumbered() => m_seman != null && m_seman.HaveStatusEffect(SEMan.s_statusEffectEncumbered);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CanMove() => !IsDead() && !IsAttached();

    public Vector3 GetCenterPoint() => transform.position + Vector3.up * 0.9f;
    public Vector3 GetTopPoint() => transform.position + Vector3.up * 1.8f;
    public float GetRadius() => 0.5f;
    public Vector3 GetVelocity() => m_velocity;

    // Its name, or the one its ZDO overrides it with.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverName()
    {
        string name = m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetString(ZDOVars.s_overrideHoverName, m_name) : m_name;
        return Localization.instance.Localize(name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => GetHoverName();

    // ---- health ----
    public float GetHealth() => m_health;
    public void SetHealth(float health) => m_health = health;
    public float GetMaxHealth() => m_maxHealth;
    public void SetMaxHealth(float health) => m_maxHealth = health;
    public float GetHealthPercentage() => m_maxHealth > 0f ? m_health / m_maxHealth : 0f;

    public void Heal(float hp, bool showText = true)
    {
        if (!IsDead()) m_health = Mathf.Min(m_health + hp, m_maxHealth);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => RPC_Damage(0L, hit);

    // The hit lands: resistances, then (players only) armour, fire, and the health lost.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (hit == null || IsDead()) return;
        m_lastHit = hit;
        var mods = new HitData.DamageModifiers();
        ApplyArmorDamageMods(ref mods);
        hit.m_damage.m_chop *= HitData.DamageModifiers.Factor(mods.m_chop);
        hit.m_damage.m_pickaxe *= HitData.DamageModifiers.Factor(mods.m_pickaxe);
        if (IsPlayer())
        {
            float armor = GetBodyArmor();
            float total = hit.m_damage.GetTotalDamage();
            if (total > 0f) hit.m_damage.Modify(Mathf.Max(0f, total - armor) / total);
            DamageArmorDurability(hit);
        }
        if (hit.m_damage.m_fire > 0f) AddFireDamage(hit.m_damage.m_fire);
        ApplyDamage(hit, true, true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects, HitData.DamageModifier mod = HitData.DamageModifier.Normal)
    {
        if (IsDead()) return;
        float damage = hit.m_damage.GetTotalDamage();
        m_health -= damage;
        m_onDamaged?.Invoke(damage, hit.GetAttacker());
        CheckDeath();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CheckDeath()
    {
        if (!IsDead() && GetHealth() <= 0f) OnDeath();
    }

    // A creature that dies leaves the world.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnDeath()
    {
        m_dead = true;
        if (!string.IsNullOrEmpty(m_defeatSetGlobalKey) && ZoneSystem.instance) ZoneSystem.instance.SetGlobalKey(m_defeatSetGlobalKey);
        ZNetScene.Sumir(gameObject);
    }

    internal void MarkDead() => m_dead = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddFireDamage(float damage) => m_seman.AddStatusEffect(SEMan.s_statusEffectBurning, true);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual float GetBodyArmor() => 0f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyArmorDamageMods(ref HitData.DamageModifiers mods) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DamageArmorDurability(HitData hit) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnNearFire(Vector3 point) { }   // a fire's warmth is not modelled here

    // ---- stamina (a plain Character has none and never runs short) ----
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual float GetMaxStamina() => 0f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool HaveStamina(float amount = 0f) => true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void UseStamina(float stamina) { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetStaminaPercentage() => GetMaxStamina() > 0f ? m_stamina / GetMaxStamina() : 1f;

    // ---- skills: a level per skill, raised by what is given, factor = level / 100 ----
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RaiseSkill(Skills.SkillType skill, float value = 1f)
    {
        if (skill != Skills.SkillType.None) m_skillLevels[skill] = Mathf.Min(100f, GetSkillLevel(skill) + value);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetSkillLevel(Skills.SkillType skillType) => m_skillLevels.TryGetValue(skillType, out float l) ? l : 0f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetSkillFactor(Skills.SkillType skill) => GetSkillLevel(skill) / 100f;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public float GetRandomSkillFactor(Skills.SkillType skill) => 0.4f + 0.6f * GetSkillFactor(skill);

    // ---- movement: a straight walk along m_moveDir, no physics ----
    public void SetMoveDir(Vector3 dir) => m_moveDir = dir;

    public void Jump(bool force = false) { }   // nothing to jump over without physics

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLookDir(Vector3 dir, float transitionTime = 0f)
    {
        if (dir.x * dir.x + dir.z * dir.z > 1e-6f) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0f, dir.z));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool CheckRun(Vector3 moveDir, float dt) => m_run && moveDir.magnitude > 0.1f && !IsEncumbered() && HaveStamina();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateMotion()
    {
        float dt = Time.deltaTime;
        m_running = CheckRun(m_moveDir, dt);
        Vector3 dir = m_moveDir.magnitude > 1f ? m_moveDir.normalized : m_moveDir;
        m_velocity = CanMove() ? dir * (m_running ? 7f : 4f) : Vector3.zero;
        if (m_velocity.sqrMagnitude > 0f) transform.position += m_velocity * dt;
    }
}

public class Humanoid : Character
{
    [Serializable] public class ItemSet { }
    [Serializable] public class RandomItem { }

    public GameObject[] m_defaultItems = new GameObject[0];
    public GameObject[] m_randomWeapon = new GameObject[0];
    public GameObject[] m_randomArmor = new GameObject[0];
    public GameObject[] m_randomShield = new GameObject[0];
    public ItemSet[] m_randomSets = new ItemSet[0];
    public RandomItem[] m_randomItems = new RandomItem[0];
    public EffectList m_pickupEffects = new EffectList();

    public Inventory m_inventory;
    public VisEquipment m_visEquipment;
    public ItemDrop.ItemData m_rightItem, m_leftItem, m_helmetItem, m_chestItem, m_legItem, m_shoulderItem, m_utilityItem, m_trinketItem, m_ammoItem;
    public HashSet<StatusEffect> m_equipmentStatusEffects = new HashSet<StatusEffect>();
    public Attack m_currentAttack;
    public float m_attackDrawTime;
    public bool m_blocking;

    private float m_attackEnd;

    protected override void Awake()
    {
        base.Awake();
        m_inventory = new Inventory("Inventory", 8, 4);
        m_visEquipment = GetComponent<VisEquipment>();
    }

    public Inventory GetInventory() => m_inventory;
    public override bool IsBlocking() => m_blocking;
    public override bool InAttack() => m_currentAttack != null && Time.time < m_attackEnd;
    public void SetHair(string hair) { }   // looks are not kept: nothing is drawn
    public void SetBeard(string beard) { }
    public void SetupEquipment() => UpdateEquipmentStatusEffects();

    // Drawing a bow takes a second.
    public float GetAttackDrawPercentage() => Mathf.Clamp01(m_attackDrawTime);

    private ItemDrop.ItemData.ItemType? LeftType => m_leftItem?.m_shared.m_itemType;

    // Bare hands when nothing is held, as the game's unarmed weapon: fists deal a small blunt damage.
    private static readonly ItemDrop.ItemData s_unarmed = new ItemDrop.ItemData
    {
        m_shared = { m_name = "Unarmed", m_itemType = ItemDrop.ItemData.ItemType.OneHandedWeapon, m_skillType = Skills.SkillType.Unarmed, m_useDurability = false,
            m_damages = { m_blunt = 5f } },
    };

    public ItemDrop.ItemData GetCurrentWeapon() =>
        m_rightItem ?? (m_leftItem != null && LeftType != ItemDrop.ItemData.ItemType.Shield ? m_leftItem : s_unarmed);

    public ItemDrop.ItemData GetCurrentBlocker() => LeftType == ItemDrop.ItemData.ItemType.Shield ? m_leftItem : GetCurrentWeapon();

    public bool BlockAttack(HitData hit, Character attacker) => IsBlocking() && GetCurrentBlocker() != null;

    // The worn slots: the item fields m_...Item.
    private static readonly System.Reflection.FieldInfo[] s_slots = typeof(Humanoid).GetFields()
        .Where(f => f.FieldType == typeof(ItemDrop.ItemData) && f.Name.EndsWith("Item")).ToArray();

    private IEnumerable<ItemDrop.ItemData> Worn() => s_slots.Select(f => (ItemDrop.ItemData)f.GetValue(this)).Where(i => i != null);

    public bool IsItemEquiped(ItemDrop.ItemData item) => item != null && Worn().Contains(item);

    // The item goes to the slot its type wears in; two-handed ones free the other hand.
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return false;
        switch (item.m_shared.m_itemType)
        {
            case ItemDrop.ItemData.ItemType.Helmet: Put(ref m_helmetItem, item); break;
            case ItemDrop.ItemData.ItemType.Chest: Put(ref m_chestItem, item); break;
            case ItemDrop.ItemData.ItemType.Legs: Put(ref m_legItem, item); break;
            case ItemDrop.ItemData.ItemType.Shoulder: Put(ref m_shoulderItem, item); break;
            case ItemDrop.ItemData.ItemType.Utility: Put(ref m_utilityItem, item); break;
            case ItemDrop.ItemData.ItemType.Trinket: Put(ref m_trinketItem, item); break;
            case ItemDrop.ItemData.ItemType.Ammo: Put(ref m_ammoItem, item); break;
            case ItemDrop.ItemData.ItemType.Shield:
                if (m_rightItem?.m_shared.m_itemType == ItemDrop.ItemData.ItemType.TwoHandedWeapon) Put(ref m_rightItem, null);
                Put(ref m_leftItem, item);
                break;
            case ItemDrop.ItemData.ItemType.TwoHandedWeapon:
                Put(ref m_leftItem, null);
                Put(ref m_rightItem, item);
                break;
            case ItemDrop.ItemData.ItemType.OneHandedWeapon:
            case ItemDrop.ItemData.ItemType.Torch:
                if (m_leftItem != null && LeftType != ItemDrop.ItemData.ItemType.Shield) Put(ref m_leftItem, null);
                Put(ref m_rightItem, item);
                break;
            default:
                // Bows and left-hand two-handers take both hands, held in the left.
                if (item.m_shared.m_itemType != ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft
                    && item.m_shared.m_skillType is not (Skills.SkillType.Bows or Skills.SkillType.Crossbows)) return false;
                Put(ref m_rightItem, null);
                Put(ref m_leftItem, item);
                break;
        }
        item.m_equipped = true;
        UpdateEquipmentStatusEffects();
        return true;
    }

    private static void Put(ref ItemDrop.ItemData slot, ItemDrop.ItemData item)
    {
        if (slot != null && slot != item) slot.m_equipped = false;
        slot = item;
    }

    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null) return;
        foreach (var f in s_slots)
            if (f.GetValue(this) == item) f.SetValue(this, null);
        item.m_equipped = false;
        UpdateEquipmentStatusEffects();
    }

    public void UnequipAllItems()
    {
        foreach (var item in Worn().ToList()) UnequipItem(item, false);
    }

    // The worn items' status effects are on while worn.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateEquipmentStatusEffects()
    {
        var now = new HashSet<StatusEffect>(Worn().Select(i => i.m_shared.m_equipStatusEffect).Where(se => se));
        foreach (var old in m_equipmentStatusEffects)
            if (!now.Contains(old)) m_seman.RemoveStatusEffect(old.NameHash(), true);
        foreach (var se in now)
            if (!m_equipmentStatusEffects.Contains(se)) m_seman.AddStatusEffect(se);
        m_equipmentStatusEffects = now;
    }

    // The item leaves the inventory (nothing is thrown into the world here).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DropItem(Inventory inventory, ItemDrop.ItemData item, int amount)
    {
        if (inventory == null || item == null) return false;
        if (IsItemEquiped(item)) UnequipItem(item, false);
        return inventory.RemoveItem(item);
    }

    // Swings the current weapon (bows use one ammo): the target, or with none the nearest thing in front that can be hit,
    // takes the hit at once when within reach.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool StartAttack(Character target, bool secondaryAttack)
    {
        ItemDrop.ItemData weapon = GetCurrentWeapon();
        if (weapon == null || InAttack() || IsDead() || (secondaryAttack && !weapon.HaveSecondaryAttack())) return false;
        string ammoType = weapon.m_shared.m_ammoType;
        if (!string.IsNullOrEmpty(ammoType))
        {
            ItemDrop.ItemData ammo = m_inventory.GetAmmoItem(ammoType, null);
            if (ammo == null) return false;
            m_inventory.RemoveOneItem(ammo);
        }
        m_currentAttack = weapon.m_shared.m_attack != null ? weapon.m_shared.m_attack.Clone() : new Attack();
        m_attackEnd = Time.time + 0.5f;
        float reach = m_currentAttack.m_attackRange + GetRadius();
        Collider col = null;
        IDestructible victim = !target ? InFront(reach, out col)
            : !target.IsDead() && Vector3.Distance(GetCenterPoint(), target.GetCenterPoint()) <= reach + target.GetRadius() ? target : null;
        if (victim == null) return true;
        Vector3 point = target ? target.GetCenterPoint() : col.ClosestPoint(GetCenterPoint());
        var hit = new HitData
        {
            m_damage = weapon.GetDamage(),
            m_point = point,
            m_dir = (point - transform.position).normalized,
            m_skill = weapon.m_shared.m_skillType,
            m_toolTier = (short)weapon.m_shared.m_toolTier,
            m_blockable = true,
            m_hitCollider = col,
        };
        hit.m_damage.Modify(GetRandomSkillFactor(weapon.m_shared.m_skillType));
        hit.SetAttacker(this);
        victim.Damage(hit);
        return true;
    }

    // The nearest collider within reach and 60 degrees of facing whose object takes damage, this one left out.
    private IDestructible InFront(float reach, out Collider col)
    {
        IDestructible best = null;
        col = null;
        float bestDist = float.MaxValue;
        Vector3 c = GetCenterPoint();
        foreach (Collider k in Physics.OverlapSphere(c, reach, -1, QueryTriggerInteraction.Ignore))
        {
            IDestructible d = k.GetComponentInParent<IDestructible>();
            Vector3 to = k.ClosestPoint(c) - c;
            float dist = to.magnitude;
            to.y = 0f;
            if (d == null || d == (IDestructible)this || (d is Character ch && ch.IsDead()) || dist >= bestDist
                || (to.sqrMagnitude > 0.01f && Vector3.Angle(to, transform.forward) > 60f)) continue;
            best = d;
            col = k;
            bestDist = dist;
        }
        return best;
    }
}

public class Player : Humanoid
{
    public class Food { }

    public static Player m_localPlayer;
    // Host hook: where Save() writes and Load() reads the character's data (<folder>/<name>.txt); null keeps it in memory.
    public static string s_characterFolder;
    private static readonly List<Player> s_players = new List<Player>();

    public float m_baseHP = 25f;
    public float m_baseStamina = 50f;
    public float m_staminaRegen = 5f;
    public float m_staminaRegenDelay = 1f;
    public float m_staminaRegenTimeMultiplier = 1f;
    public float m_runStaminaDrain = 10f;
    public float m_encumberedStaminaDrain = 10f;
    public float m_maxInteractDistance = 5f;
    public Dictionary<string, string> m_customData = new Dictionary<string, string>();
    public bool m_isLoading;
    // Host hook (the game's field): the object the player looks at.
    public GameObject m_hovering;
    // Host hook (the game's field): the biome where the player stands.
    public Heightmap.Biome m_currentBiome = Heightmap.Biome.Meadows;

    private long m_playerID;
    private string m_playerName = "";
    private float m_maxCarryWeight = 300f;
    private float m_staminaRegenTimer;
    private bool m_teleporting;
    private float m_teleportEnd;
    private Vector3 m_teleportPos;
    private Quaternion m_teleportRot;
    private Skills m_skills;
    private readonly List<Food> m_foods = new List<Food>();
    private Vector3? m_emotePos;   // where the running emote began

    // The game's emotes the mod knows, by their chat name: true for the one-shots, false for those held until the player moves.
    public static readonly Dictionary<string, bool> s_emotes = new Dictionary<string, bool>
    {
        ["wave"] = true, ["cheer"] = true, ["point"] = true, ["thumbsup"] = true, ["blowkiss"] = true, ["flex"] = true, ["challenge"] = true,
        ["toast"] = true, ["sit"] = false, ["dance"] = false, ["headbang"] = false, ["kneel"] = false, ["rest"] = false,
    };

    protected override void Awake()
    {
        base.Awake();
        s_players.Add(this);
        m_skills = GetComponent<Skills>();
        SetMaxHealth(m_baseHP);
        SetHealth(m_baseHP);
        m_stamina = GetMaxStamina();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_players.Remove(this);
        if (m_localPlayer == this) m_localPlayer = null;
    }

    // Stamina comes back after the delay; a teleport lands after two seconds; moving ends an emote.
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (m_emotePos.HasValue && transform.position != m_emotePos.Value) StopEmote();
        float dt = Time.deltaTime;
        if (m_staminaRegenTimer > 0f) m_staminaRegenTimer -= dt;
        else m_stamina = Mathf.Min(GetMaxStamina(), m_stamina + m_staminaRegen * dt);
        if (m_teleporting && Time.time >= m_teleportEnd)
        {
            transform.position = m_teleportPos;
            transform.rotation = m_teleportRot;
            m_teleporting = false;
        }
    }

    // The local player's keys: crouch (a press toggles it), attack (a swing), and the use key (E) on what it looks at:
    // a press interacts, holding it keeps interacting (hold).
    private void Update()
    {
        if (this != m_localPlayer || !TakeInput()) return;
        if (Input.GetKeyDown(KeyCode.LeftControl)) m_crouchToggled = !m_crouchToggled;
        if (Input.GetKeyDown(KeyCode.Mouse0)) StartAttack(null, false);
        if (!m_hovering) return;
        bool down = Input.GetKeyDown(KeyCode.E);
        if (down || Input.GetKey(KeyCode.E)) m_hovering.GetComponentInParent<Interactable>()?.Interact(this, !down, false);
    }

    // Host hooks (the game's names): who this player is, and that it is the local one.
    public void SetPlayerID(long playerID, string name)
    {
        m_playerID = playerID;
        m_playerName = name;
    }

    public void SetLocalPlayer() => m_localPlayer = this;

    // A seat's use: the player sits on its attach point.
    public void AttachStart(Transform attachPoint, string attachAnimation)
    {
        m_attachPoint = attachPoint;
        transform.position = attachPoint.position;
        transform.rotation = attachPoint.rotation;
    }

    // The emote goes to the player's ZDO, where others read it, with a new id each time.
    public void StartEmote(string emote, bool oneshot = true)
    {
        ZDO zdo = m_nview.GetZDO();
        zdo.Set(ZDOVars.s_emote, emote);
        zdo.Set(ZDOVars.s_emoteID, zdo.GetInt(ZDOVars.s_emoteID) + 1);
        zdo.Set(ZDOVars.s_emoteOneshot, oneshot);
        m_emotePos = transform.position;
    }

    public void StopEmote()
    {
        m_emotePos = null;
        m_nview.GetZDO().Set(ZDOVars.s_emote, "");
    }

    // What portals and dungeon doors call: the player is teleporting until it lands at the spot.
    public bool TeleportTo(Vector3 pos, Quaternion rot, bool distantTeleport)
    {
        if (m_teleporting) return false;
        m_teleporting = true;
        m_teleportPos = pos;
        m_teleportRot = rot;
        m_teleportEnd = Time.time + 2f;
        return true;
    }

    public static List<Player> GetAllPlayers() => s_players;
    public static Player GetPlayer(long playerID) => s_players.Find(p => p && p.GetPlayerID() == playerID);

    public long GetPlayerID() => m_playerID;
    public string GetPlayerName() => m_playerName;
    public Skills GetSkills() => m_skills;
    public List<Food> GetFoods() => m_foods;
    public GameObject GetHoverObject() => m_hovering;
    public Heightmap.Biome GetCurrentBiome() => m_currentBiome;
    public bool InIntro() => false;
    public bool InBed() => false;
    public override bool IsPlayer() => true;
    public override bool IsTeleporting() => m_teleporting;

    // No input while the inventory is open or for the delay the radial menu asks for.
    public bool TakeInput() => Time.time >= PlayerController.s_noInputUntil && !InventoryGui.IsVisible();

    public float GetMaxCarryWeight()
    {
        float limit = m_maxCarryWeight;
        m_seman.ModifyMaxCarryWeight(m_maxCarryWeight, ref limit);
        return limit;
    }

    public override float GetMaxStamina() => m_baseStamina;
    public override bool HaveStamina(float amount = 0f) => m_stamina > amount;

    public override void UseStamina(float stamina)
    {
        m_stamina = Mathf.Max(0f, m_stamina - stamina);
        m_staminaRegenTimer = m_staminaRegenDelay;
    }

    public override float GetBodyArmor()
    {
        float armor = 0f;
        foreach (var it in new[] { m_chestItem, m_legItem, m_helmetItem, m_shoulderItem })
            if (it != null) armor += it.GetArmor();
        m_seman.ApplyArmorMods(ref armor);
        return armor;
    }

    // Shown only to the local player.
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null)
    {
        if (this == m_localPlayer && MessageHud.instance) MessageHud.instance.ShowMessage(type, msg, amount, icon);
    }

    public void Message(MessageHud.MessageType type, string msg, int amount, Sprite icon, bool priority) => Message(type, msg, amount, icon);

    // Looks are not kept: nothing is drawn.
    public void SetPlayerModel(int index) { }
    public void SetHairColor(Vector3 color) { }
    public void SetSkinColor(Vector3 color) { }

    // Game.SpawnPlayer calls it once the player is in the world.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned(bool spawnValkyrie) { }

    // The player stays down (no respawn here).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnDeath() => MarkDead();

    private string SaveFile => s_characterFolder == null ? null : Path.Combine(s_characterFolder, m_playerName + ".txt");

    // The custom data, one "key<TAB>base64(value)" a line.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save()
    {
        if (SaveFile == null) return;
        Directory.CreateDirectory(s_characterFolder);
        File.WriteAllLines(SaveFile, m_customData.Select(kv => kv.Key + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Value ?? ""))));
    }

    // Host hook: reads back what Save() wrote (call it before OnSpawned).
    public void Load()
    {
        if (SaveFile == null || !File.Exists(SaveFile)) return;
        foreach (string line in File.ReadAllLines(SaveFile))
        {
            int tab = line.IndexOf('\t');
            if (tab > 0) m_customData[line.Substring(0, tab)] = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(tab + 1)));
        }
    }
}

public class PlayerController : MonoBehaviour
{
    internal static float s_noInputUntil;

    public static void SetTakeInputDelay(float delay) => s_noInputUntil = Time.time + delay;
}
