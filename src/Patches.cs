/*
 * Hooks a companion bot into the game through Harmony patches, so the game's own methods decide
 * most behaviour while bot-specific checks are rerouted. Prefixes that return false skip the game
 * method. They keep the bot from dying, from burning outside a hit, from damaging buildings and
 * from hurting its owner or tamed animals. Postfixes overwrite results for stamina, skills,
 * encumbrance, hover text, poses and sitting, using the bot's BotStatus and CompanionAI
 * components. Other patches forward game events such as spawn, save, deaths, portals, doors and
 * kills of trees, rocks and creatures to BotManager and VidaBot. Short-lived static flags like
 * s_fogoDeGolpe and BotBody.MovendoDoPainel are set in a Prefix and cleared in a Finalizer around
 * a single game call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion
{
    /// <summary>
    /// Each nested class targets one game method, and Harmony binds its Prefix, Postfix, Finalizer
    /// or TargetMethods by those member names.
    /// </summary>
    internal static class Patches
    {
        /// <summary>
        /// Set only between the AddFireDamage Prefix and its Finalizer. SEMan_AddStatusEffect reads
        /// it to tell burning caused by a hit from any other burning.
        /// </summary>
        private static bool s_fogoDeGolpe; // ligado enquanto o jogo aplica AddFireDamage

        // Stamina e habilidades do BOT, ligadas nos mesmos pontos do jogo usados pelo player.
        private static BotStatus StatusDe(Character c)
        {
            // Returns null both for non-bots and for a bot lacking a BotStatus component. Callers
            // treat null as "leave the game's value alone".
            return BotBody.EhBot(c) ? c.GetComponent<BotStatus>() : null;
        }

        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class ZNetScene_Awake
        {
            /// <summary>
            /// Runs before the game's Awake body on each ZNetScene instance and hands that instance
            /// to BotPrefab.Registrar.
            /// </summary>
            private static void Prefix(ZNetScene __instance)
            {
                BotPrefab.Registrar(__instance);
            }
        }

        [HarmonyPatch(typeof(Terminal), "InitTerminal")]
        private static class Terminal_InitTerminal
        {
            // InitTerminal dispara a cada vez que o terminal é aberto (F5), não só uma vez.
            private static bool _feito;

            private static void Postfix()
            {
                // Static guard, so the "bot" console command is constructed once per process
                // rather than again on every terminal opening.
                if (_feito) return;
                _feito = true;

                // Registers the "bot" console command. Its arguments go unchanged to
                // BotManager.Comando, and the long string is the help text shown for the command.
                new Terminal.ConsoleCommand(
                    "bot",
                    Tr.T("chama o seu bot | bot help: lista todos os comandos | bot modo tranquilo/proteger/caçar | bot estilo agressivo/equilibrado/defensivo | bot habilidades | bot ficar | bot seguir | bot casa | bot barco | bot sair | bot coletar | bot bau | bot guardar | bot consertar | bot status | bot diario | bot pose | bot perto/longe/normal | bot treinar | bot carroca | bot solta | tecla U: roda de comandos | tecla J: cortar/minerar o que você olha (J olhando pra nada ou bot para: para) | bot toca musica | bot proxima | bot para musica"),
                    (Terminal.ConsoleEvent)(args => BotManager.Comando(args)));
            }
        }

        [HarmonyPatch(typeof(Player), "OnSpawned")]
        private static class Player_OnSpawned
        {
            private static void Postfix(Player __instance)
            {
                // Fires for every Player that spawns, with no local-player check, unlike the death
                // and portal hooks further down.
                BotManager.AoNascer(__instance);
            }
        }

        [HarmonyPatch(typeof(Player), "Save")]
        private static class Player_Save
        {
            /// <summary>
            /// A Prefix, so BotManager.AoSalvar runs before the game writes the player's data.
            /// </summary>
            private static void Prefix(Player __instance)
            {
                BotManager.AoSalvar(__instance);
            }
        }

        [HarmonyPatch(typeof(BaseAI), nameof(BaseAI.IsEnemy), new[] { typeof(Character), typeof(Character) })]
        private static class BaseAI_IsEnemy
        {
            private static void Postfix(Character a, Character b, ref bool __result)
            {
                // A training pair is always reported as enemies, even when the game said
                // otherwise. This check comes before the early return so it can turn false into
                // true.
                if (TreinoBot.Par(a, b))
                {
                    __result = true;
                    return;
                }
                // Past this point the patch only ever turns true into false, never false into
                // true.
                if (!__result) return;
                bool aBot = BotBody.EhBot(a), bBot = BotBody.EhBot(b);
                if (!aBot && !bBot) return;
                // && binds tighter than ||, so this reads (a is bot and b is player or bot) or (b
                // is bot and a is player). For example, bot vs wolf stays hostile unless one of
                // them is a downed bot, in which case the next branch clears it.
                if (aBot && (b.IsPlayer() || bBot) || bBot && a.IsPlayer()) __result = false;
                else if ((aBot && BotBody.EstaCaido(a)) || (bBot && BotBody.EstaCaido(b))) __result = false;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
        private static class Character_Damage
        {
            private static bool Prefix(Character __instance, HitData hit)
            {
                // A null hit gives a null attacker, so every attacker-based branch below is
                // skipped for it.
                var attacker = hit?.GetAttacker();

                // MODO DE TREINO: alvo de treino e bot que se defende e mostra
                // quando acertaria. Ver TreinoBot.Defendeu.
                if (TreinoBot.Ativo && attacker != null && TreinoBot.Par(__instance, attacker))
                {
                    bool bot = BotBody.EhBot(attacker);
                    // During training no damage is ever applied. The hit is either blocked by
                    // Defendeu or only recorded through Acertou, and the false return skips
                    // Character.Damage in both cases.
                    if (!TreinoBot.Defendeu(__instance as Humanoid, hit, attacker, bot))
                        TreinoBot.Acertou(bot, BotManager.Corpo, hit);
                    return false;
                }

                // Records when the local player last struck something that is not a bot. The time
                // goes into CompanionAI.DonoAtacouEm.
                if (attacker != null && attacker == Player.m_localPlayer && !BotBody.EhBot(__instance))
                    CompanionAI.DonoAtacouEm = Time.time;
                // Non-bot targets take damage normally, except that a player or a tamed creature
                // hit by a bot takes none. The player check matches any player, not only the
                // owner.
                if (!BotBody.EhBot(__instance))
                {
                    // Bot não fere o dono nem os animais domados.
                    if (__instance.IsPlayer() || __instance.IsTamed())
                    {
                        if (attacker != null && BotBody.EhBot(attacker)) return false;
                    }
                    return true;
                }
                // Caído não leva nada: vida de NPC não conta, só o corpo que fica no chão.
                if (BotBody.EstaCaido(__instance)) return false;

                // BOT NÃO MORRE DE FOGO AMIGO
                if (attacker != null && (attacker.IsPlayer() || BotBody.EhBot(attacker))) return false;
                // Fogo sem atacante (queimadura, fogueira) não fere o bot.
                if (attacker == null && hit != null
                    && (hit.m_damage.m_fire > 0f || hit.m_hitType == HitData.HitType.Burning
                        || hit.m_statusEffectHash == SEMan.s_statusEffectBurning))
                    return false;
                // Every other hit on a standing bot, such as one from a hostile creature, reaches
                // the game's damage code.
                return true;
            }
        }

        [HarmonyPatch(typeof(Character), "OnDeath")]
        private static class Character_OnDeath_Contar
        {
            private static void Prefix(Character __instance)
            {
                // Only creatures count: players and bots are ignored. The killer is read from the
                // last hit before the game's death handling runs.
                if (__instance == null || __instance.IsPlayer() || BotBody.EhBot(__instance)) return;
                // quem matou?
                var killer = __instance.m_lastHit != null ? __instance.m_lastHit.GetAttacker() : null;
                // A boss is reported to VidaBot.AoMorrerChefe whoever killed it. The kill counter
                // only rises when the last hit came from a bot.
                if (killer != null && BotBody.EhBot(killer)) VidaBot.Contar(Diario.Mortes, 1);
                if (__instance.IsBoss()) VidaBot.AoMorrerChefe(__instance);
            }
        }

        [HarmonyPatch(typeof(TreeBase), "RPC_Damage")]
        private static class TreeBase_Contar
        {
            /// <summary>
            /// Runs after the game has handled the hit.
            /// </summary>
            private static void Postfix(TreeBase __instance, HitData hit)
            {
                var a = hit?.GetAttacker();
                // Counts the tree only if, after that hit, the TreeBase or its ZNetView is gone or
                // invalid. Hits that leave the tree standing add nothing.
                if (a != null && BotBody.EhBot(a))
                    if (__instance == null || !__instance.m_nview || !__instance.m_nview.IsValid())
                        VidaBot.Contar(Diario.Arvores, 1);
            }
        }

        // Rocha/minério: MineRock5 pelo DamageArea, MineRock pelo RPC_Hit.
        [HarmonyPatch(typeof(MineRock5), "DamageArea")]
        private static class MineRock5_Contar
        {
            /// <summary>
            /// Adds one stone for every DamageArea call by a bot that returns true. There is no
            /// destroyed-object check here, unlike MineRock_Contar.
            /// </summary>
            private static void Postfix(HitData hit, bool __result)
            {
                var a = hit?.GetAttacker();
                if (__result && a != null && BotBody.EhBot(a)) VidaBot.Contar(Diario.Pedras, 1);
            }
        }

        [HarmonyPatch(typeof(MineRock), "RPC_Hit")]
        private static class MineRock_Contar
        {
            private static void Postfix(MineRock __instance, HitData hit)
            {
                var a = hit?.GetAttacker();
                // Same destroyed-after-hit test as the tree counter, applied to single-piece
                // rocks.
                if (a != null && BotBody.EhBot(a))
                    if (__instance == null || !__instance.m_nview || !__instance.m_nview.IsValid())
                        VidaBot.Contar(Diario.Pedras, 1);
            }
        }

        // Pose (bot pose): o bot em pose conta como em emote.
        [HarmonyPatch(typeof(Character), "InEmote")]
        private static class Character_InEmote_Pose
        {
            private static void Postfix(Character __instance, ref bool __result)
            {
                // The Count check skips the Contains lookup for every character whenever no bot is
                // posing. The result only ever changes from false to true.
                if (!__result && CompanionAI.EmPose.Count > 0 && CompanionAI.EmPose.Contains(__instance))
                    __result = true;
            }
        }

        [HarmonyPatch(typeof(Character), "IsCrouching")]
        private static class Character_IsCrouching_Bot
        {
            private static void Postfix(Character __instance, ref bool __result)
            {
                // Same pattern as the pose patch: a bot listed in CompanionAI.Agachados reports
                // crouching even when the game says it is not.
                if (!__result && CompanionAI.Agachados.Count > 0 && CompanionAI.Agachados.Contains(__instance)) __result = true;
            }
        }

        // Bot caído não recebe dano.
        [HarmonyPatch(typeof(Character), nameof(Character.ApplyDamage))]
        private static class Character_ApplyDamage
        {
            private static bool Prefix(Character __instance)
            {
                // Non-bots always proceed. A bot is skipped only while downed, which backs up the
                // same check in the Character.Damage prefix for any path reaching ApplyDamage.
                return !BotBody.EhBot(__instance) || !BotBody.EstaCaido(__instance);
            }
        }

        // Cai em vez de morrer.
        [HarmonyPatch(typeof(Character), nameof(Character.CheckDeath))]
        private static class Character_CheckDeath
        {
            private static bool Prefix(Character __instance)
            {
                if (!BotBody.EhBot(__instance)) return true;
                // The game's CheckDeath never runs for a bot. With health above zero nothing
                // happens; an already-dead bot is left as it is.
                if (__instance.IsDead() || __instance.GetHealth() > 0f) return false;

                var status = __instance.GetComponent<BotStatus>();
                // At zero or below, an active bot is downed through Cair. Without an active status
                // the bot is kept alive instead, so health -5 becomes 1.
                if (status != null && status.Ativo) status.Cair(); // BOT cai, não morre
                else __instance.SetHealth(1f);
                return false;
            }
        }

        // Enquanto o jogo aplica dano de fogo de um golpe, a queimadura passa normalmente.
        [HarmonyPatch(typeof(Character), nameof(Character.AddFireDamage))]
        private static class Character_AddFireDamage
        {
            private static void Prefix() { s_fogoDeGolpe = true; }
            /// <summary>
            /// A Finalizer runs even if AddFireDamage throws, so the flag cannot stay stuck on and
            /// let later burning through.
            /// </summary>
            private static void Finalizer() { s_fogoDeGolpe = false; }
        }

        /// <summary>
        /// Pins the five-parameter overload of AddStatusEffect, the one keyed by a name hash.
        /// </summary>
        [HarmonyPatch(typeof(SEMan), nameof(SEMan.AddStatusEffect), new[]
        {
            typeof(int), typeof(bool), typeof(int), typeof(float), typeof(short)
        })]
        private static class SEMan_AddStatusEffect
        {
            private static bool Prefix(SEMan __instance, int nameHash, ref StatusEffect __result)
            {
                // Only burning is examined. During a hit (s_fogoDeGolpe set), or on non-bots, the
                // effect is added as usual.
                if (nameHash != SEMan.s_statusEffectBurning || s_fogoDeGolpe) return true;
                // Fora de um golpe, o bot não pega queimadura.
                if (!BotBody.EhBot(__instance.m_character)) return true;
                // Skipping the method with a null result means the bot simply receives no burning
                // effect.
                __result = null;
                return false;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetHoverText))]
        private static class Character_GetHoverText
        {
            private static void Postfix(Character __instance, ref string __result)
            {
                if (!BotBody.EhBot(__instance)) return;
                var body = __instance.GetComponent<BotBody>();
                // A bot's whole hover text is replaced, not appended to. The Unity bool check also
                // rejects a missing or destroyed BotBody.
                if (body) __result = body.TextoHover();
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetHoverName))]
        private static class Character_GetHoverName
        {
            private static void Postfix(Character __instance, ref string __result)
            {
                if (!BotBody.EhBot(__instance)) return;
                var body = __instance.GetComponent<BotBody>();
                // While downed, the bot's name gets a suffix with the remaining down time,
                // formatted by BotBody.Relogio from SegundosCaido.
                if (body && body.Caido) __result += Tr.T(" <color=#ff6060>(caído {0})</color>", BotBody.Relogio(body.SegundosCaido));
            }
        }

        // Esconde o hud de inimigo do bot.
        [HarmonyPatch(typeof(EnemyHud), "UpdateHuds")]
        private static class EnemyHud_UpdateHuds
        {
            private static void Prefix(EnemyHud __instance)
            {
                // Before each hud update, resets the hover timer of every hud entry whose key is a
                // bot.
                foreach (var kv in __instance.m_huds)
                    if (BotBody.EhBot(kv.Key)) kv.Value.m_hoverTimer = 0f;
            }
        }

        [HarmonyPatch(typeof(Container), "Load")]
        private static class Container_Load
        {
            private static bool Prefix(Container __instance, ref bool __result)
            {
                // Other containers load normally.
                if (!BotBody.EhMochilaDeBot(__instance)) return true;
                // For a bot backpack the stored contents are never read, and the method reports
                // false.
                __result = false; // mochila nasce vazia: o estado vem do lifecycle do bot
                return false;
            }
        }

        [HarmonyPatch(typeof(Inventory), nameof(Inventory.MoveItemToThis), new[] { typeof(Inventory), typeof(ItemDrop.ItemData) })]
        private static class Inventory_MoveItemToThis
        {
            private static void Prefix(Inventory fromInventory, ItemDrop.ItemData item)
            {
                // The flag is true only while moving out of a bot inventory. AntesDeTirarDoPainel
                // is still called for every source, before the item leaves it.
                BotBody.MovendoDoPainel = BotBody.EhInventarioDeBot(fromInventory);
                BotBody.AntesDeTirarDoPainel(fromInventory, item);
            }
            // Cleared even if the move throws, so the flag never outlives one move.
            private static void Finalizer() { BotBody.MovendoDoPainel = false; }
        }

        /// <summary>
        /// Second overload, with a target grid position. It gets the same hooks so both move paths
        /// are covered.
        /// </summary>
        [HarmonyPatch(typeof(Inventory), nameof(Inventory.MoveItemToThis), new[] { typeof(Inventory), typeof(ItemDrop.ItemData), typeof(int), typeof(int), typeof(int) })]
        private static class Inventory_MoveItemToThis_Posicao
        {
            private static void Prefix(Inventory fromInventory, ItemDrop.ItemData item)
            {
                BotBody.MovendoDoPainel = BotBody.EhInventarioDeBot(fromInventory);
                BotBody.AntesDeTirarDoPainel(fromInventory, item);
            }
            private static void Finalizer() { BotBody.MovendoDoPainel = false; }
        }

        // "Take All" do painel esvazia a mochila inteira de uma vez.
        [HarmonyPatch(typeof(Inventory), nameof(Inventory.MoveAll))]
        private static class Inventory_MoveAll
        {
            /// <summary>
            /// Called once before the whole inventory is moved, rather than once per item.
            /// </summary>
            private static void Prefix(Inventory fromInventory) { BotBody.AntesDeEsvaziarOPainel(fromInventory); }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.RaiseSkill))]
        private static class Character_RaiseSkill
        {
            /// <summary>
            /// For any bot the game's RaiseSkill is always skipped. Only an active BotStatus gains
            /// progress, so an inactive bot learns nothing at all.
            /// </summary>
            private static bool Prefix(Character __instance, Skills.SkillType skill, float value)
            {
                var st = StatusDe(__instance);
                if (st == null) return true;            // não é bot: jogo segue normal
                if (st.Ativo) st.SubirHabilidade(skill, value);
                return false;                             // bot sobe habilidade só no BotStatus
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetSkillFactor))]
        private static class Character_GetSkillFactor
        {
            private static void Postfix(Character __instance, Skills.SkillType skill, ref float __result)
            {
                var st = StatusDe(__instance);
                // Overrides the game's factor only for an active bot; inactive bots keep whatever
                // the game computed.
                if (st != null && st.Ativo) __result = st.FatorHabilidade(skill);
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetRandomSkillFactor))]
        private static class Character_GetRandomSkillFactor
        {
            /// <summary>
            /// A Prefix rather than a Postfix, so for an active bot the game's own random roll is
            /// skipped entirely and BotStatus supplies the value.
            /// </summary>
            private static bool Prefix(Character __instance, Skills.SkillType skill, ref float __result)
            {
                var st = StatusDe(__instance);
                if (st == null || !st.Ativo) return true;
                __result = st.FatorAleatorioHabilidade(skill);
                return false;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetSkillLevel))]
        private static class Character_GetSkillLevel
        {
            private static void Postfix(Character __instance, Skills.SkillType skillType, ref float __result)
            {
                var st = StatusDe(__instance);
                // Same rule as the skill factor: the level comes from BotStatus only while it is
                // active.
                if (st != null && st.Ativo) __result = st.NivelHabilidade(skillType);
            }
        }

        [HarmonyPatch(typeof(Character), "OnNearFire")]
        private static class Character_OnNearFire
        {
            private static void Postfix(Character __instance)
            {
                if (!BotBody.EhBot(__instance)) return;
                var status = __instance.GetComponent<BotStatus>();
                // Called after the game's near-fire handling, for bots that have a BotStatus.
                if (status) status.PertoDoFogo();
            }
        }

        [HarmonyPatch(typeof(WearNTear), "Damage")]
        private static class WearNTear_Damage
        {
            // bot não danifica construções.
            private static bool Prefix(HitData hit)
            {
                // A null hit or an attacker that is not a bot lets the damage through. Any hit
                // whose attacker is a bot is dropped.
                var fonte = hit?.GetAttacker();
                if (fonte == null || !BotBody.EhBot(fonte)) return true;
                return false;                            // bot não destrói estrutura
            }
        }

        [HarmonyPatch(typeof(Teleport), "Interact")]
        private static class Teleport_Interact
        {
            // Entrada/saída de dungeon: avisa o BotManager.
            private static void Postfix(Humanoid character, bool __result)
            {
                // Only successful interactions by a Player are reported.
                if (__result && character is Player p) BotManager.AoPassarPelaPorta(p);
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.CheckRun))]
        private static class Character_CheckRun
        {
            // o jogo decidiu correr. Bot por stamina: sem fôlego, segue andando.
            private static void Postfix(Character __instance, float dt, ref bool __result)
            {
                // Can only cancel a run the game already chose. PodeCorrer is therefore consulted
                // just on frames where running was requested, and gets that frame's dt.
                if (!__result) return;
                var status = StatusDe(__instance);
                if (status != null && status.Ativo && !status.PodeCorrer(dt)) __result = false;
            }
        }

        [HarmonyPatch(typeof(TeleportWorld), nameof(TeleportWorld.Teleport))]
        private static class TeleportWorld_Teleport
        {
            private static void Postfix(TeleportWorld __instance, Player player)
            {
                // IsTeleporting is checked after the call, so only a teleport that actually
                // started for the local player is reported, together with the portal's
                // m_allowAllItems flag.
                if (player != null && player == Player.m_localPlayer && player.IsTeleporting())
                    BotManager.AoUsarPortal(player, __instance.m_allowAllItems);
            }
        }

        // Avisa o bot quando o dono morre.
        [HarmonyPatch(typeof(Player), "OnDeath")]
        private static class Player_OnDeath
        {
            private static void Postfix(Player __instance)
            {
                // Other players' deaths are ignored.
                if (__instance == Player.m_localPlayer)
                    BotManager.AoDonoMorrer(__instance);
            }
        }

        // Bot sentado conta como preso (attached).
        [HarmonyPatch(typeof(Character), nameof(Character.IsAttached))]
        private static class Character_IsAttached
        {
            private static void Postfix(Character __instance, ref bool __result)
            {
                // Only turns false into true, and only for a bot whose CompanionAI reports
                // sitting.
                if (__result || !BotBody.EhBot(__instance)) return;
                var ai = __instance.GetComponent<CompanionAI>();
                if (ai != null && ai.Sentado) __result = true;
            }
        }

        // Sentado: não se move. Congelado sem estar sentado: destrava o corpo.
        [HarmonyPatch(typeof(Character), "UpdateMotion")]
        private static class Character_UpdateMotion
        {
            /// <summary>
            /// Static, so the warning below is logged at most once per session for all bots
            /// together.
            /// </summary>
            private static bool s_avisou;
            private static bool Prefix(Character __instance)
            {
                if (!BotBody.EhBot(__instance)) return true;
                var ai = __instance.GetComponent<CompanionAI>();
                // Returning false skips the game's motion update, which keeps a sitting bot in
                // place.
                if (ai != null && ai.Sentado) return false;   // sentado: deixa congelado
                var body = __instance.m_body;
                if (body && body.isKinematic)                  // congelado sem estar sentado: destrava
                {
                    // A kinematic body on a bot that is not sitting gets physics and gravity back
                    // before the normal motion update runs.
                    body.isKinematic = false;
                    body.useGravity = true;
                    if (!s_avisou) { s_avisou = true; Plugin.Log.LogWarning("Bot estava congelado sem estar sentado; destravei."); }
                }
                return true;
            }
        }

        // Direção de olhar reta pra cima/baixo vira a frente do bot no plano.
        [HarmonyPatch(typeof(Character), nameof(Character.SetLookDir))]
        private static class Character_SetLookDir
        {
            private static bool s_avisou;
            private static void Prefix(Character __instance, ref Vector3 dir)
            {
                // Acts only when the horizontal part is under 0.001 long. For example (0,1,0)
                // gives x²+z² = 0, so the direction is replaced by the bot's forward flattened
                // onto the ground.
                if (dir.x * dir.x + dir.z * dir.z > 1e-6f || !BotBody.EhBot(__instance)) return;
                Vector3 fwd = __instance.transform.forward;
                fwd.y = 0f;
                // If the bot's own forward is also nearly vertical, world forward is used so the
                // direction is never zero.
                dir = fwd.sqrMagnitude > 1e-6f ? fwd.normalized : Vector3.forward;
                if (!s_avisou) { s_avisou = true; Plugin.Log.LogInfo("Bot: direção de olhar reta pra cima/baixo corrigida (isso gerava o aviso 'Look rotation viewing vector is zero')."); }
            }
        }

        // Ataque do bot não acerta o terreno: o bot não cava o chão.
        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.StartAttack))]
        private static class Humanoid_StartAttack_SemCavar
        {
            private static void Postfix(Humanoid __instance, bool __result)
            {
                // Only for an attack that actually started and exists. Turning off m_hitTerrain
                // leaves hits on objects and creatures untouched.
                if (!__result || !BotBody.EhBot(__instance) || __instance.m_currentAttack == null) return;
                __instance.m_currentAttack.m_hitTerrain = false;
            }
        }

        // Golpe do bot em rocha sem área ganha o raio de mineração da configuração.
        [HarmonyPatch(typeof(MineRock5), nameof(MineRock5.Damage))]
        private static class MineRock5_Damage_EmArea
        {
            private static void Prefix(HitData hit)
            {
                // Hits that already have an area radius are left alone.
                if (hit == null || hit.m_radius > 0f) return;   // já tem área: não mexe
                var fonte = hit.GetAttacker();
                // A bot's point hit gets the configured mining radius, so a radius of 0 becomes
                // Plugin.RaioMineracao.Value.
                if (fonte != null && BotBody.EhBot(fonte)) hit.m_radius = Plugin.RaioMineracao.Value;
            }
        }

        [HarmonyPatch]
        private static class Obra_Damage
        {
            /// <summary>
            /// One Postfix is shared by five Damage methods: trees, logs, both rock kinds and
            /// destructibles.
            /// </summary>
            private static IEnumerable<MethodBase> TargetMethods()
            {
                yield return AccessTools.Method(typeof(TreeBase), "Damage");
                yield return AccessTools.Method(typeof(TreeLog), "Damage");
                yield return AccessTools.Method(typeof(MineRock), "Damage");
                yield return AccessTools.Method(typeof(MineRock5), "Damage");
                yield return AccessTools.Method(typeof(Destructible), "Damage");
            }

            private static void Postfix(HitData hit)
            {
                var atacante = hit?.GetAttacker();
                if (atacante == null || !BotBody.EhBot(atacante)) return;
                var ai = atacante.GetComponent<CompanionAI>();
                if (ai != null)
                {
                    // The bot's AI is told about the hit first, and then its weapon is worn. The
                    // hit needs no bot with a CompanionAI to succeed, and bots without one are
                    // skipped.
                    ai.AoAcertarObra();
                    ai.GastarArma();
                }
            }
        }

        // Golpe do bot em criatura gasta a arma.
        [HarmonyPatch(typeof(Character), nameof(Character.Damage))]
        private static class Character_Damage_GastaArmaDoBot
        {
            /// <summary>
            /// A second patch on Character.Damage. Harmony runs postfixes even when a prefix
            /// skipped the original, so this also fires for hits the prefix above dropped, such as
            /// training hits.
            /// </summary>
            private static void Postfix(Character __instance, HitData hit)
            {
                var atacante = hit?.GetAttacker();
                // A bot hitting itself does not wear its weapon.
                if (atacante == null || atacante == __instance || !BotBody.EhBot(atacante)) return;
                var ai = atacante.GetComponent<CompanionAI>();
                if (ai != null) ai.GastarArma();
            }
        }

        // Marca o baú do bot no texto de hover.
        [HarmonyPatch(typeof(Container), nameof(Container.GetHoverText))]
        private static class Container_GetHoverText
        {
            private static void Postfix(Container __instance, ref string __result)
            {
                // Appends a marker line to the hover text of the container BotManager recognises
                // as the bot's chest.
                if (BotManager.EhBauDoBot(__instance))
                    __result += Tr.T("\n<color=#FFD24A>Baú do bot</color> (/bot bau desmarca)");
            }
        }

        // Bot travado pelo peso não se move.
        [HarmonyPatch(typeof(Character), nameof(Character.CanMove))]
        private static class Character_CanMove
        {
            private static void Postfix(Character __instance, ref bool __result)
            {
                // Only blocks movement the game would allow. TravadoDePeso is checked without the
                // Ativo test used elsewhere.
                if (!__result) return;
                var st = StatusDe(__instance);
                if (st != null && st.TravadoDePeso) __result = false;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.IsEncumbered))]
        private static class Character_IsEncumbered
        {
            private static void Postfix(Character __instance, ref bool __result)
            {
                var st = StatusDe(__instance);
                // For an active bot the result is overwritten in both directions, so the bot's own
                // weight rule fully replaces the game's.
                if (st != null && st.Ativo) __result = st.Pesado;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.HaveStamina))]
        private static class Character_HaveStamina
        {
            private static void Postfix(Character __instance, float amount, ref bool __result)
            {
                var st = StatusDe(__instance);
                // The stamina check is answered only from the bot's own pool while active.
                if (st != null && st.Ativo) __result = st.Stamina.Tem(amount);
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.UseStamina))]
        private static class Character_UseStamina
        {
            private static void Postfix(Character __instance, float stamina)
            {
                var st = StatusDe(__instance);
                // A Postfix, so the game's UseStamina still runs. The bot's pool is charged scaled
                // by Game.m_staminaRate: amount 10 at rate 1.5 costs 15.
                if (st != null && st.Ativo) st.Stamina.Usar(stamina * Game.m_staminaRate);
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetMaxStamina))]
        private static class Character_GetMaxStamina
        {
            private static void Postfix(Character __instance, ref float __result)
            {
                var st = StatusDe(__instance);
                // Max stamina comes from the bot's pool while active.
                if (st != null && st.Ativo) __result = st.Stamina.Max;
            }
        }

        [HarmonyPatch(typeof(Character), nameof(Character.GetStaminaPercentage))]
        private static class Character_GetStaminaPercentage
        {
            private static void Postfix(Character __instance, ref float __result)
            {
                var st = StatusDe(__instance);
                // The Max > 0 guard avoids dividing by zero. For example, Atual 30 with Max 120
                // gives 0.25.
                if (st != null && st.Ativo && st.Stamina.Max > 0f)
                    __result = st.Stamina.Atual / st.Stamina.Max;
            }
        }

        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UpdateEquipmentStatusEffects))]
        private static class Humanoid_UpdateEquipmentStatusEffects
        {
            private static void Postfix(Humanoid __instance)
            {
                // Runs after the game refreshes equipment effects, so BotEquipamento can add its
                // extras on top for bots.
                if (BotBody.EhBot(__instance)) BotEquipamento.AtualizarEfeitosExtras(__instance);
            }
        }

        // Mochila do bot não é salva pelo Container.
        [HarmonyPatch(typeof(Container), nameof(Container.Save))]
        private static class Container_Save
        {
            /// <summary>
            /// Pairs with Container_Load: a bot backpack is neither saved nor loaded by Container.
            /// </summary>
            private static bool Prefix(Container __instance)
            { return !BotBody.EhMochilaDeBot(__instance); }
        }
    }
}
