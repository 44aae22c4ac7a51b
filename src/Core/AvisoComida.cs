/*
 * Tracks food stacks across calls to Atualizar and reports when a stack falls to a lower level
 * relative to its largest recent size. A per-name Estado holds that reference size, the last
 * quantity and the highest level already reported, so each level alerts once until a refill
 * re-arms it. Stacks that disappear are dropped and may produce a last Acabou alert.
 */
using System.Collections.Generic;

namespace JarvisCompanion.Core
{
    public class AvisoComida
    {
        private class Estado
        {
            public int Cheio;
            public int Ultimo;
            public NivelComida Nivel;
        }

        /// <summary>
        /// Keyed by food name; an entry exists only while the latest Atualizar call saw a positive
        /// quantity for it.
        /// </summary>
        private readonly Dictionary<string, Estado> _comidas = new Dictionary<string, Estado>();

        public List<KeyValuePair<string, NivelComida>> Atualizar(IDictionary<string, int> quantidades)
        {
            List<KeyValuePair<string, NivelComida>> e = new List<KeyValuePair<string, NivelComida>>();
            foreach (KeyValuePair<string, int> kv in quantidades)
            {
                string comida = kv.Key;
                int qtd = kv.Value;
                if (qtd <= 0)
                {
                    continue;
                }

                Estado c;
                if (!_comidas.TryGetValue(comida, out c))
                {
                    // A first sighting only records the baseline, with no alert even if the stack
                    // is already small.
                    _comidas[comida] = new Estado { Cheio = qtd, Ultimo = qtd, Nivel = NivelComida.Normal };
                    continue;
                }

                // A rise counts as a refill: the new amount becomes the reference size and
                // reported alerts re-arm.
                if (qtd > c.Ultimo)
                {
                    c.Cheio = qtd;
                    c.Nivel = NivelComida.Normal;
                }

                c.Ultimo = qtd;
                NivelComida novo = NivelPara(qtd, c.Cheio);
                // Compares the enums' underlying values, so an alert fires only when the level
                // moves past the stored one.
                if (novo > c.Nivel)
                {
                    c.Nivel = novo;
                    e.Add(new KeyValuePair<string, NivelComida>(comida, novo));
                }
            }

            // Names are gathered first because removing from _comidas while enumerating it would
            // throw.
            List<string> sumiram = new List<string>();
            foreach (KeyValuePair<string, Estado> kv in _comidas)
            {
                int qtd;
                if (!quantidades.TryGetValue(kv.Key, out qtd) || qtd <= 0)
                {
                    sumiram.Add(kv.Key);
                }
            }

            foreach (string nome in sumiram)
            {
                Estado c = _comidas[nome];
                // Only a stack that held 2 or fewer before vanishing is reported as used up.
                if (c.Ultimo <= 2 && c.Nivel != NivelComida.Acabou)
                {
                    e.Add(new KeyValuePair<string, NivelComida>(nome, NivelComida.Acabou));
                }

                _comidas.Remove(nome);
            }

            return e;
        }

        public static NivelComida NivelPara(int quantidade, int cheio)
        {
            if (quantidade <= 0)
            {
                return NivelComida.Acabou;
            }

            // Example: cheio 20 gives a 5 and m 10, so 5 is Acabando, 8 Metade and 11 Normal; with
            // cheio 3, a is 0, so 1 is Metade; with cheio 1, every positive amount is Normal.
            int a = cheio / 4;
            int m = cheio / 2;
            if (a >= 1 && quantidade <= a)
            {
                return NivelComida.Acabando;
            }

            if (m >= 1 && quantidade <= m)
            {
                return NivelComida.Metade;
            }

            return NivelComida.Normal;
        }
    }
}
