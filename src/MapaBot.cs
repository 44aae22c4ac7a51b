using HarmonyLib;
using UnityEngine;

namespace JarvisCompanion
{
    /// <summary>Coloca o pino do bot no mapa. A ordem do registro na lista — o que decide a cor — é refeita
    /// toda vez que um pino é criado, então aqui a gente só mexe o pino do próprio bot e deixa os outros quietos.
    /// É um pino de jogador (PinType 10): vira um quadradinho colorido com o nome.</summary>
    internal static class MapaBot
    {
        private static Minimap s_mapaDosPinos;

        [HarmonyPatch(typeof(Minimap), "UpdatePlayerPins")]
        private static class Minimap_UpdatePlayerPins
        {
            private static void Postfix(Minimap __instance, float dt)
            {
                // Errors are logged and swallowed so a failure here never propagates into the
                // minimap's own pin update.
                try { Atualizar(__instance, dt); }
                catch (System.Exception ex) { Plugin.Log.LogWarning("Marcador do bot no mapa: " + ex.Message); }
            }
        }

        private static void Atualizar(Minimap mapa, float dt)
        {
            // A different Minimap means the stored PinData belong to the old map, so they are
            // dropped rather than passed to RemovePin on the new one.
            if (s_mapaDosPinos != mapa) { s_pinos.Clear(); s_mapaDosPinos = mapa; }

            // O bot ativo, andando...
            s_vistos.Clear();
            foreach (BotBody corpo in BotBody.Todos)
            {
                if (corpo == null || corpo.NView == null || !corpo.NView.IsValid() || corpo.Humanoid == null) continue;
                // Keyed by ZDO uid, so two bots with the same name still get separate pins.
                string chave = corpo.NView.GetZDO().m_uid.ToString();
                string nomeBot = corpo.Humanoid.GetHoverName();
                if (string.IsNullOrEmpty(nomeBot)) nomeBot = "Bot";
                Marcar(mapa, chave, corpo.transform.position, nomeBot + " (bot)", dt);
            }

            // ...ou o pino do seu bot parado num cantinho esperando
            System.Nullable<Vector3> parado = BotManager.EstacionadoEm;
            // Only while BotManager.Corpo is null, so the parked pin does not sit next to the
            // walking bot's pin.
            if (parado.HasValue && BotManager.Corpo == null && Player.m_localPlayer != null)
            {
                Marcar(mapa, "meu-esperando", parado.Value, Player.m_localPlayer.GetPlayerName() + Core.Tr.T(" (bot esperando)"), dt);
            }

            // Quem sumiu nesta passada perde o pino
            if (s_pinos.Count > s_vistos.Count)
            {
                // Collected first because removing from a Dictionary while enumerating it throws.
                var sumidos = new System.Collections.Generic.List<string>();
                foreach (System.Collections.Generic.KeyValuePair<string, Minimap.PinData> par in s_pinos)
                    if (!s_vistos.Contains(par.Key)) sumidos.Add(par.Key);
                foreach (string chave in sumidos) { mapa.RemovePin(s_pinos[chave]); s_pinos.Remove(chave); }
            }
        }

        private static readonly System.Collections.Generic.Dictionary<string, Minimap.PinData> s_pinos = new System.Collections.Generic.Dictionary<string, Minimap.PinData>();
        private static readonly System.Collections.Generic.HashSet<string> s_vistos = new System.Collections.Generic.HashSet<string>();

        private static void Marcar(Minimap mapa, string chave, Vector3 pos, string nome, float dt)
        {
            s_vistos.Add(chave);

            Minimap.PinData pino;
            // The pin text is fixed when the pin is added, so a name change replaces the pin.
            if (!s_pinos.TryGetValue(chave, out pino) || pino == null || pino.m_name != nome)
            {
                if (pino != null) mapa.RemovePin(pino);
                pino = mapa.AddPin(pos, Minimap.PinType.Player, nome, false, false, 0L, default(Splatform.PlatformUserID));
                s_pinos[chave] = pino;
                mapa.m_pinUpdateRequired = true;
                return;
            }

            // Anda junto com o bot sem apitar o mapa todo quadro
            Vector3 novo = Vector3.MoveTowards(pino.m_pos, pos, 200f * dt);
            // The redraw flag is raised only on real movement, so a standing bot causes no pin
            // refresh.
            if (novo != pino.m_pos) { pino.m_pos = novo; mapa.m_pinUpdateRequired = true; }
        }
    }
}
