using System.Collections.Generic;
using System.Runtime.CompilerServices;
using JarvisCompanion.Core;

namespace JarvisCompanion;

/// <summary>
/// O que pode estar em cada caixinha do painel do bot, e o que ele usa de verdade.
/// </summary>
internal static class BotEquipamento
{
    public static bool Permitido(int x, int y, ItemDrop.ItemData item)
    {
        // An empty box accepts anything, so a null item is always permitted, whatever slot the
        // position maps to.
        if (item == null) return true; // caixa vazia pode qualquer coisa
        return EspacoDoItem(item, PainelLayout.EspacoEm(x, y));
    }

    // O item cabe nesse espaço? Olha o que ele É, não onde está.
    private static bool EspacoDoItem(ItemDrop.ItemData item, Espaco espaco)
    {
        // The test looks only at the item's shared data, so the same item gets the same answer in
        // any box of a given slot.
        ItemDrop.ItemData.SharedData s = item.m_shared;
        switch (espaco)
        {
            case Espaco.Capacete: return s.m_itemType == ItemDrop.ItemData.ItemType.Helmet;
            case Espaco.Peito:    return s.m_itemType == ItemDrop.ItemData.ItemType.Chest;
            case Espaco.Pernas:   return s.m_itemType == ItemDrop.ItemData.ItemType.Legs;
            case Espaco.Capa:     return s.m_itemType == ItemDrop.ItemData.ItemType.Shoulder;
            case Espaco.Arma:     return EhArmaCorpoACorpo(item);
            case Espaco.Escudo:   return s.m_itemType == ItemDrop.ItemData.ItemType.Shield;
            case Espaco.Utilitario: return s.m_itemType == ItemDrop.ItemData.ItemType.Utility;
            case Espaco.Amuleto:  return s.m_itemType == ItemDrop.ItemData.ItemType.Trinket;
            // Food and potion split the consumables. A consumable with any food value above zero
            // goes only to Comida, and the rest go only to Pocao.
            case Espaco.Comida:   return s.m_itemType == ItemDrop.ItemData.ItemType.Consumable && EhComida(s);
            case Espaco.Pocao:    return s.m_itemType == ItemDrop.ItemData.ItemType.Consumable && !EhComida(s);
            case Espaco.Picareta: return EhFerramenta(item, Espaco.Picareta);
            case Espaco.Machado:  return EhFerramenta(item, Espaco.Machado);
            case Espaco.Arco:     return EhArco(item);
            case Espaco.Flechas:  return s.m_itemType == ItemDrop.ItemData.ItemType.Ammo;
            case Espaco.Tocha:    return s.m_itemType == ItemDrop.ItemData.ItemType.Torch;
            default: return false;
        }
    }

    /// <summary>Em qual espaço o item se veste, ou Nenhum se não veste.</summary>
    private static Espaco EspacoDeVestir(ItemDrop.ItemData item)
    {
        // Order matters because the first matching slot wins. Tools, bows, ammo and torches are
        // not listed. TentarVestirDaMochila routes those before it calls this.
        foreach (Espaco e in new[]
        {
            Espaco.Capacete, Espaco.Peito, Espaco.Pernas, Espaco.Capa, Espaco.Amuleto,
            Espaco.Arma, Espaco.Escudo, Espaco.Utilitario
        })
        {
            if (EspacoDoItem(item, e)) return e;
        }
        return Espaco.Nenhum;
    }

    /// <summary>
    /// All three checks must pass. The item must not be a consumable or ammo, its skill must be
    /// Bows or Crossbows, and it must name an ammo type.
    /// </summary>
    public static bool EhArco(ItemDrop.ItemData i) =>
        i != null
        && i.m_shared.m_itemType is not (ItemDrop.ItemData.ItemType.Consumable or ItemDrop.ItemData.ItemType.Ammo or ItemDrop.ItemData.ItemType.AmmoNonEquipable)
        && i.m_shared.m_skillType is Skills.SkillType.Bows or Skills.SkillType.Crossbows
        && !string.IsNullOrEmpty(i.m_shared.m_ammoType);

