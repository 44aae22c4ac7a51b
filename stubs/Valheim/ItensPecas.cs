// Stand-in for Valheim's chests, pieces and crafting data (Container, Piece, PieceTable, Recipe, ObjectDB, CraftingStation,
// Smelter, Fireplace, TombStone, Interactable; global namespace): plain members the mod calls; not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);
    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

// A chest: its inventory, saved into its ZDO on every change and read back when it wakes.
public class Container : MonoBehaviour, Interactable
{
    public enum PrivacySetting { Private, Group, Public }

    public string m_name = "Container";
    public Sprite m_bkg;
    public int m_width = 3;
    public int m_height = 2;
    public PrivacySetting m_privacy = PrivacySetting.Public;
    public bool m_checkGuardStone = true;
    public bool m_autoDestroyEmpty;
    public EffectList m_openEffects = new EffectList();
    public ZNetView m_rootObjectOverride;
    public ZNetView m_nview;
    public Piece m_piece;
    private Inventory m_inventory;
    private bool m_inUse;
    private bool m_loading;
    private static readonly int s_items = "items".GetStableHashCode();

    private void Awake()
    {
        m_nview = m_rootObjectOverride ? m_rootObjectOverride : GetComponent<ZNetView>();
        m_piece = GetComponent<Piece>();
        m_inventory = new Inventory(m_name, m_width, m_height);
        m_inventory.m_onChanged += OnContainerChanged;
        Load();
    }

    private void OnContainerChanged()
    {
        if (!m_loading) Save();
    }

    public Inventory GetInventory() => m_inventory;
    public bool IsInUse() => m_inUse;
    public void SetInUse(bool inUse) => m_inUse = inUse;

    public bool CheckAccess(long playerID) => m_privacy != PrivacySetting.Private || m_piece == null || m_piece.GetCreator() == playerID;

    /// <summary>
    /// Gives only the localized chest name, unlike the game, whose hover text also carries the open
    /// prompt.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_name);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Load()
    {
        if (!m_nview || !m_nview.IsValid()) return false;
        string data = m_nview.GetZDO().GetString(s_items, "");
        if (string.IsNullOrEmpty(data)) return false;
        m_loading = true;
        try
        {
            m_inventory.Load(new ZPackage(Convert.FromBase64String(data)));
        }
        finally
        {
            m_loading = false;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Save()
    {
        if (!m_nview || !m_nview.IsValid()) return;
        var pkg = new ZPackage();
        m_inventory.Save(pkg);
        m_nview.GetZDO().Set(s_items, Convert.ToBase64String(pkg.GetArray()));
    }

    // Use opens the chest in the inventory screen.
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        Player p = character as Player;
        // The ward check that m_checkGuardStone asks for is skipped here, and so is m_inUse,
        // unlike the game, which checks ward access when that flag is set and opens the chest
        // through a request to its owner.
        if (hold || p == null || !CheckAccess(p.GetPlayerID()) || !InventoryGui.instance) return false;
        InventoryGui.instance.Show(this);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

public class Piece : MonoBehaviour
{
    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
    }

    public string m_name = "";
    public Sprite m_icon;
    public bool m_enabled = true;
    public CraftingStation m_craftingStation;
    public Requirement[] m_resources = new Requirement[0];
    private long m_creator;   // the player id of who built it, 0 for world pieces

    public void SetCreator(long uid) => m_creator = uid;
    public long GetCreator() => m_creator;
    public bool IsPlacedByPlayer() => m_creator != 0L;
}

public class PieceTable : ScriptableObject
{
    public List<GameObject> m_pieces = new List<GameObject>();
}

public class Recipe : ScriptableObject
{
    public ItemDrop m_item;
    public int m_amount = 1;
    public bool m_enabled = true;
    public CraftingStation m_craftingStation;
    public CraftingStation m_repairStation;
    public int m_minStationLevel = 1;
    public Piece.Requirement[] m_resources = new Piece.Requirement[0];
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();
    public List<Recipe> m_recipes = new List<Recipe>();

    private void Awake() => instance = this;

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    public GameObject GetItemPrefab(string name) => m_items.Find(i => i && i.name == name);

    public Recipe GetRecipe(ItemDrop.ItemData item) =>
        m_recipes.Find(r => r && r.m_item && r.m_item.m_itemData.m_shared.m_name == item.m_shared.m_name);
}

public class CraftingStation : MonoBehaviour
{
    public static List<CraftingStation> m_allStations = new List<CraftingStation>();
    public string m_name = "";
    public EffectList m_repairItemDoneEffects = new EffectList();

    private void Awake() => m_allStations.Add(this);
    private void OnDestroy() => m_allStations.Remove(this);

    // Level 1 plus one per extension nearby; there are no station extensions here.
    public int GetLevel(bool checkExtensions = true) => 1;

    public static CraftingStation FindClosestStationInRange(string name, Vector3 point, float range)
    {
        CraftingStation best = null;
        float bestDist = range;
        foreach (CraftingStation s in m_allStations)
        {
            if (!s || s.m_name != name) continue;
            float d = Vector3.Distance(s.transform.position, point);
            if (d <= bestDist)
            {
                bestDist = d;
                best = s;
            }
        }
        return best;
    }
}

public class Smelter : MonoBehaviour
{
    [Serializable]
    public class ItemConversion
    {
        public ItemDrop m_from;
        public ItemDrop m_to;
    }

    public List<ItemConversion> m_conversion = new List<ItemConversion>();
}

public class Fireplace : MonoBehaviour
{
    public bool IsBurning() => true;   // fuel never burns down here
}

public class TombStone : MonoBehaviour
{
}
