// Stand-in for Valheim's inventory screen (InventoryGui, InventoryGrid, InventoryElement, UITooltip; global namespace):
// plain members the mod calls (open/close a chest, move and drag items between grids); not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITooltip : MonoBehaviour
{
    public string m_topic = "";
    public string m_text = "";

    public void Set(string topic, string text, RectTransform anchor = null)
    {
        m_topic = topic;
        m_text = text;
    }
}

public class InventoryElement : MonoBehaviour
{
    public Image m_icon;
    public TMP_Text m_amount;
    public Image m_equiped;
    public UITooltip m_tooltip;
    public bool m_used;
}

// One grid of cells showing an inventory; clicks go to the handlers InventoryGui sets.
public class InventoryGrid : MonoBehaviour
{
    public enum Modifier { Select, Split, Move, Drop }

    public Inventory m_inventory;
    public RectTransform m_gridRoot;
    public RectTransform m_tooltipAnchor;
    public float m_elementSpace = 70f;
    public int m_width;
    public int m_height;
    public List<InventoryElement> m_elements = new List<InventoryElement>();
    public Action<InventoryGrid, ItemDrop.ItemData, Vector2i, Modifier> m_onSelected;
    public Action<InventoryGrid, ItemDrop.ItemData, Vector2i> m_onRightClick;
    public Action<InventoryGrid, ItemDrop.ItemData, Vector2i> m_onEnter;
    public Action<InventoryGrid, ItemDrop.ItemData, Vector2i> m_onReleased;
    public Action<InventoryGrid, ItemDrop.ItemData> OnSetTouchSelection;
    public Func<InventoryGrid, ItemDrop.ItemData, bool> CanDropDragOntoItem;

    public Inventory GetInventory() => m_inventory;

    public InventoryElement GetElement(int x, int y, int width)
    {
        int i = y * width + x;
        return x >= 0 && x < width && i >= 0 && i < m_elements.Count ? m_elements[i] : null;
    }

    // Drops amount of the item on cell pos: onto an empty cell or a matching stack, or swaps with a different item (whole stack only).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool DropItem(Inventory fromInventory, ItemDrop.ItemData item, int amount, Vector2i pos)
    {
        if (m_inventory == null || fromInventory == null || item == null) return false;
        ItemDrop.ItemData there = m_inventory.GetItemAt(pos.x, pos.y);
        if (there == item) return true;
        if (there == null || Inventory.Stacks(there, item)) return m_inventory.MoveItemToThis(fromInventory, item, amount, pos.x, pos.y);
        if (amount != item.m_stack) return false;
        Vector2i from = item.m_gridPos;
        fromInventory.m_inventory.Remove(item);
        m_inventory.m_inventory.Remove(there);
        there.m_gridPos = from;
        fromInventory.m_inventory.Add(there);
        item.m_gridPos = pos;
        m_inventory.m_inventory.Add(item);
        fromInventory.Changed();
        if (fromInventory != m_inventory) m_inventory.Changed();
        return true;
    }

