using System;
using System.Collections.Generic;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// Espaços do painel de equipamento do bot. A ordem conta: o Arrumar tenta na ordem do enum e
    /// o primeiro espaço que serve ganha. Nenhum é 0 (caixa sem espaço próprio).
    /// </summary>
    public enum Espaco
    {
        Nenhum,
        Capacete,
        Peito,
        Pernas,
        Capa,
        Amuleto,
        Arma,
        Escudo,
        Utilitario,
        Comida,
        Pocao,
        Picareta,
        Machado,
        Arco,
        Flechas,
        Tocha
    }

    /// <summary>
    /// A grade 5x5 do painel: que espaço é cada caixa. Colunas: roupa, mãos e utilitários,
    /// arco/flechas/tocha, comida, poção. O canto de baixo à direita fica livre (escondido).
    /// </summary>
    public static class PainelLayout
    {
        public const int Largura = 5;
        public const int Altura = 5;

        // [linha, coluna]
        private static readonly Espaco[,] s_grade =
        {
            { Espaco.Capacete, Espaco.Arma,       Espaco.Arco,    Espaco.Comida, Espaco.Pocao },
            { Espaco.Peito,    Espaco.Escudo,     Espaco.Flechas, Espaco.Comida, Espaco.Pocao },
            { Espaco.Pernas,   Espaco.Utilitario, Espaco.Flechas, Espaco.Comida, Espaco.Pocao },
            { Espaco.Capa,     Espaco.Utilitario, Espaco.Tocha,   Espaco.Nenhum, Espaco.Nenhum },
            { Espaco.Amuleto,  Espaco.Picareta,   Espaco.Machado, Espaco.Nenhum, Espaco.Nenhum }
        };

        private static readonly Dictionary<Espaco, (int x, int y)[]> s_posicoes = MontarPosicoes();

        /// <summary>O espaço da caixa (x = coluna, y = linha); fora da grade é Nenhum.</summary>
        public static Espaco EspacoEm(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Largura || y >= Altura)
            {
                return Espaco.Nenhum;
            }
            return s_grade[y, x];
        }

        /// <summary>
        /// As caixas do espaço, de cima pra baixo e da esquerda pra direita. Nenhum dá as caixas
        /// livres. Não mexa no array devolvido: é o mesmo pra todos.
        /// </summary>
        public static (int x, int y)[] Posicoes(Espaco e)
        {
            (int x, int y)[] p;
            return s_posicoes.TryGetValue(e, out p) ? p : new (int x, int y)[0];
        }

        /// <summary>Espaços que o corpo veste (o resto só guarda).</summary>
        public static bool EhDeVestir(Espaco e)
        {
            switch (e)
            {
                case Espaco.Capacete:
                case Espaco.Peito:
                case Espaco.Pernas:
                case Espaco.Capa:
                case Espaco.Amuleto:
                case Espaco.Arma:
                case Espaco.Escudo:
                case Espaco.Utilitario:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Nome do espaço escrito na caixa vazia.</summary>
        public static string Rotulo(Espaco e)
        {
            switch (e)
            {
                case Espaco.Capacete: return Tr.T("Capacete");
                case Espaco.Peito: return Tr.T("Peitoral");
                case Espaco.Pernas: return Tr.T("Calça");
                case Espaco.Capa: return Tr.T("Capa");
                case Espaco.Amuleto: return Tr.T("Amuleto");
                case Espaco.Arma: return Tr.T("Arma");
                case Espaco.Escudo: return Tr.T("Escudo");
                case Espaco.Utilitario: return Tr.T("Utilitário");
                case Espaco.Comida: return Tr.T("Comida");
                case Espaco.Pocao: return Tr.T("Poção");
                case Espaco.Picareta: return Tr.T("Picareta");
                case Espaco.Machado: return Tr.T("Machado");
                case Espaco.Arco: return Tr.T("Arco");
                case Espaco.Flechas: return Tr.T("Flechas");
                case Espaco.Tocha: return Tr.T("Tocha");
                default: return "";
            }
        }

        private static Dictionary<Espaco, (int x, int y)[]> MontarPosicoes()
        {
            Dictionary<Espaco, List<(int x, int y)>> listas = new Dictionary<Espaco, List<(int x, int y)>>();
            foreach (Espaco e in Enum.GetValues(typeof(Espaco)))
            {
                listas[e] = new List<(int x, int y)>();
            }
            for (int y = 0; y < Altura; y++)
            {
                for (int x = 0; x < Largura; x++)
                {
                    listas[s_grade[y, x]].Add((x, y));
                }
            }
            Dictionary<Espaco, (int x, int y)[]> r = new Dictionary<Espaco, (int x, int y)[]>();
            foreach (KeyValuePair<Espaco, List<(int x, int y)>> kv in listas)
            {
                r[kv.Key] = kv.Value.ToArray();
            }
            return r;
        }
    }

    /// <summary>Peso reduzido das linhas de baixo da mochila do bot.</summary>
    public static class PesoReduzido
    {
        /// <summary>Multiplicador do peso pra uma redução em porcentagem (30 -> 0.7), limitada a 0..100.</summary>
        public static float Fator(float porcento)
        {
            if (float.IsNaN(porcento))
            {
                return 1f;
            }
            return 1f - Math.Max(0f, Math.Min(100f, porcento)) / 100f;
        }

        /// <summary>A linha está entre as `linhas` de baixo de uma grade `altura` de alto? 0 = nenhuma.</summary>
        public static bool LinhaReduzida(int linha, int altura, int linhas)
        {
            return linhas > 0 && linha >= 0 && linha < altura && linha >= altura - linhas;
        }
    }
}
