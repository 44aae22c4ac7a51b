using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace JarvisCompanion
{
    /// <summary>
    /// A armadura: o que escudo, pancada e durabilidade olham.
    /// </summary>
    public static class ArmaduraBot
    {
        /// <summary>
        /// Empty slots are skipped, so a bare bot yields nothing and its base armour is 0.
        /// </summary>
        private static IEnumerable<ItemDrop.ItemData> Pecas(Humanoid h)
        {
            if (h.m_chestItem != null) yield return h.m_chestItem;
            if (h.m_legItem != null) yield return h.m_legItem;
            if (h.m_helmetItem != null) yield return h.m_helmetItem;
            if (h.m_shoulderItem != null) yield return h.m_shoulderItem;
        }

        /// <summary>O jogador e o bot: os dois contam como os que vestem armadura.</summary>
        public static bool ArmaduraVale(Character c)
            => c.IsPlayer() || BotBody.EhBot(c);

        public static float Total(Humanoid h)
        {
            float armor = 0f;
            foreach (var it in Pecas(h)) armor += it.GetArmor();
            // Status effects adjust the sum only after all pieces are added. A missing SEMan
            // leaves the raw sum.
            h.GetSEMan()?.ApplyArmorMods(ref armor);
            return armor;
        }

        /// <summary>O que o jogo pergunta quando pancadas mexem na armadura: vale a do bot.</summary>
        [HarmonyPatch(typeof(Character), nameof(Character.GetBodyArmor))]
        private static class Character_GetBodyArmor
        {
            private static void Postfix(Character __instance, ref float __result)
            {
                // Only bots get a new value. Every other character keeps the game's result.
                if (BotBody.EhBot(__instance) && __instance is Humanoid h)
                    __result = Total(h);
            }
        }

        /// <summary>Os modificadores de dano das peças vestidas pelo bot entram na conta.</summary>
        [HarmonyPatch(typeof(Character), nameof(Character.ApplyArmorDamageMods))]
        private static class Character_ApplyArmorDamageMods
        {
            private static void Postfix(Character __instance, ref HitData.DamageModifiers mods)
            {
                if (!BotBody.EhBot(__instance) || __instance is not Humanoid h) return;

                foreach (var it in Pecas(h))
                    mods.Apply(it.m_shared.m_damageModifiers);
            }
        }

        /// <summary>O golpe estraga a armadura: sorteia uma peça, como no jogador.</summary>
        [HarmonyPatch(typeof(Character), nameof(Character.DamageArmorDurability))]
        private static class Character_DamageArmorDurability
        {
            private static void Postfix(Character __instance, HitData hit)
            {
                if (!BotBody.EhBot(__instance) || __instance is not Humanoid h || hit == null) return;

                var pecas = new List<ItemDrop.ItemData>(Pecas(h));
                if (pecas.Count == 0) return;

                // Only physical and elemental damage wear the armour. A hit with neither leaves
                // every piece untouched.
                float dano = hit.GetTotalPhysicalDamage() + hit.GetTotalElementalDamage();
                if (dano <= 0f) return;

                // The int overload of Random.Range excludes the upper bound, so the index stays
                // within 0..Count-1. Only one piece wears per hit.
                var peca = pecas[UnityEngine.Random.Range(0, pecas.Count)];
                // Durability stops at zero. For example, 5 durability hit by 8 damage leaves 0.
                peca.m_durability = UnityEngine.Mathf.Max(0f, peca.m_durability - dano);
            }
        }

        /// <summary>Pancada recebida: a conta da armadura passa a valer também pro bot.</summary>
        [HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class Character_RPC_Damage
        {
            private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instrucoes)
            {
                var lista = new List<CodeInstruction>(instrucoes);
                var isPlayer = AccessTools.Method(typeof(Character), nameof(Character.IsPlayer));
                var armadura = AccessTools.Method(typeof(Character), nameof(Character.GetBodyArmor));

                /* troca o IsPlayer() logo antes do GetBodyArmor() por "é jogador ou é bot" */
                int daChamada = lista.FindIndex(c => c.Calls(armadura));
                int doIsPlayer = -1;
                // Looks back at most 12 instructions from the GetBodyArmor call and takes the
                // nearest IsPlayer call in that window. If the call isn't found, the index is -1
                // and the loop never runs.
                for (int i = daChamada - 1; i >= 0 && i >= daChamada - 12; i--)
                    if (lista[i].Calls(isPlayer)) { doIsPlayer = i; break; }

                // On a miss, the instructions go back untouched, so the game keeps its own
                // player-only check.
                if (daChamada < 0 || doIsPlayer < 0)
                {
                    Plugin.Log.LogError("Armadura do bot: não achei o lugar no RPC_Damage (o jogo mudou?). O bot vai ficar sem armadura.");
                    return lista;
                }

                // IsPlayer takes the Character from the stack, and so does the static
                // ArmaduraVale, so the stack stays the same. The opcode must become Call because
                // the new target is static.
                lista[doIsPlayer].opcode = OpCodes.Call;
                lista[doIsPlayer].operand = AccessTools.Method(typeof(ArmaduraBot), nameof(ArmaduraVale));
                return lista;
            }
        }
    }
}