    // Rebuilds the cells when the inventory's size changed, then shows each cell's item (icon, amount, worn mark, tooltip).
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateGui(Player player, ItemDrop.ItemData dragItem)
    {
        if (m_inventory == null) return;
        int w = m_inventory.GetWidth();
        int h = m_inventory.GetHeight();
        if (w != m_width || h != m_height || m_elements.Count != w * h)
        {
            // The cells are built here as bare objects in code; the game instantiates its element
            // prefab for each cell.
            foreach (InventoryElement old in m_elements)
                if (old) Destroy(old.gameObject);
            m_elements.Clear();
            Transform root = m_gridRoot ? m_gridRoot : transform;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    var go = new GameObject("Element " + x + "_" + y, typeof(RectTransform));
                    go.transform.SetParent(root, false);
                    InventoryElement el = go.AddComponent<InventoryElement>();
                    var icon = new GameObject("icon", typeof(RectTransform), typeof(Image));
                    icon.transform.SetParent(go.transform, false);
                    el.m_icon = icon.GetComponent<Image>();
                    var amount = new GameObject("amount", typeof(RectTransform), typeof(TextMeshProUGUI));
                    amount.transform.SetParent(go.transform, false);
                    el.m_amount = amount.GetComponent<TextMeshProUGUI>();
                    var worn = new GameObject("equiped", typeof(RectTransform), typeof(Image));
                    worn.transform.SetParent(go.transform, false);
                    el.m_equiped = worn.GetComponent<Image>();
                    el.m_tooltip = go.AddComponent<UITooltip>();
                    m_elements.Add(el);
                }
            }
            m_width = w;
            m_height = h;
        }
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                InventoryElement el = m_elements[y * w + x];
                ItemDrop.ItemData item = m_inventory.GetItemAt(x, y);
                el.m_used = item != null;
                if (el.m_icon)
                {
                    el.m_icon.enabled = item != null;
                    el.m_icon.sprite = item != null ? item.GetIcon() : null;
                }
                if (el.m_amount) el.m_amount.text = item != null && item.m_shared.m_maxStackSize > 1 ? item.m_stack.ToString() : "";
                if (el.m_equiped) el.m_equiped.enabled = item != null && item.m_equipped;
                if (el.m_tooltip) el.m_tooltip.Set(item != null ? item.m_shared.m_name : "", "", m_tooltipAnchor);
            }
        }
    }
}

