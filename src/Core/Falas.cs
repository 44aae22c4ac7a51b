using System;
using System.Collections.Generic;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// Falas prontas: seções [Nome] de um arquivo de falas, com uma frase
    /// por linha. O bot fala sorteado e variado (sem repetir as últimas três).
    /// </summary>
    public class Falas
    {
        /// <summary>
        /// Section names ignore case, so [Ataque] and [ataque] are the same section.
        /// </summary>
        private readonly Dictionary<string, List<string>> _secoes = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Queue<int>> _ultimas = new Dictionary<string, Queue<int>>(StringComparer.OrdinalIgnoreCase);


        /// <summary>Nomes das seções, na ordem do arquivo.</summary>
        public IEnumerable<string> Secoes => _secoes.Keys;

        /// <summary>Lê um arquivo de falas: frases soltas antes de qualquer seção são ignoradas.</summary>
        public static Falas DeTexto(string texto)
        {
            var falas = new Falas();
            falas.Juntar(texto, substituir: true);
            return falas;
        }

        /// <summary>
        /// Soma as seções do texto no que já tem: substituir diz se uma seção
        /// que já existe troca o que tinha antes, ou se a que já existe
        /// fica como está e a do texto é ignorada.
        /// </summary>
        public void Juntar(string texto, bool substituir)
        {
            string secao = null;
            List<string> destino = null;
            var tocadas = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string bruta in (texto ?? "").Split('\n'))
            {
                string linha = bruta.Trim();
                // Blank lines and lines starting with # are skipped. Lines before the first header
                // are ignored because secao is still null.
                if (linha.Length == 0 || linha[0] == '#') continue;
                if (linha[0] == '[' && linha[linha.Length - 1] == ']')
                {
                    secao = linha.Substring(1, linha.Length - 2).Trim();
                    // When not replacing, an existing section keeps its lines. A section first
                    // created by this same text still takes its later repeats.
                    if (!substituir && _secoes.ContainsKey(secao) && !tocadas.Contains(secao))
                        destino = null; // a seção que já existe é a que vale
                    else
                    {
                        // A header repeated within one text appends to the same list instead of
                        // clearing it again.
                        if (!tocadas.Contains(secao))
                        {
                            tocadas.Add(secao);
                            _secoes[secao] = new List<string>();
                            // Recent history holds indices into the old list, so it is reset with
                            // the new list.
                            _ultimas.Remove(secao);
                        }
                        destino = _secoes[secao];
                    }
                }
                else if (secao != null && destino != null)
                {
                    destino.Add(linha);
                }
            }
        }

        public bool Tem(string secao) => secao != null && _secoes.TryGetValue(secao, out var falas) && falas.Count > 0;
        public int Quantas(string secao) => secao != null && _secoes.TryGetValue(secao, out var falas) ? falas.Count : 0;

        /// <summary>
        /// Sorteia uma fala da seção, aplicando as trocas de palavra depois do
        /// sorteio. Evita as últimas falas sorteadas da seção: três, ou uma a
        /// menos que o total quando a seção tem menos de 4 frases.
        /// </summary>
        public string Sortear(string secao, Func<int, int> sortear, params (string palavra, string valor)[] trocas)
        {
            if (!Tem(secao)) return null;
            var falas = _secoes[secao];
            if (!_ultimas.TryGetValue(secao, out Queue<int> ultimas))
            {
                ultimas = new Queue<int>();
                _ultimas[secao] = ultimas;
            }

            // Examples: 1 phrase gives 0, so it is never blocked; 2 phrases give 1, so they
            // alternate; 4 or more give 3.
            int maxUltimas = Math.Min(3, falas.Count - 1);
            int escolhida = 0;
            // sortear receives the count and should return 0 to count-1. Out-of-range values
            // become 0. At most 20 draws are tried.
            for (int t = 0; t < 20; t++)
            {
                escolhida = sortear(falas.Count);
                if (escolhida < 0 || escolhida >= falas.Count) escolhida = 0;
                if (!ultimas.Contains(escolhida)) break;
            }
            // History never holds more than count-1 indices, so this scan always finds a free one.
            if (ultimas.Contains(escolhida))
            {
                for (int v = 0; v < falas.Count; v++)
                    if (!ultimas.Contains(v)) { escolhida = v; break; }
            }

            ultimas.Enqueue(escolhida);
            while (ultimas.Count > maxUltimas) ultimas.Dequeue();

            string fala = falas[escolhida];
            // Placeholders are written as "{palavra}", and a null value becomes empty. History
            // stores indices, so replacements don't affect repetition.
            foreach (var troca in trocas)
                fala = fala.Replace("{" + troca.palavra + "}", troca.valor ?? "");
            return fala;
        }
    }
}