    /// <summary>Ferramenta de verdade? Pelo dano dela — picareta e machado do jogo dão os dois.</summary>
    public static bool EhFerramenta(ItemDrop.ItemData i, Espaco tipo)
    {
        if (i == null) return false;
        HitData.DamageTypes d = i.m_shared.m_damages;
        // A pickaxe is recognised by pickaxe damage alone. An axe also needs the Axes skill, so a
        // weapon that only chops is rejected. Any other tipo returns false.
        if (tipo == Espaco.Picareta) return d.m_pickaxe > 0f;
        return tipo == Espaco.Machado && d.m_chop > 0f && i.m_shared.m_skillType == Skills.SkillType.Axes;
    }

    // ----- Usar de verdade -----

    // As ferramentas que o bot está USANDO agora (picareta/machado/arco).
    public static readonly HashSet<ItemDrop.ItemData> FerramentasNaMao = new();

    /// <summary>O bot está com ferramenta na mão que ele mesmo escolheu?</summary>
    public static bool ComFerramentaNaMao(Humanoid h) =>
        (h.m_rightItem != null && FerramentasNaMao.Contains(h.m_rightItem))
        || (h.m_leftItem != null && FerramentasNaMao.Contains(h.m_leftItem));

    /// <summary>
    /// Falta pôr na mão a arma (ou o escudo) da caixa? Também vale quando o que está na mão
    /// é uma peça das caixas de picareta, machado ou arco.
    /// </summary>
    public static bool FaltaArmaNaMao(Humanoid h)
    {
        if (h == null || h.m_inventory == null) return false;
        // Já está com a ferramenta que ele escolheu.
        if (ComFerramentaNaMao(h)) return false;

        // Peça das caixas de ferramenta ou arco na mão: precisa trocar pela arma.
        foreach (ItemDrop.ItemData naMao in new[] { h.m_rightItem, h.m_leftItem })
        {
            if (naMao == null) continue;
            Vector2i p = naMao.m_gridPos;
            Espaco e = PainelLayout.EspacoEm(p.x, p.y);
            if (e == Espaco.Picareta || e == Espaco.Machado || e == Espaco.Arco) return true;
        }

        // Arma boa na caixa e ainda não vestida.
        var (sx, sy) = PainelLayout.Posicoes(Espaco.Arma)[0];
        ItemDrop.ItemData boa = h.m_inventory.GetItemAt(sx, sy);
        // Only the first Arma box is checked, even if the layout gives that slot more boxes.
        if (boa != null && Permitido(sx, sy, boa) && !Quebrado(boa) && !h.IsItemEquiped(boa))
            return true;

        // Escudo na caixa, não vestido, e a mão direita livre ou com arma de uma mão.
        bool maoOcupada = h.m_rightItem != null && h.m_rightItem.m_shared.m_itemType != ItemDrop.ItemData.ItemType.OneHandedWeapon;
        var (lx, ly) = PainelLayout.Posicoes(Espaco.Escudo)[0];
        ItemDrop.ItemData escudo = h.m_inventory.GetItemAt(lx, ly);
        return !maoOcupada && escudo != null && Permitido(lx, ly, escudo) && !Quebrado(escudo) && !h.IsItemEquiped(escudo);
    }

    /// <summary>Larga as peças das caixas de picareta, machado e arco e volta pras armas das caixas.</summary>
    public static void VoltarArmas(Humanoid h)
    {
        foreach (ItemDrop.ItemData atual in new[] { h.m_rightItem, h.m_leftItem })
        {
            // Tools the bot picked for itself stay in hand. Only panel tool or bow items it did
            // not choose are dropped.
            if (atual == null || FerramentasNaMao.Contains(atual)) continue;
            Espaco e = PainelLayout.EspacoEm(atual.m_gridPos.x, atual.m_gridPos.y);
            if (e == Espaco.Picareta || e == Espaco.Machado || e == Espaco.Arco)
            {
                h.UnequipItem(atual, false);
                atual.m_equipped = false;
            }
        }
        // Sincronizar then puts the weapon and shield from their boxes back in hand.
        Sincronizar(h);
    }