// The inventory screen with the open chest: shown by Show, closed by Hide, updated every frame while shown.
public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public Animator m_animator;
    public RectTransform m_container;
    public InventoryGrid m_containerGrid;
    public InventoryGrid m_playerGrid;
    public TMP_Text m_containerName;
    public TMP_Text m_containerWeight;
    public TMP_Text m_armor;
    public TMP_Text m_weight;
    public Container m_currentContainer;
    public GameObject m_dragGo;
    public ItemDrop.ItemData m_dragItem;
    public EffectList m_moveItemEffects = new EffectList();
    private Inventory m_dragInventory;
    private int m_dragAmount;
    private bool m_visible;

    private void Awake()
    {
        instance = this;
        // A bare screen: the chest frame with its grid, name and weight; the player's grid, armour and weight badges.
        m_animator = gameObject.AddComponent<Animator>();
        m_container = Box("Container", transform);
        m_containerName = Text("Name", m_container);
        m_containerWeight = Text("Weight", m_container);
        m_containerGrid = Grid("Grid", m_container);
        m_playerGrid = Grid("PlayerGrid", transform);
        m_armor = Badge("Armor");
        m_weight = Badge("PlayerWeight");
    }

    // A grid whose cell clicks come here.
    private InventoryGrid Grid(string name, Transform parent)
    {
        InventoryGrid g = Box(name, parent).gameObject.AddComponent<InventoryGrid>();
        g.m_gridRoot = Box("Root", g.transform);
        g.m_onSelected = OnSelectedItem;
        g.m_onReleased = OnReleasedItem;
        return g;
    }

    // An icon beside its number in a small frame.
    private TMP_Text Badge(string name)
    {
        RectTransform b = Box(name, transform);
        b.sizeDelta = new Vector2(90f, 40f);
        Image icon = Box("Icon", b).gameObject.AddComponent<Image>();
        icon.sprite = new Sprite();
        icon.rectTransform.sizeDelta = new Vector2(32f, 32f);
        return Text("Text", b);
    }

    private static RectTransform Box(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.GetComponent<RectTransform>();
    }

    private static TMP_Text Text(string name, Transform parent) => Box(name, parent).gameObject.AddComponent<TextMeshProUGUI>();

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // Escape or Tab closes it; while shown, the player's grid, armour and weight, and the chest, are brought up to date.
    private void Update()
    {
        if (!m_visible) return;
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Tab))
        {
            Hide();
            return;
        }
        Player player = Player.m_localPlayer;
        if (player)
        {
            m_playerGrid.m_inventory = player.GetInventory();
            m_playerGrid.UpdateGui(player, m_dragItem);
            m_armor.text = Mathf.CeilToInt(player.GetBodyArmor()).ToString();
            m_weight.text = Mathf.CeilToInt(player.GetInventory().GetTotalWeight()) + "/" + Mathf.CeilToInt(player.GetMaxCarryWeight());
        }
        UpdateContainer(player);
        UpdateContainerWeight(player);
    }

    public static bool IsVisible() => instance && instance.m_visible;

    public void Show(Container container, int activeGroup = 1)
    {
        if (m_currentContainer && m_currentContainer != container) m_currentContainer.SetInUse(false);
        m_currentContainer = container;
        if (container) container.SetInUse(true);
        m_visible = true;
        if (m_animator) m_animator.SetBool("visible", true);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        if (m_currentContainer) m_currentContainer.SetInUse(false);
        m_currentContainer = null;
        StopDrag();
        m_visible = false;
        if (m_animator) m_animator.SetBool("visible", false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateContainer(Player player)
    {
        if (!m_currentContainer) return;
        Inventory inv = m_currentContainer.GetInventory();
        if (m_containerName) m_containerName.text = Localization.instance.Localize(inv.m_name);
        if (!m_containerGrid) return;
        m_containerGrid.m_inventory = inv;
        m_containerGrid.UpdateGui(player, m_dragItem);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateContainerWeight(Player player)
    {
        if (m_currentContainer && m_containerWeight)
            m_containerWeight.text = Mathf.CeilToInt(m_currentContainer.GetInventory().GetTotalWeight()).ToString();
    }

    // Move: the item goes to the other side (chest <-> player). Select/Split: picks it up to drag; the next select drops it.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSelectedItem(InventoryGrid grid, ItemDrop.ItemData item, Vector2i pos, InventoryGrid.Modifier mod)
    {
        if (m_dragGo)
        {
            DropDrag(grid, pos);
            return;
        }
        if (item == null || grid == null) return;
        Inventory from = grid.GetInventory();
        if (mod == InventoryGrid.Modifier.Move)
        {
            Inventory chest = m_currentContainer ? m_currentContainer.GetInventory() : null;
            Inventory to = chest != null && from != chest ? chest : Player.m_localPlayer ? Player.m_localPlayer.GetInventory() : null;
            if (to == null || to == from) return;
            to.MoveItemToThis(from, item);
            m_moveItemEffects.Create(transform.position, Quaternion.identity);
            return;
        }
        m_dragItem = item;
        m_dragInventory = from;
        m_dragAmount = mod == InventoryGrid.Modifier.Split && item.m_stack > 1 ? item.m_stack / 2 : item.m_stack;
        m_dragGo = new GameObject("DragItem");
    }

    public void OnReleasedItem(InventoryGrid grid, ItemDrop.ItemData item, Vector2i pos)
    {
        if (m_dragGo) DropDrag(grid, pos);
    }

    // Hover and touch selection only move a highlight in the game.
    public void OnEnterElement(InventoryGrid grid, ItemDrop.ItemData item, Vector2i element) { }
    public void SetTouchSelection(InventoryGrid grid, ItemDrop.ItemData item) { }

    public bool CanDropDragOntoItem(InventoryGrid grid, ItemDrop.ItemData item) => m_dragItem != null && item != m_dragItem;

    private void DropDrag(InventoryGrid grid, Vector2i pos)
    {
        if (grid != null && m_dragInventory != null && m_dragInventory.ContainsItem(m_dragItem))
            grid.DropItem(m_dragInventory, m_dragItem, Math.Min(m_dragAmount, m_dragItem.m_stack), pos);
        StopDrag();
    }

    private void StopDrag()
    {
        if (m_dragGo) Destroy(m_dragGo);
        m_dragGo = null;
        m_dragItem = null;
        m_dragInventory = null;
    }
}
