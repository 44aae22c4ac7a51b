/*
 * Watches for threats and looks after the bot and its owner, all driven from VidaBot.Tick.
 * AvisarPerigo warns once per dangerous, visible enemy and spaces its warnings with _perigoEm.
 * VidaBaixaSemPocao complains when the bot is hurt and has no healing item. CuidarDoDono warns
 * about hunger and worn gear and gives the owner a healing consumable from the bot's inventories.
 * AcharCura is the shared search for a consumable that heals, used by both of the last two.
 */
using System;
using System.Collections.Generic;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion;

internal static partial class VidaBot
{
    // --------------------------------- PERIGO / AVISOS ----------------------

    private static void AvisarPerigo(BotBody corpo)
    {
        if (!Plugin.AvisoPerigo.Value)
        {
            return;
        }

        Vector3 pos = corpo.transform.position;
        Humanoid h = corpo.Humanoid;
        if (h == null)
        {
            return;
        }

        // Once more than 40 creatures are remembered, entries for destroyed creatures or for
        // warnings older than 300 seconds are dropped, so such a creature can be warned about
        // again.
        if (_avisados.Count > 40)
        {
            List<Character> velhos = new List<Character>();
            foreach (KeyValuePair<Character, float> kv in _avisados)
            {
                if (!kv.Key || Time.time - kv.Value > 300f)
                {
                    velhos.Add(kv.Key);
                }
            }

            foreach (Character c in velhos)
            {
                _avisados.Remove(c);
            }
        }

        // Filters down to living, untamed, non-player, non-bot enemies within 35 units that have
        // not been warned about yet.
        foreach (Character c in Character.GetAllCharacters())
        {
            if (c == null || c.IsDead() || c.IsPlayer() || BotBody.EhBot(c) || c.IsTamed()
                || Vector3.Distance(c.transform.position, pos) > 35f || !BaseAI.IsEnemy(h, c) || _avisados.ContainsKey(c))
            {
                continue;
            }

            string prefab = Utils.GetPrefabName(c.gameObject);
            // The one-time creature tip is tried before the animal and danger checks, so any
            // nearby enemy whose prefab starts with a listed name can trigger it. The loop stops
            // at the first tip actually spoken.
            foreach (string s in s_dicaBicho)
            {
                if (prefab.StartsWith(s, StringComparison.OrdinalIgnoreCase) && Dica("dica_" + s))
                {
                    break;
                }
            }

            bool chefe = c.IsBoss();
            if (!chefe && c.GetBaseAI() is AnimalAI)
            {
                continue; // bicho manso não é perigo
            }

            // Level 1 has no stars, so level 3 means two stars; Max keeps the count at zero for
            // lower values.
            int estrelas = Mathf.Max(0, c.GetLevel() - 1);
            // Example: a one-star creature (level 2) with 250 max health is dangerous and speaks
            // "perigo_estrelas" with estrelas "1". An unstarred creature needs 400 health or a
            // name in s_perigosos.
            bool perigoso = chefe || estrelas >= 2 || (estrelas == 1 && c.GetMaxHealth() >= 200f)
                            || c.GetMaxHealth() >= 400f || Array.IndexOf(s_perigosos, prefab) >= 0;
            if (!perigoso || !Enxerga(h, c))
            {
                continue;
            }

            // The creature is marked as warned before the 10-second cooldown check, so one spotted
            // while another warning is still fresh is skipped without ever being announced.
            _avisados[c] = Time.time;
            if (Time.time - _perigoEm < 10f)
            {
                continue;
            }

            _perigoEm = Time.time;
            string nome = Localization.instance.Localize(c.m_name);
            string secao = chefe ? "perigo_chefe" : estrelas >= 1 ? "perigo_estrelas" : "perigo";
            FalasBot.Falar(corpo, secao, 6f, ("bicho", nome), ("estrelas", estrelas.ToString()));
            _falouEm = Time.time;
        }
    }

    private static bool Enxerga(Humanoid h, Character c)
    {
        // Falls back to 1.6 units above the feet when the character has no eye transform.
        Vector3 olho = h.m_eye ? h.m_eye.position : h.transform.position + Vector3.up * 1.6f;
        // The creature counts as visible when nothing in the view-block layers lies between the
        // eye and its center.
        return !Physics.Linecast(olho, c.GetCenterPoint(), BaseAI.m_viewBlockMask);
    }

    /// Vida do bot abaixo de 30% e nada que cure no inventário: reclama.
    private static void VidaBaixaSemPocao(BotBody corpo)
    {
        Humanoid h = corpo.Humanoid;
        if (h == null || h.GetMaxHealth() <= 0f)
        {
            return;
        }

        // Requires health at or below 30% and 45 seconds since the last complaint. The cooldown
        // only restarts when a complaint is actually made.
        if (h.GetHealth() / h.GetMaxHealth() > 0.3f || Time.time - _vidaBaixaEm < 45f)
        {
            return;
        }

        // so reclama se ACABOU de apanhar
        if (corpo.Status == null || !corpo.Status.ApanhouAgora)
        {
            return;
        }

        if (AcharCura(corpo, false) != null)
        {
            return;
        }

        _vidaBaixaEm = Time.time;
        FalasBot.Falar(corpo, "vida_baixa_sem_pocao", 6f);
        _falouEm = Time.time;
    }

