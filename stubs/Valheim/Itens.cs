// Stand-in for Valheim's items and inventories (ItemDrop, ItemDrop.ItemData, Inventory, Vector2i; global namespace):
// plain members the mod calls, with the basic grid/stack mechanics; not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

public class ItemDrop : MonoBehaviour
{
    public static List<ItemDrop> s_instances = new List<ItemDrop>();
    public bool m_autoPickup = true;
    public ItemData m_itemData = new ItemData();
    public ZNetView m_nview;

    // A drop copied from its prefab finds the prefab again by name (m_dropPrefab is not copied).
    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        if (!m_itemData.m_dropPrefab && ObjectDB.instance) m_itemData.m_dropPrefab = ObjectDB.instance.GetItemPrefab(Utils.GetPrefabName(gameObject));
        s_instances.Add(this);
    }

    private void OnDestroy() => s_instances.Remove(this);

    // Pickable when the drop has no network object or this machine owns it.
    public bool CanPickup(bool autoPickupDelay = true) => m_nview == null || !m_nview.IsValid() || m_nview.IsOwner();

    public void RequestOwn()
    {
        if (m_nview && m_nview.IsValid()) m_nview.ClaimOwnership();
    }

    public bool IsPiece() => GetComponent<Piece>() != null;
    public bool InTar() => false;   // no tar pits here

    // The item data lives on the component itself; nothing to read back.
    public void Load() { }

    [Serializable]
    public class ItemData
    {
        // Material first: an item's default.
        public enum ItemType
        {
            Material, Consumable, OneHandedWeapon, Shield, Helmet, Chest, Ammo, Legs, TwoHandedWeapon, Torch, Shoulder, Utility,
            TwoHandedWeaponLeft, AmmoNonEquipable, Trinket
        }

        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_quality = 1;
        public bool m_equipped;
        public Vector2i m_gridPos;
        public SharedData m_shared = new SharedData();
        [NonSerialized] public GameObject m_dropPrefab;   // not copied with its prefab: Awake finds it
        public Dictionary<string, string> m_customData = new Dictionary<string, string>();

        public ItemData Clone()
        {
            ItemData c = (ItemData)MemberwiseClone();
            c.m_customData = new Dictionary<string, string>(m_customData);
            return c;
        }

        public float GetWeight() => m_shared.m_weight * m_stack;
        public float GetMaxDurability() => m_shared.m_maxDurability + Math.Max(0, m_quality - 1) * m_shared.m_durabilityPerLevel;
        /// <summary>
        /// Quality does not raise armour here; the game adds m_armorPerLevel for each quality level
        /// above 1.
        /// </summary>
        public float GetArmor() => m_shared.m_armor;
        /// <summary>
        /// Block power ignores quality here; the game adds m_blockPowerPerLevel for each level
        /// above 1.
        /// </summary>
        public float GetBaseBlockPower() => m_shared.m_blockPower;
        /// <summary>
        /// Damage ignores quality here; the game adds m_damagesPerLevel for each level above 1.
        /// </summary>
        public HitData.DamageTypes GetDamage() => m_shared.m_damages;
        public Sprite GetIcon() => m_shared.m_icons != null && m_shared.m_icons.Length > 0 ? m_shared.m_icons[0] : null;
        public bool HaveSecondaryAttack() => false;   // no item here has one

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public ItemType m_itemType;
            public Sprite[] m_icons = new Sprite[0];
            public int m_maxStackSize = 1;
            public int m_maxQuality = 1;
            public float m_weight = 1f;
            public bool m_questItem;
            public bool m_useDurability;
            public float m_useDurabilityDrain = 1f;
            public float m_maxDurability = 100f;
            public float m_durabilityPerLevel = 50f;
            public bool m_canBeReparied = true;
            public int m_toolTier;
            public float m_armor;
            public float m_blockPower;
            public HitData.DamageTypes m_damages;
            public List<HitData.DamageModPair> m_damageModifiers = new List<HitData.DamageModPair>();
            public Skills.SkillType m_skillType;
            public string m_ammoType = "";
            public Attack m_attack = new Attack();
            public EffectList m_blockEffect = new EffectList();
            public StatusEffect m_equipStatusEffect;
            public StatusEffect m_consumeStatusEffect;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public float m_foodRegen;
            public float m_foodBurnTime;
            public PieceTable m_buildPieces;
        }
    }
}