    /// <summary>A ferramenta do painel é melhor que a que ele tinha na mão?</summary>
    public static bool FerramentaMelhor(ItemDrop.ItemData novo, ItemDrop.ItemData atual, Espaco tipo)
    {
        if (atual == null) return true;
        // Tier decides first, and damage only breaks a tie. For example, tier 2 beats tier 1 even
        // with less damage. At equal tier, 20 pickaxe damage beats 15.
        if (novo.m_shared.m_toolTier != atual.m_shared.m_toolTier) return novo.m_shared.m_toolTier > atual.m_shared.m_toolTier;
        HitData.DamageTypes dn = novo.GetDamage(), da = atual.GetDamage();
        return tipo == Espaco.Picareta ? dn.m_pickaxe > da.m_pickaxe : dn.m_chop > da.m_chop;
    }

    /// <summary>
    /// O item está no painel ou na mochila? Tira da mochila e põe na caixa da ferramenta.
    /// Devolve o item na caixa, ou null se não rolou.
    /// </summary>
    public static ItemDrop.ItemData PorFerramentaNoPainel(Humanoid h, Inventory mochila, ItemDrop.ItemData item, Espaco tipo)
    {
        Inventory painel = h.m_inventory;
        // An item already in the panel is returned as is, even if it is not in the tool box.
        if (painel.ContainsItem(item)) return item;
        if (mochila == null || !mochila.ContainsItem(item)) return null;

        var (x, y) = PainelLayout.Posicoes(tipo)[0];
        ItemDrop.ItemData aqui = painel.GetItemAt(x, y);
        if (aqui == null) painel.MoveItemToThis(mochila, item, item.m_stack, x, y);
        else
        {
            // Read the backpack position before RemoveItem, because the swapped-out item is moved
            // into that hole.
            Vector2i daqui = item.m_gridPos;          // o lugar dela na mochila
            BotBody.AntesDeTirarDoPainel(painel, aqui); // guarda o que estava na mão
            // This order is needed. The new item leaves the backpack first so its cell is free for
            // the panel occupant, and only then does it move into the emptied box.
            mochila.RemoveItem(item);                 // sai da mochila primeiro…
            mochila.MoveItemToThis(painel, aqui, aqui.m_stack, daqui.x, daqui.y); // …aí cabe
            painel.MoveItemToThis(mochila, item, item.m_stack, x, y);
        }

        ItemDrop.ItemData pronta = painel.GetItemAt(x, y);
        // This returns null when the box does not end up holding a tool of this type, for example
        // if a move did not happen.
        return pronta != null && EhFerramenta(pronta, tipo) ? pronta : null;
    }

    private static bool EhComida(ItemDrop.ItemData.SharedData s) =>
        s.m_food > 0f || s.m_foodStamina > 0f || s.m_foodEitr > 0f;

    /// <summary>
    /// Only items that use durability can count as broken. Durability at exactly zero counts as
    /// broken.
    /// </summary>
    private static bool Quebrado(ItemDrop.ItemData i) => i.m_shared.m_useDurability && i.m_durability <= 0f;

    // ----- Utilitário por cima -----

    // Os efeitos ligados pelos utilitários extras, um conjunto por bot.
    // ConditionalWeakTable: o bot some, o conjunto some junto.
    private static readonly ConditionalWeakTable<Humanoid, Extras> s_extras = new();
    private sealed class Extras
    {
        public readonly HashSet<StatusEffect> Efeitos = new();
    }

