/*
 * Finds which known item names occur in a free-text question. Normalizar reduces text to lowercase
 * words without the listed accents, separated by single spaces, and Encontrar matches names
 * normalized the same way as whole word sequences, preferring longer names.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace JarvisCompanion.Core
{
    public static class BuscaItens
    {
        private const string ComAcento = "áàâãäåéèêëíìîïóòôõöúùûüçñýÿ";
        private const string SemAcento = "aaaaaaeeeeiiiiooooouuuucnyy";

        public static string Normalizar(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(s.Length);
            bool separador = false;
            foreach (char c0 in s.ToLowerInvariant())
            {
                char c = c0;
                int i = ComAcento.IndexOf(c);
                if (i >= 0)
                {
                    c = SemAcento[i];
                }

                // Any run of non-alphanumeric characters becomes one space, never leading or
                // trailing: "  Espada-de  Ferro!" gives "espada de ferro".
                if (char.IsLetterOrDigit(c))
                {
                    if (separador && sb.Length > 0)
                    {
                        sb.Append(' ');
                    }

                    separador = false;
                    sb.Append(c);
                }
                else
                {
                    separador = true;
                }
            }

            return sb.ToString();
        }

        public static List<int> Encontrar(string pergunta, IList<string> nomesNormalizados, int max = 3)
        {
            List<int> e = new List<int>();
            if (string.IsNullOrEmpty(pergunta) || nomesNormalizados == null)
            {
                return e;
            }

            // Padding with spaces lets " name " match only whole words, including at the ends of
            // the question.
            string p = " " + Normalizar(pergunta) + " ";
            List<int> ordem = new List<int>();
            for (int i = 0; i < nomesNormalizados.Count; i++)
            {
                if (!string.IsNullOrEmpty(nomesNormalizados[i]) && nomesNormalizados[i].Length >= 3)
                {
                    ordem.Add(i);
                }
            }

            // Longest first, so a longer name claims its words before the shorter names inside it;
            // List.Sort is unstable, so order among equal lengths is not fixed.
            ordem.Sort((a, b) => nomesNormalizados[b].Length.CompareTo(nomesNormalizados[a].Length));

            List<string> cobertos = new List<string>();
            foreach (int i in ordem)
            {
                string nome = nomesNormalizados[i];
                if (p.IndexOf(" " + nome + " ", StringComparison.Ordinal) < 0)
                {
                    continue;
                }

                bool dentroDeOutro = false;
                foreach (string maior in cobertos)
                {
                    // Example: once "espada de ferro" is taken, "ferro" is skipped even if it also
                    // appears alone elsewhere in the question.
                    if ((" " + maior + " ").IndexOf(" " + nome + " ", StringComparison.Ordinal) >= 0)
                    {
                        dentroDeOutro = true;
                        break;
                    }
                }

                if (dentroDeOutro || cobertos.Contains(nome))
                {
                    continue;
                }

                cobertos.Add(nome);
                e.Add(i);
                if (e.Count >= max)
                {
                    break;
                }
            }

            return e;
        }
    }
}
