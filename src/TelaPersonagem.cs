/*
 * Shows the companion next to the selected character on the character-select screen. It only does
 * this when that character's saved custom data has an active bot state and the config option is
 * on. Harmony postfixes call `Mostrar` after the game builds the preview and `Esconder` after it
 * clears it. The single static `_bot` field holds the one preview copy. Each `Mostrar` first
 * removes any earlier one.
 */
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using JarvisCompanion.Core;

namespace JarvisCompanion
{
    /// <summary>O bot aparece também fora do jogo: na tela de escolher personagem, se o
    /// personagem tem um bot ativo, o robô é posto do lado dele, vestido.</summary>
    internal static class TelaPersonagem
    {
        private static GameObject _bot;

        [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.SetupCharacterPreview))]
        private static class FejdStartup_SetupCharacterPreview
        {
            private static void Postfix(FejdStartup __instance) => Mostrar(__instance);
        }

        [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.ClearCharacterPreview))]
        private static class FejdStartup_ClearCharacterPreview
        {
            private static void Postfix() => Esconder();
        }

        public static void Mostrar(FejdStartup tela)
        {
            // Removing the previous preview first keeps at most one bot on the stage when the
            // player switches characters.
            Esconder();
            try
            {
                GameObject instancia = tela.m_playerInstance;
                if (!instancia || !Plugin.MostrarNaTelaDePersonagem.Value) return;
                Player p = instancia.GetComponent<Player>();
                if (!p) return;

                BotState estado = BotState.LerDe(p.m_customData, out _);
                if (!estado.Ativo) return;

                // Ao lado do ponto de pré-visualização do personagem.
                Transform ponto = tela.m_characterPreviewPoint;
                // Offsets from the preview point to its left by `TelaLado` and backward by
                // `TelaAtras`, then yaws it by `TelaGiro` degrees.
                Vector3 onde = ponto.position - ponto.right * Plugin.TelaLado.Value - ponto.forward * Plugin.TelaAtras.Value;
                Quaternion vira = ponto.rotation * Quaternion.Euler(0f, Plugin.TelaGiro.Value, 0f);
                // The flag is set only around the `Instantiate` call and reset in `finally`, so
                // later spawns are unaffected even if instantiation throws.
                ZNetView.m_forceDisableInit = true;
                try
                {
                    _bot = UnityEngine.Object.Instantiate(tela.m_playerPrefab, onde, vira);
                }
                finally
                {
                    ZNetView.m_forceDisableInit = false;
                }
                UnityEngine.Object.Destroy(_bot.GetComponent<Rigidbody>());   // parado num palco: sem cair, sem empurrar nada

                foreach (Animator an in _bot.GetComponentsInChildren<Animator>())
                    an.updateMode = AnimatorUpdateMode.Normal;

                Player bot = _bot.GetComponent<Player>();
                bot.SetPlayerModel(BotBody.Modelo);
                bot.SetHair(BotBody.Cabelo);
                bot.SetBeard(BotBody.Barba);
                bot.SetHairColor(BotBody.CorCabelo);
                bot.SetSkinColor(BotBody.CorPele);

                // Equipment is stored as Base64 of a `ZPackage`. The `m_isLoading` flag is held
                // around the inventory load and equip sync, and reset even on failure.
                if (!string.IsNullOrEmpty(estado.EquipamentoBase64))
                {
                    bot.m_isLoading = true;
                    try { bot.m_inventory.Load(new ZPackage(System.Convert.FromBase64String(estado.EquipamentoBase64))); BotEquipamento.Sincronizar(bot); }
                    finally { bot.m_isLoading = false; }
                }
            }
            catch (System.Exception exc)
            {
                Plugin.Log.LogWarning("Não deu pra mostrar o bot na tela de personagem: " + exc);
                // A failure partway through would leave a half-built bot behind, so it is removed
                // here.
                Esconder();
            }
        }

        public static void Esconder()
        {
            // The Unity bool test also covers an object that was already destroyed elsewhere.
            if (_bot) UnityEngine.Object.Destroy(_bot);
            _bot = null;
        }
    }
}
