// The host's part in the bot's manners: a tamed animal (tame), and what the screen shows of each character's emote and crouch.
// The player's chat emotes (/wave ...) and keys (LeftControl crouches, Mouse0 attacks) are the game's, in the stand-ins.
using System.Linq;
using UnityEngine;

namespace JarvisCompanion.Exemplo
{
    public sealed partial class Mundo
    {
        /// <summary>"tame <name>": the nearest creature of that name that can be tamed becomes tamed, as feeding it does.</summary>
        private void Domar(string nome)
        {
            Character bicho = MaisPerto(nome, c => c.GetComponent<Tameable>());
            if (bicho) bicho.SetTamed(true);
            StandInLoop.Step(Passo);
        }

        /// <summary>On the screen: each character seen in an emote (the one its ZDO names, or its animation) or crouching.</summary>
        private void Jeitos()
        {
            foreach (Character c in Character.GetAllCharacters())
            {
                Animator a = c.m_zanim ? c.m_zanim.m_animator : null;
                string emote = c.m_nview ? c.m_nview.GetZDO()?.GetString(ZDOVars.s_emote) : null;
                if (string.IsNullOrEmpty(emote)) emote = a ? Player.s_emotes.Keys.FirstOrDefault(e => a.GetBool("emote_" + e)) : null;
                string jeito = string.Join(", ", new[] { emote, c.IsCrouching() ? "crouching" : null }.Where(j => j != null));
                if (jeito.Length > 0) Escrever("pose", (c == Jogador ? "player" : c.GetHoverName() + (BotBody.EhBot(c) ? " (bot)" : "")) + ": " + jeito);
            }
        }
    }
}
