/*
 * Tracks base raids and the bot's favorite food. AtaqueNaBase compares the active random event
 * with the one seen on the previous tick, publishes its position in Ataque, and speaks once when a
 * raid starts or ends. The favorite food is drawn once into the save's Extras.
 * ComidaFavoritaGanhou compares its stack count between ticks to notice when the owner hands it
 * over.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion;

internal static partial class VidaBot
{
    // --------------------------------- ATAQUE À BASE ------------------------

    private static void AtaqueNaBase(BotBody corpo, Player dono)
    {
        RandEventSystem sys = RandEventSystem.instance;
        RandomEvent ev = sys != null ? sys.GetActiveEvent() : null;
        // evento "boss_*" NÃO é ataque à base
        if (ev != null && ev.m_name != null && ev.m_name.StartsWith("boss_", StringComparison.OrdinalIgnoreCase))
        {
            ev = null;
        }

        // Same raid as last time, or still none: only the position is refreshed from the event's
        // m_pos, and nothing is said.
        if (ev == _evento)
        {
            if (ev != null)
            {
                Ataque = ev.m_pos;
            }

            return;
        }

        RandomEvent antes = _evento;
        _evento = ev;
        if (ev != null)
        {
            Ataque = ev.m_pos;
            // The home-guard line is used only when the bot is in home mode and its fixed point
            // lies within 80 units of the raid.
            bool emCasa = BotManager.EmCasa && BotManager.PontoFixo.HasValue && Vector3.Distance(BotManager.PontoFixo.Value, ev.m_pos) < 80f;
            FalasBot.Falar(corpo, emCasa ? "ataque_base_casa" : "ataque_base", 7f);
            _falouEm = Time.time;
            Plugin.Log.LogInfo($"Ataque à base começou ({ev.m_name}) em {ev.m_pos}.");
        }
        else
        {
            Ataque = null;
            // "ataque_acabou" is spoken only on the change from a raid to none, not on every idle
            // tick.
            if (antes != null)
            {
                FalasBot.Falar(corpo, "ataque_acabou", 7f);
                _falouEm = Time.time;
            }
        }
    }

    // --------------------------- DIETA: COMIDA FAVORITA --------------------

    /// a favorita é sempre uma de s_comidas, sorteada e guardada no save
    public static string ComidaFavorita => Extras.TryGetValue("comida_favorita", out string c) ? c : null;

    public static string NomeComidaFavorita()
    {
        string prefab = ComidaFavorita;
        // Each lookup step may fail: no favorite, ObjectDB not ready, or a prefab without
        // ItemDrop. Any failure yields null so that callers can fall back to another name.
        GameObject go = prefab != null && ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(prefab) : null;
        ItemDrop it = go ? go.GetComponent<ItemDrop>() : null;
        return it ? Localization.instance.Localize(it.m_itemData.m_shared.m_name) : null;
    }

    private static void GarantirComidaFavorita()
    {
        if (ComidaFavorita != null || ObjectDB.instance == null)
        {
            return;
        }

        // Only foods that ObjectDB actually knows are candidates, so a prefab missing from the
        // game can never become the favorite.
        List<string> validas = new List<string>();
        foreach (string p in s_comidas)
        {
            if (ObjectDB.instance.GetItemPrefab(p))
            {
                validas.Add(p);
            }
        }

        if (validas.Count == 0)
        {
            return; // ObjectDB ainda vazio (1os ticks) — sorteia de novo depois
        }

        Extras["comida_favorita"] = validas[UnityEngine.Random.Range(0, validas.Count)];
        Plugin.Log.LogInfo("Comida favorita do bot: " + Extras["comida_favorita"] + ".");
    }

    private static int ContarFavorita(BotBody corpo)
    {
        string prefab = ComidaFavorita;
        if (prefab == null)
        {
            return 0;
        }

        int total = 0;
        // Counts stacks across both the main inventory and the backpack, matched by drop prefab
        // name.
        foreach (Inventory inv in new[] { corpo.Inventario, corpo.MochilaInv })
        {
            if (inv == null)
            {
                continue;
            }

            foreach (ItemDrop.ItemData it in inv.GetAllItems())
            {
                if (it.m_dropPrefab && it.m_dropPrefab.name == prefab)
                {
                    total += it.m_stack;
                }
            }
        }

        return total;
    }

    /// contagem subiu com o inventário do bot aberto = o dono deu a comida
    /// favorita pra ele — agradece com fala e emote de alegria.
    private static void ComidaFavoritaGanhou(BotBody corpo)
    {
        int atual = ContarFavorita(corpo);
        // A _favoritaAntes of -1 means there is no baseline yet, so the first check after entering
        // only records the count. Example: 3 then 5 with the inventory open thanks the owner,
        // while a rise with the inventory closed just moves the baseline.
        if (_favoritaAntes >= 0 && atual > _favoritaAntes && corpo.InventarioAberto)
        {
            FalasBot.Falar(corpo, "comida_favorita_ganhou", 7f, ("comida", NomeComidaFavorita() ?? Tr.T("isso")));
            _falouEm = Time.time;
            Ia(corpo)?.PedirEmote("cheer", 3.5f);
        }

        _favoritaAntes = atual;
    }
}
