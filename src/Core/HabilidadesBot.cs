using System;
using System.Collections.Generic;
using System.Globalization;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// Habilidades aprendidas do Bot (nível 0~100, acúmulo e faixa de dano).
    /// Puro: o que serve ao mundo (qual skill sobe com o quê, onde guardar)
    /// fica no plugin.
    /// </summary>
    public class HabilidadesBot
    {
        public const float NivelMaximo = 100f;

        public class Habilidade
        {
            /// <summary>
            /// Kept whole even though stored as a float. DeTexto floors it.
            /// </summary>
            public float Nivel;       // inteiro 0~100
            public float Acumulado;   // progresso para o próximo nível
        }

        /// <summary>Tipo -> habilidade, na ordem dos tipos.</summary>
        public readonly SortedDictionary<int, Habilidade> Lista = new SortedDictionary<int, Habilidade>();

        /// <summary>
        /// Creates an empty entry on first use. Empty entries are left out by ParaTexto.
        /// </summary>
        private Habilidade Pegar(int tipo)
        {
            if (!Lista.TryGetValue(tipo, out Habilidade h))
            {
                h = new Habilidade();
                Lista[tipo] = h;
            }
            return h;
        }

        /// <summary>O que falta de acúmulo para subir do nível atual.</summary>
        public static float Requisito(float nivel)
            => (float)(Math.Pow(Math.Floor(nivel + 1), 1.5) * 0.5 + 0.5);

        /// <summary>Soma passo*fator*ganho e sobe no máximo um nível por vez; ao subir, o acúmulo volta a zero.</summary>
        public bool Subir(int tipo, float fator, float passo = 1f, float ganho = 1f)
        {
            // Types 0 or below, NaN and non-positive factors are ignored. passo and ganho are not
            // checked.
            if (tipo <= 0 || float.IsNaN(fator) || fator <= 0f) return false;
            Habilidade h = Pegar(tipo);
            if (h.Nivel >= NivelMaximo) return false;

            // The requirement from Requisito: level 0 needs 1, level 3 needs 4^1.5 × 0.5 + 0.5 =
            // 4.5, and level 99 needs 500.5.
            h.Acumulado += passo * fator * ganho;
            if (h.Acumulado >= Requisito(h.Nivel))
            {
                h.Nivel = Math.Min(NivelMaximo, Math.Max(0f, h.Nivel + 1f));
                // Any excess over the requirement is discarded, so a large gain still raises only
                // one level.
                h.Acumulado = 0f;
                return true;
            }
            return false;
        }

        /// <summary>Nível do tipo (com o bônus somado, como o nível atual da skill do jogador).</summary>
        public float Nivel(int tipo, float bonus = 0f)
            => (float)Math.Floor((Lista.TryGetValue(tipo, out Habilidade h) ? h.Nivel : 0f) + bonus);

        /// <summary>Fator base 0~1: nível (com bônus) sobre 100.</summary>
        public float Fator(int tipo, float bonus = 0f)
        {
            if (tipo <= 0) return 0f;
            // A bonus can push the level outside 0 to 100, so the result is clamped.
            return Math.Max(0f, Math.Min(1f, Nivel(tipo, bonus) / NivelMaximo));
        }

        /// <summary>Faixa de dano da habilidade: nível 0 vai de 25% a 55% do golpe, nível 100 de 85% a 100%.</summary>
        public void Faixa(int tipo, float bonus, out float min, out float max)
        {
            // Level 50 gives 0.7 and a band of 0.55 to 0.85. Level 100 gives 1.0, and its upper
            // edge of 1.15 is clamped to 1.
            float fator = 0.4f + 0.6f * Fator(tipo, bonus);
            min = Math.Max(0f, Math.Min(1f, fator - 0.15f));
            max = Math.Max(0f, Math.Min(1f, fator + 0.15f));
        }

        /// <summary>Fator sorteado na faixa (sorteio 1 vira a borda de cima; 0 vira a borda de baixo).</summary>
        public float FatorAleatorio(int tipo, float bonus, float sorteio)
        {
            Faixa(tipo, bonus, out float min, out float max);
            // Rolls outside 0 to 1 land on the nearest edge.
            sorteio = Math.Max(0f, Math.Min(1f, sorteio));
            return min + (max - min) * sorteio;
        }

        /// <summary>"tipo:nivel:acumulado;..." só dos tipos que não estão zerados.</summary>
        public string ParaTexto()
        {
            var sb = new System.Text.StringBuilder();
            foreach (var par in Lista)
            {
                // Fully zero entries, including ones only created by Pegar, are not saved.
                if (par.Value.Nivel <= 0f && par.Value.Acumulado <= 0f) continue;
                if (sb.Length > 0) sb.Append(';');
                // The invariant culture keeps a decimal comma out of the text, since ":" and ";"
                // are the separators and DeTexto parses with the invariant culture.
                sb.Append(par.Key.ToString(CultureInfo.InvariantCulture)).Append(':')
                  .Append(par.Value.Nivel.ToString("0", CultureInfo.InvariantCulture)).Append(':')
                  .Append(par.Value.Acumulado.ToString("0.###", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        /// <summary>Inverso de ParaTexto: entradas imperfeitas caem fora, nada dá erro.</summary>
        public static HabilidadesBot DeTexto(string texto)
        {
            var hab = new HabilidadesBot();
            if (string.IsNullOrEmpty(texto)) return hab;
            foreach (string entrada in texto.Split(';'))
            {
                string[] p = entrada.Split(':');
                // Entries without exactly three fields, or with a type of 0 or below, are skipped.
                if (p.Length != 3) continue;
                if (!int.TryParse(p[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int tipo) || tipo <= 0) continue;
                if (!float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float nivel) || float.IsNaN(nivel)) continue;
                // An unreadable progress value becomes 0 but keeps the level.
                if (!float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float acumulado) || float.IsNaN(acumulado)) acumulado = 0f;
                Habilidade h = hab.Pegar(tipo);
                // A repeated type overwrites the earlier entry. The level is floored and clamped
                // to 0 to 100.
                h.Nivel = Math.Max(0f, Math.Min(NivelMaximo, (float)Math.Floor(nivel)));
                h.Acumulado = Math.Max(0f, acumulado);
            }
            return hab;
        }
    }
}