// Items in a width x height grid; each item sits in one cell (m_gridPos), stacks up to m_maxStackSize.
public class Inventory
{
    public string m_name;
    public int m_width;
    public int m_height;
    public List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public Action m_onChanged;

    public Inventory(string name, int w, int h)
    {
        m_name = name;
        m_width = w;
        m_height = h;
    }

    public int GetWidth() => m_width;
    public int GetHeight() => m_height;
    public int NrOfItems() => m_inventory.Count;
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);
    public bool ContainsItemByName(string name) => m_inventory.Exists(i => i.m_shared.m_name == name);
    public bool HaveEmptySlot() => m_inventory.Count < m_width * m_height;
    public List<ItemDrop.ItemData> GetEquippedItems() => m_inventory.FindAll(i => i.m_equipped);
    public bool IsTeleportable(bool ignore = false) => true;   // no ores here: everything goes through portals

    public float GetTotalWeight()
    {
        float w = 0f;
        foreach (ItemDrop.ItemData i in m_inventory) w += i.GetWeight();
        return w;
    }

    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.Find(i => i.m_gridPos.x == x && i.m_gridPos.y == y);

    // The mod asks by ammo type only (matchPrefabName null).
    public ItemDrop.ItemData GetAmmoItem(string ammoName, string matchPrefabName = null) => m_inventory.Find(i => i.m_shared.m_ammoType == ammoName
        && i.m_shared.m_itemType is ItemDrop.ItemData.ItemType.Ammo or ItemDrop.ItemData.ItemType.AmmoNonEquipable or ItemDrop.ItemData.ItemType.Consumable);

    // Both of the game's flags only mean "something changed" here.
    public void Changed(bool arg1 = false, bool arg2 = false) => m_onChanged?.Invoke();

    private Vector2i FindEmptySlot()
    {
        for (int y = 0; y < m_height; y++)
            for (int x = 0; x < m_width; x++)
                if (GetItemAt(x, y) == null) return new Vector2i(x, y);
        return new Vector2i(-1, -1);
    }

    internal static bool Stacks(ItemDrop.ItemData a, ItemDrop.ItemData b) =>
        a != b && a.m_shared.m_maxStackSize > 1 && a.m_shared.m_name == b.m_shared.m_name && a.m_quality == b.m_quality;

    // How many units of this item still fit: room on matching stacks plus empty cells.
    private int Room(ItemDrop.ItemData item)
    {
        int max = Math.Max(1, item.m_shared.m_maxStackSize);
        int room = (m_width * m_height - m_inventory.Count) * max;
        foreach (ItemDrop.ItemData i in m_inventory)
            if (Stacks(i, item)) room += Math.Max(0, max - i.m_stack);
        return room;
    }

    public bool CanAddItem(ItemDrop.ItemData item, int stack = -1) => Room(item) >= (stack <= 0 ? item.m_stack : stack);

    // Tops up matching stacks first, then puts the rest in the first empty cell.
    public bool AddItem(ItemDrop.ItemData item)
    {
        foreach (ItemDrop.ItemData i in m_inventory)
        {
            if (item.m_stack <= 0) break;
            if (!Stacks(i, item)) continue;
            int n = Math.Min(item.m_stack, i.m_shared.m_maxStackSize - i.m_stack);
            if (n <= 0) continue;
            i.m_stack += n;
            item.m_stack -= n;
        }
        bool ok = true;
        if (item.m_stack > 0)
        {
            Vector2i pos = FindEmptySlot();
            if (pos.x < 0) ok = false;
            else
            {
                item.m_gridPos = pos;
                m_inventory.Add(item);
            }
        }
        Changed();
        return ok;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        bool removed = m_inventory.Remove(item);
        Changed();
        return removed;
    }

    public bool RemoveOneItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Contains(item)) return false;
        if (item.m_stack > 1)
        {
            item.m_stack--;
            Changed();
            return true;
        }
        return RemoveItem(item);
    }

    // Moves as much of the item as fits; a part that does not fit stays behind with a smaller stack.
    private void MoveIn(Inventory fromInventory, ItemDrop.ItemData item)
    {
        int room = Room(item);
        if (room <= 0) return;
        if (room >= item.m_stack)
        {
            fromInventory.RemoveItem(item);
            AddItem(item);
            return;
        }
        ItemDrop.ItemData part = item.Clone();
        part.m_stack = room;
        item.m_stack -= room;
        AddItem(part);
        fromInventory.Changed();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MoveItemToThis(Inventory fromInventory, ItemDrop.ItemData item)
    {
        if (fromInventory != null && item != null && fromInventory != this) MoveIn(fromInventory, item);
    }

    // Puts amount units of the item in cell (x, y): an empty cell, or a matching stack with room.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool MoveItemToThis(Inventory fromInventory, ItemDrop.ItemData item, int amount, int x, int y)
    {
        if (fromInventory == null || item == null || x < 0 || y < 0 || x >= m_width || y >= m_height) return false;
        amount = Math.Min(amount, item.m_stack);
        if (amount <= 0) return false;
        ItemDrop.ItemData there = GetItemAt(x, y);
        if (there == item) return true;
        if (there != null)
        {
            if (!Stacks(there, item)) return false;
            amount = Math.Min(amount, there.m_shared.m_maxStackSize - there.m_stack);
            if (amount <= 0) return false;
            there.m_stack += amount;
            if (amount >= item.m_stack) fromInventory.m_inventory.Remove(item);
            else item.m_stack -= amount;
        }
        else if (amount >= item.m_stack)
        {
            fromInventory.m_inventory.Remove(item);
            item.m_gridPos = new Vector2i(x, y);
            m_inventory.Add(item);
        }
        else
        {
            ItemDrop.ItemData part = item.Clone();
            part.m_stack = amount;
            part.m_gridPos = new Vector2i(x, y);
            item.m_stack -= amount;
            m_inventory.Add(part);
        }
        fromInventory.Changed();
        if (fromInventory != this) Changed();
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MoveAll(Inventory fromInventory)
    {
        if (fromInventory == null || fromInventory == this) return;
        foreach (ItemDrop.ItemData item in new List<ItemDrop.ItemData>(fromInventory.m_inventory)) MoveIn(fromInventory, item);
    }

    // Each item by its prefab name (to find it again in ObjectDB) and its own values.
    public void Save(ZPackage pkg)
    {
        // No version number, variant or crafter is written here, unlike the game's Inventory.Save,
        // so packages of the two layouts do not match.
        pkg.Write(m_inventory.Count);
        foreach (ItemDrop.ItemData i in m_inventory)
        {
            pkg.Write(i.m_dropPrefab ? i.m_dropPrefab.name : "");
            pkg.Write(i.m_stack);
            pkg.Write(i.m_durability);
            pkg.Write(i.m_gridPos.x);
            pkg.Write(i.m_gridPos.y);
            pkg.Write(i.m_equipped);
            pkg.Write(i.m_quality);
            pkg.Write(i.m_customData.Count);
            foreach (KeyValuePair<string, string> kv in i.m_customData)
            {
                pkg.Write(kv.Key);
                pkg.Write(kv.Value);
            }
        }
    }

    // Replaces the contents; items whose prefab ObjectDB does not know are skipped.
    public void Load(ZPackage pkg)
    {
        int n = pkg.ReadInt();
        m_inventory.Clear();
        for (int k = 0; k < n; k++)
        {
            string prefab = pkg.ReadString();
            int stack = pkg.ReadInt();
            float durability = pkg.ReadSingle();
            Vector2i pos = new Vector2i(pkg.ReadInt(), pkg.ReadInt());
            bool equipped = pkg.ReadBool();
            int quality = pkg.ReadInt();
            var custom = new Dictionary<string, string>();
            for (int c = pkg.ReadInt(); c > 0; c--) custom[pkg.ReadString()] = pkg.ReadString();
            GameObject go = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(prefab) : null;
            ItemDrop drop = go ? go.GetComponent<ItemDrop>() : null;
            if (drop == null || drop.m_itemData == null) continue;
            ItemDrop.ItemData item = drop.m_itemData.Clone();
            item.m_dropPrefab = go;
            item.m_stack = stack;
            item.m_durability = durability;
            item.m_gridPos = pos;
            item.m_equipped = equipped;
            item.m_quality = quality;
            item.m_customData = custom;
            m_inventory.Add(item);
        }
        Changed();
    }
}