    /// Primeiro consumível que cure de fato (vida ao longo OU na hora), no
    /// inventário e na mochila do bot, ou nos inventários de onde.
    /// soHidromel descarta o que também é comida.
    private static ItemDrop.ItemData AcharCura(BotBody corpo, bool soHidromel, Inventory[] onde = null)
    {
        // Without onde, the search covers the bot's main inventory and then its backpack, skipping
        // null inventories.
        foreach (Inventory inv in onde ?? new[] { corpo.Inventario, corpo.MochilaInv })
        {
            if (inv == null)
            {
                continue;
            }

            foreach (ItemDrop.ItemData it in inv.GetAllItems())
            {
                SE_Stats se = it.m_shared.m_consumeStatusEffect as SE_Stats;
                if (se == null || it.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Consumable)
                {
                    continue;
                }

                // Either instant or gradual healing qualifies; an item whose effect only boosts
                // other stats is ignored.
                bool cura = se.m_healthOverTime > 0f || se.m_healthUpFront > 0f;
                if (!cura || (soHidromel && it.m_shared.m_food > 0f))
                {
                    continue; // comida enchendo a barriga ≠ cura
                }

                return it;
            }
        }

        return null;
    }

    /// Cura espontânea do dono, com fala justificando a ação.
    private static void CuidarDoDono(BotBody corpo, Player dono)
    {
        if (!Plugin.CuidarDoDono.Value)
        {
            return;
        }

        if (Vector3.Distance(corpo.transform.position, dono.transform.position) > 15f)
        {
            return; // só ajuda de perto — não a cura da outra ponta do mapa
        }

        // dono sem comida há mais de 20s: avisa (no máximo a cada 4 min)
        if (dono.GetFoods().Count == 0)
        {
            // _semComidaDesde marks when the owner's food list first became empty; -1 means they
            // currently have food.
            if (_semComidaDesde < 0f)
            {
                _semComidaDesde = Time.time;
            }

            // Example: if food ran out at second 100, the warning can only come after second 120.
            // It also needs 6 seconds of bot silence and cannot repeat for 240 seconds.
            if (Time.time - _semComidaDesde > 20f && Time.time - _avisouFomeEm > 240f && PodeFalarSozinho(6f))
            {
                _avisouFomeEm = Time.time;
                FalarSozinho(corpo, "dono_sem_comida");
            }
        }
        else
        {
            _semComidaDesde = -1f;
        }

        // equipo quebrando: o bot avisa uma vez por item quando a
        // durabilidade cai a 10%.
        foreach (ItemDrop.ItemData it in dono.GetInventory().GetEquippedItems())
        {
            if (it == null || !it.m_shared.m_useDurability || it.GetMaxDurability() <= 0f
                || it.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Torch) // tocha não conta
            {
                continue;
            }

            float pct = it.m_durability / it.GetMaxDurability();
            // Above 50% the item's warned flag is cleared, so a repaired item can be warned about
            // again. Between 10% and 50% the flag is left as it is.
            if (pct > 0.5f)
            {
                _itensAvisados.Remove(it);
                continue;
            }

            // A fully broken item (0%) is not announced.
            if (pct <= 0.1f && pct > 0f && !_itensAvisados.Contains(it))
            {
                _itensAvisados.Add(it);
                FalasBot.Falar(corpo, "dono_item_quebrando", 7f, ("item", Localization.instance.Localize(it.m_shared.m_name)));
                _falouEm = Time.time;
                break; // um de cada vez — não entope a bolha
            }
        }

        float donoVidaPct = dono.GetMaxHealth() > 0f ? dono.GetHealth() / dono.GetMaxHealth() : 1f;
        // Healing needs the owner below 30% health, hit within the last 10 seconds (recorded by
        // AoDonoApanhar), and 15 seconds since the last attempt.
        if (donoVidaPct < 0.3f && Time.time - _donoApanhouEm < 10f && Time.time - _deuHidromelEm > 15f)
        {
            // Passing true excludes anything that is also food, so only non-food healing
            // consumables are handed over.
            ItemDrop.ItemData it = AcharCura(corpo, true);
            SE_Stats se = it?.m_shared.m_consumeStatusEffect as SE_Stats;
            if (se == null)
            {
                return;
            }

            SEMan sem = dono.GetSEMan();
            if (sem.HaveStatusEffect(se.NameHash()))
            {
                return; // já tá sob efeito dele
            }

            if (!string.IsNullOrEmpty(se.m_category) && sem.HaveStatusEffectCategory(se.m_category))
            {
                return; // outro da MESMA família já roda
            }

            _deuHidromelEm = Time.time; // cooldown antes de tentar de novo
            // The effect is applied to the owner directly rather than having the owner consume the
            // item.
            sem.AddStatusEffect(se, true);
            string nomeItem = Localization.instance.Localize(it.m_shared.m_name);
            // One unit is then taken from whichever bot inventory holds that item, checking the
            // main inventory first.
            foreach (Inventory inv in new[] { corpo.Inventario, corpo.MochilaInv })
            {
                if (inv != null && inv.ContainsItem(it))
                {
                    inv.RemoveOneItem(it);
                    break;
                }
            }

            FalasBot.Falar(corpo, "deu_hidromel", 6f, ("item", nomeItem));
            _falouEm = Time.time;
            Plugin.Log.LogInfo("Bot deu " + nomeItem + " pro dono (vida baixa).");
        }
    }
}
