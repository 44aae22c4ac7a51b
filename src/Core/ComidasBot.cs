/*
 * Models up to Maximo active food buffs, each counting down its remaining seconds while its health
 * and stamina bonus shrink. Comer adds or refreshes a food when PodeComer allows it, Passar
 * advances time in whole-second ticks and reports foods that ran out, and Totais and RegenTotal
 * add up the current effects. ParaTexto and DeTexto save names with remaining time and rebuild
 * them through a lookup supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JarvisCompanion.Core
{
    public class ComidasBot
    {
        public struct Dados
        {
            public float Duracao, Vida, Stamina, Regen;
        }

        public class Ativa
        {
            public string Nome;
            public Dados D;
            public float Tempo;
            public float Vida;
            public float Stamina;
        }

        public const int Maximo = 3;

        public readonly List<Ativa> Lista = new List<Ativa>();

        public int Quantidade
        {
            get { return Lista.Count; }
        }

        private double _acumulado;

        /// <summary>
        /// A food can be eaten again only once less than half its duration remains.
        /// </summary>
        public static bool PodeComerDeNovo(Ativa a)
        {
            return a.Tempo < a.D.Duracao / 2f;
        }

        /// <summary>
        /// If the same food is active, only when it is below half; if the list is full, only when
        /// some entry is below half; otherwise always.
        /// </summary>
        public bool PodeComer(string nome)
        {
            Ativa mesma = Lista.Find(a => a.Nome == nome);
            if (mesma != null)
            {
                return PodeComerDeNovo(mesma);
            }

            if (Lista.Count >= Maximo)
            {
                return Lista.Exists(PodeComerDeNovo);
            }

            return true;
        }

        public bool Comer(string nome, Dados d)
        {
            if (string.IsNullOrEmpty(nome) || d.Duracao <= 0f || !PodeComer(nome))
            {
                return false;
            }

            Ativa a = Lista.Find(x => x.Nome == nome);
            // With the list full, the entry below half with the least time left is replaced.
            if (a == null && Lista.Count >= Maximo)
            {
                foreach (Ativa x in Lista)
                {
                    if (PodeComerDeNovo(x) && (a == null || x.Tempo < a.Tempo))
                    {
                        a = x;
                    }
                }
            }

            if (a == null)
            {
                a = new Ativa();
                Lista.Add(a);
            }

            a.Nome = nome;
            a.D = d;
            a.Tempo = d.Duracao;
            a.Vida = d.Vida;
            a.Stamina = d.Stamina;
            return true;
        }

        public List<string> Passar(float segundos)
        {
            List<string> acabaram = new List<string>();
            if (segundos <= 0f || float.IsNaN(segundos))
            {
                return acabaram;
            }

            _acumulado += segundos;
            // Each loop is one second; the 0.9999 threshold absorbs floating error so ten
            // 0.1-second calls still tick, and the tiny negative that can leave is clamped to
            // zero.
            while (_acumulado >= 0.9999)
            {
                _acumulado -= 1d;
                // Iterates a copy because expired entries are removed from Lista inside the loop.
                foreach (Ativa a in Lista.ToArray())
                {
                    a.Tempo -= 1f;
                    Recalcular(a);
                    if (a.Tempo <= 0f)
                    {
                        Lista.Remove(a);
                        acabaram.Add(a.Nome);
                    }
                }
            }

            if (_acumulado < 0)
            {
                _acumulado = 0;
            }

            return acabaram;
        }

        private static void Recalcular(Ativa a)
        {
            float f = a.D.Duracao > 0f ? Math.Max(0f, Math.Min(1f, a.Tempo / a.D.Duracao)) : 0f;
            // Bonuses follow the remaining fraction raised to 0.3, so they fade slowly at first:
            // half the time left keeps about 81 percent, a tenth left about 50 percent.
            f = (float)Math.Pow(f, 0.3);
            a.Vida = a.D.Vida * f;
            a.Stamina = a.D.Stamina * f;
        }

        public (float vida, float stamina) Totais(float baseVida, float baseStamina)
        {
            float v = baseVida;
            float s = baseStamina;
            foreach (Ativa a in Lista)
            {
                v += a.Vida;
                s += a.Stamina;
            }

            return (v, s);
        }

        /// <summary>
        /// Adds up the full Regen of each active food; unlike the bonuses, it does not fade.
        /// </summary>
        public float RegenTotal
        {
            get
            {
                float r = 0f;
                foreach (Ativa a in Lista)
                {
                    r += a.D.Regen;
                }

                return r;
            }
        }

        public string ParaTexto()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Ativa a in Lista)
            {
                if (sb.Length > 0)
                {
                    sb.Append(';');
                }

                sb.Append(a.Nome).Append(':').Append(a.Tempo.ToString("0.##", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        public static ComidasBot DeTexto(string texto, Func<string, Dados?> buscar)
        {
            ComidasBot c = new ComidasBot();
            if (string.IsNullOrEmpty(texto) || buscar == null)
            {
                return c;
            }

            foreach (string p in texto.Split(';'))
            {
                string[] kv = p.Split(':');
                float tempo;
                if (kv.Length != 2 || !float.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tempo) || tempo <= 0f)
                {
                    continue;
                }

                Dados? dados;
                // A failed lookup or an exception skips the entry instead of failing the load.
                try
                {
                    dados = buscar(kv[0]);
                }
                catch
                {
                    dados = null;
                }

                if (dados.HasValue && c.Comer(kv[0], dados.Value))
                {
                    Ativa a = c.Lista[c.Lista.Count - 1];
                    // The saved time replaces the full duration Comer set, capped at that
                    // duration, and the bonuses are recomputed to match.
                    a.Tempo = Math.Min(tempo, dados.Value.Duracao);
                    Recalcular(a);
                }
            }

            return c;
        }
    }
}
