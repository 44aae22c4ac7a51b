using System;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// Stamina do bot, no molde da do jogador: gastar zera a espera; depois de Atraso segundos sem
    /// gastar, enche Regen por segundo (vezes o multiplicador de fora), cada vez mais rápido
    /// conforme MultTempo, até Max.
    /// </summary>
    public class StaminaBot
    {
        public float Atual = 50f;
        public float Max = 50f;
        /// <summary>Quanto enche por segundo (m_staminaRegen do dono).</summary>
        public float Regen = 6f;
        /// <summary>Segundos de espera depois de gastar (m_staminaRegenDelay do dono).</summary>
        public float Atraso = 1f;
        /// <summary>Quanto a regen cresce por segundo enchendo (m_staminaRegenTimeMultiplier do dono).</summary>
        public float MultTempo = 1f;

        private float _desdeUso;
        private float _enchendo;

        /// <summary>Tem mais que `quanto`? Sem argumento: tem alguma?</summary>
        public bool Tem(float quanto = 0f)
        {
            return Atual > quanto;
        }

        public void Usar(float quanto)
        {
            if (!(quanto > 0f))
            {
                return;
            }
            Atual = Math.Max(0f, Atual - quanto);
            _desdeUso = 0f;
            _enchendo = 0f;
        }

        public void Passar(float dt, float multRegen, bool podeRegenerar)
        {
            if (!(dt > 0f))
            {
                return;
            }
            _desdeUso += dt;
            if (Atual > Max)
            {
                Atual = Max;
            }
            if (!podeRegenerar || _desdeUso < Atraso || Atual >= Max)
            {
                _enchendo = 0f;
                return;
            }
            _enchendo += dt;
            float porSegundo = Regen * multRegen * (1f + _enchendo * Math.Max(0f, MultTempo));
            Atual = Math.Min(Max, Atual + Math.Max(0f, porSegundo) * dt);
        }
    }
}