    /// <summary>
    /// Itens inteiros nas caixas de utilitário do painel do bot, fora o que ele já tem vestido.
    /// </summary>
    public static List<ItemDrop.ItemData> UtilitariosExtras(Humanoid h)
    {
        var lista = new List<ItemDrop.ItemData>();
        // Bots without a panel get an empty list.
        if (h == null || !BotBody.EhPainel(h)) return lista;
        foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Utilitario))
        {
            ItemDrop.ItemData item = h.m_inventory.GetItemAt(x, y);
            // The utility item the game actually wears is excluded, so only the surplus boxes
            // count as extras.
            if (item != null && item != h.m_utilityItem && Permitido(x, y, item) && !Quebrado(item))
                lista.Add(item);
        }
        return lista;
    }

    public static bool EhUtilitarioExtra(Humanoid h, ItemDrop.ItemData item) =>
        item != null && UtilitariosExtras(h).Contains(item);

    /// <summary>
    /// Liga o efeito de equipamento dos utilitários extras: tira os que saíram e põe os de
    /// agora. Só liga quando o bot já está na rede.
    /// </summary>
    public static void AtualizarEfeitosExtras(Humanoid h)
    {
        if (h == null || h.m_seman == null || !BotBody.EhPainel(h)) return;
        // Sem ZDO ainda, nenhum efeito é ligado.
        bool noAr = h.m_nview != null && h.m_nview.GetZDO() != null;
        // On the first call this creates an empty set for this bot.
        var slot = s_extras.GetOrCreateValue(h);

        var agora = new HashSet<StatusEffect>();
        // Without a ZDO, agora stays empty, so every effect added earlier is removed below.
        if (noAr)
            foreach (ItemDrop.ItemData u in UtilitariosExtras(h))
                if (u.m_shared.m_equipStatusEffect) agora.Add(u.m_shared.m_equipStatusEffect);

        // Saiu da caixa: tira (mas nunca o do equipamento de verdade — o jogo trata esse).
        foreach (StatusEffect fora in slot.Efeitos)
            if (!agora.Contains(fora) && !h.m_equipmentStatusEffects.Contains(fora))
                h.m_seman.RemoveStatusEffect(fora.NameHash(), true);
        // Entrou na caixa: liga se ainda não estiver.
        foreach (StatusEffect dentro in agora)
            if (!h.m_seman.HaveStatusEffect(dentro.NameHash()))
                h.m_seman.AddStatusEffect(dentro);
        // Store this round's set, so the next call can tell which effects left a box.
        slot.Efeitos.Clear();
        slot.Efeitos.UnionWith(agora);
    }

    /// <summary>
    /// Desveste o que está vestido mas não está mais no painel.
    /// </summary>
    public static void DesvestirOQueSaiu(Humanoid h)
    {
        Inventory painel = h.m_inventory;
        foreach (ItemDrop.ItemData eq in Vestidos(h))
        {
            if (eq != null && !painel.ContainsItem(eq))
            {
                h.UnequipItem(eq, false);
                eq.m_equipped = false;
            }
        }
    }

    /// <summary>
    /// Casa as caixas com o corpo do bot: desveste o que não está mais na caixa certa e
    /// veste o que está.
    /// </summary>
    public static void Sincronizar(Humanoid h)
    {
        Inventory painel = h.m_inventory;
        // Primeiro larga o que não é mais daqui.
        foreach (ItemDrop.ItemData eq in Vestidos(h))
        {
            if (eq == null) continue;
            // Ferramenta que o bot pegou sozinho fica na mão mesmo fora da caixa.
            if (FerramentasNaMao.Contains(eq) && painel.ContainsItem(eq)) continue;
            Vector2i p = eq.m_gridPos;
            // To stay worn, the item must be in the panel, in a wearable slot's box, and allowed
            // in that box.
            bool aqui = painel.ContainsItem(eq) && PainelLayout.EhDeVestir(PainelLayout.EspacoEm(p.x, p.y)) && Permitido(p.x, p.y, eq);
            if (!aqui)
            {
                h.UnequipItem(eq, false);
                eq.m_equipped = false;
            }
        }

        // Veste as caixas dos espaços vestíveis.
        Vestir(h, Espaco.Capacete);
        Vestir(h, Espaco.Peito);
        Vestir(h, Espaco.Pernas);
        Vestir(h, Espaco.Capa);
        Vestir(h, Espaco.Amuleto);
        VestirPrimeiroUtilitario(h);
        // The weapon and shield are only equipped when no self-chosen tool is in hand.
        if (!ComFerramentaNaMao(h)) // a ferramenta que ele mesmo pegou não sai da mão pra arma
        {
            Vestir(h, Espaco.Arma);
            // Escudo só com a mão direita livre ou com arma de uma mão.
            ItemDrop.ItemData mao = h.m_rightItem;
            // This is checked after the weapon is equipped. The shield goes on only with the right
            // hand empty or holding a one-handed weapon.
            if (mao == null || mao.m_shared.m_itemType == ItemDrop.ItemData.ItemType.OneHandedWeapon)
                Vestir(h, Espaco.Escudo);
        }

        // E diz pro jogo quem está equipado (é o que ele usa de verdade).
        List<ItemDrop.ItemData> extras = UtilitariosExtras(h);
        foreach (ItemDrop.ItemData item in painel.GetAllItems())
            item.m_equipped = h.IsItemEquiped(item) || extras.Contains(item);
        // SetupEquipment runs after the flags are set, and the extra effects are refreshed last.
        h.SetupEquipment();
        AtualizarEfeitosExtras(h);
    }

    // Coloca o item da caixa no corpo do personagem, sem mexer em inventário nenhum.
    private static void Vestir(Humanoid h, Espaco espaco)
    {
        foreach (var (x, y) in PainelLayout.Posicoes(espaco))
        {
            ItemDrop.ItemData item = h.m_inventory.GetItemAt(x, y);
            // Every valid box of the slot is tried, so each one gets an EquipItem call.
            if (item == null || h.IsItemEquiped(item) || !Permitido(x, y, item) || Quebrado(item)) continue;
            h.EquipItem(item, false);
        }
    }

    /// <summary>
    /// Only the first valid utility box is actually worn. The later boxes become extras.
    /// </summary>
    private static void VestirPrimeiroUtilitario(Humanoid h)
    {
        ItemDrop.ItemData item = null;
        foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Utilitario))
        {
            ItemDrop.ItemData candidato = h.m_inventory.GetItemAt(x, y);
            if (candidato == null || !Permitido(x, y, candidato) || Quebrado(candidato)) continue;
            item = candidato;
            break;
        }

        if (item == null)
        {
            if (h.m_utilityItem != null)
            {
                h.m_utilityItem.m_equipped = false;
                h.UnequipItem(h.m_utilityItem, false);
            }
            return;
        }

        if (h.m_utilityItem != item) h.EquipItem(item, false);
    }

    private static ItemDrop.ItemData[] Vestidos(Humanoid h) => new[]
    {
        h.m_rightItem, h.m_leftItem, h.m_helmetItem, h.m_chestItem, h.m_legItem, h.m_shoulderItem, h.m_utilityItem, h.m_trinketItem, h.m_ammoItem
    };

    // ----- Arrumar o painel (botão do inventário) -----

    /// <summary>
    /// Joga cada coisa na caixa certa. As que sobram vão pra mochila; se não couberem lá,
    /// vão pra uma caixa livre qualquer do painel, ou ficam no painel mesmo.
    /// </summary>
    public static void Arrumar(Inventory painel, Inventory mochila)
    {
        if (painel == null) return;

        var sobra = new List<ItemDrop.ItemData>();
        // Iterate over a copy, because items are removed from the panel's list inside the loop.
        foreach (ItemDrop.ItemData item in new List<ItemDrop.ItemData>(painel.GetAllItems()))
        {
            Vector2i p = item.m_gridPos;
            // Items outside the 5x5 grid, or in a box that does not allow them, are taken out to
            // be placed again.
            if (p.x < 0 || p.y < 0 || p.x >= PainelLayout.Largura || p.y >= PainelLayout.Altura
                || !Permitido(p.x, p.y, item))
            {
                item.m_equipped = false;
                // This edits the item list directly. Changed is called once at the end, not for
                // each item.
                painel.m_inventory.Remove(item);
                sobra.Add(item);
            }
        }
        // If nothing was out of place, nothing was removed and Changed is not called.
        if (sobra.Count == 0) return;

        // Arruma o que tem lugar certo.
        foreach (ItemDrop.ItemData item in sobra)
        {
            bool guardado = false;
            // tenta o espaço que faz sentido pra ele
            foreach (Espaco e in System.Enum.GetValues(typeof(Espaco)))
            {
                if (e == Espaco.Nenhum || !EspacoDoItem(item, e)) continue;
                foreach (var (x, y) in PainelLayout.Posicoes(e))
                    if (painel.GetItemAt(x, y) == null) { item.m_gridPos = new Vector2i(x, y); painel.m_inventory.Add(item); guardado = true; break; }
                if (guardado) break;
            }
            if (!guardado && mochila != null && mochila.HaveEmptySlot()) guardado = mochila.AddItem(item);

            if (!guardado)
            {
                // 3ª tentativa: qualquer caixa livre do painel sem espaço próprio.
                foreach (var (x, y) in PainelLayout.Posicoes(Espaco.Nenhum))
                    if (painel.GetItemAt(x, y) == null)
                        { item.m_gridPos = new Vector2i(x, y); painel.m_inventory.Add(item); guardado = true; break; }
            }
            if (!guardado)
            {
                // Sem lugar nenhum: volta pro painel onde estava, pra não sumir; se outro já tomou
                // aquela caixa, vai pra primeira caixa vazia da grade.
                if (painel.GetItemAt(item.m_gridPos.x, item.m_gridPos.y) != null)
                    for (int i = 0; i < PainelLayout.Largura * PainelLayout.Altura; i++)
                    {
                        var livre = new Vector2i(i % PainelLayout.Largura, i / PainelLayout.Largura);
                        if (painel.GetItemAt(livre.x, livre.y) == null) { item.m_gridPos = livre; break; }
                    }
                painel.m_inventory.Add(item);
                Plugin.Log.LogWarning($"Painel do bot: sem lugar pra {item.m_shared.m_name}.");
            }
        }
        painel.Changed(false, false);
        mochila?.Changed(false, false);
    }

    // ----- Detecção / vestir automático -----

    /// <summary>Se ele acabou de pegar o item, já põe na caixa dele.</summary>
    public static bool TentarVestirDaMochila(Humanoid h, Inventory mochila, ItemDrop.ItemData item)
    {
        // Broken items are never placed automatically.
        if (item == null || !mochila.ContainsItem(item) || Quebrado(item)) return false;

        // Bows, ammo, torches and tools are checked before EspacoDeVestir. So an Axes item with
        // chop damage goes to Machado, not Arma.
        if (EhArco(item)) return TentarEspaco(h, mochila, item, Espaco.Arco);
        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Ammo) return TentarEspaco(h, mochila, item, Espaco.Flechas);
        if (item.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Torch) return TentarEspaco(h, mochila, item, Espaco.Tocha);
        if (EhFerramenta(item, Espaco.Picareta)) return TentarEspaco(h, mochila, item, Espaco.Picareta);
        if (EhFerramenta(item, Espaco.Machado)) return TentarEspaco(h, mochila, item, Espaco.Machado);
        Espaco e = EspacoDeVestir(item);
        if (e == Espaco.Nenhum) return false;
        return TentarEspaco(h, mochila, item, e);
    }

    // Tenta pôr o item numa caixa vazia do espaço dele. Se o espaço tem uma caixa só e ela
    // está ocupada, troca pelo atual quando o novo for melhor; o atual vai pro lugar do novo
    // na mochila.
    private static bool TentarEspaco(Humanoid h, Inventory mochila, ItemDrop.ItemData item, Espaco espaco)
    {
        Inventory painel = h.m_inventory;

        // tenta uma caixa vazia primeiro
        foreach (var (x, y) in PainelLayout.Posicoes(espaco))
        {
            // The first empty box wins, with no quality comparison.
            if (painel.GetItemAt(x, y) == null)
                return painel.MoveItemToThis(mochila, item, item.m_stack, x, y);
        }

        // Não tem lugar e o espaço é um item só: troca pelo atual se o novo for melhor.
        var posicoes = PainelLayout.Posicoes(espaco);
        // Slots with several boxes never swap. They only fill empty boxes.
        if (posicoes.Length != 1) return false;

        var (px, py) = posicoes[0];
        ItemDrop.ItemData atual = painel.GetItemAt(px, py);
        if (atual == null || !Melhor(item, atual, espaco)) return false;

        // This is the same order as in PorFerramentaNoPainel. Read the position, remove from the
        // backpack, move the old item into the hole, then move the new one in.
        Vector2i daqui = item.m_gridPos; // o lugar dele na mochila
        BotBody.AntesDeTirarDoPainel(painel, atual); // guarda o que estava na mão antes de trocar
        mochila.RemoveItem(item);                                              // sai da mochila primeiro…
        mochila.MoveItemToThis(painel, atual, atual.m_stack, daqui.x, daqui.y); // …aí o outro cabe nesse buraco…
        painel.MoveItemToThis(mochila, item, item.m_stack, px, py);              // …e vai vestido
        return true;
    }

    /// <summary>O item novo é melhor que o atual? O atual quebrado sempre perde.</summary>
    private static bool Melhor(ItemDrop.ItemData novo, ItemDrop.ItemData atual, Espaco espaco)
    {
        // A broken current item loses even to a weaker new one.
        if (Quebrado(atual)) return true;
        switch (espaco)
        {
            case Espaco.Capacete:
            case Espaco.Peito:
            case Espaco.Pernas:
            case Espaco.Capa:
                return novo.GetArmor() > atual.GetArmor();
            case Espaco.Arma:
                return novo.GetDamage().GetTotalDamage() > atual.GetDamage().GetTotalDamage();
            case Espaco.Escudo:
                return novo.GetBaseBlockPower() > atual.GetBaseBlockPower();
            case Espaco.Picareta:
            case Espaco.Machado:
                return FerramentaMelhor(novo, atual, espaco);
            case Espaco.Arco:
                return novo.GetDamage().GetTotalDamage() > atual.GetDamage().GetTotalDamage();
            default:
                // Amuleto, Utilitario, Flechas, Tocha and the other slots never replace an
                // occupied box.
                return false; // os extras só preenchem caixa vazia
        }
    }

    /// <summary>
    /// Arma pra mão? Arma de uma ou duas mãos com habilidade de luta corpo a corpo.
    /// </summary>
    private static bool EhArmaCorpoACorpo(ItemDrop.ItemData i) =>
        i.m_shared.m_itemType is ItemDrop.ItemData.ItemType.OneHandedWeapon or ItemDrop.ItemData.ItemType.TwoHandedWeapon
            or ItemDrop.ItemData.ItemType.TwoHandedWeaponLeft
        && i.m_shared.m_skillType is Skills.SkillType.Swords or Skills.SkillType.Knives or Skills.SkillType.Unarmed
            or Skills.SkillType.Axes or Skills.SkillType.Clubs or Skills.SkillType.Polearms or Skills.SkillType.Spears;
}
