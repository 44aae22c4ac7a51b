using System;
using System.Collections.Generic;
using System.Globalization;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// O diario do dia a dia: contadores do que voce fez (mortes, arvores,
    /// pedras, quedas, dias, chefes, coletados), no total, hoje e ontem.
    /// Puro: sem puxar pedaco da Unity.
    /// </summary>
    public static class Diario
    {
        public const string Mortes = "mortes";
        public const string Arvores = "arvores";
        public const string Pedras = "pedras";
        public const string Quedas = "quedas";
        public const string Dias = "dias";
        public const string Chefes = "chefes";
        public const string Coletados = "coletados";

        /// <summary>Soma n no total e no de hoje (chave sem o prefixo "hoje.").</summary>
        public static void Contar(IDictionary<string, string> extras, string chave, int dia, int n = 1)
        {
            // The day rolls over first, so the first count of a new day doesn't land in the
            // previous day's "hoje." values.
            VirarDia(extras, dia);
            Somar(extras, "total." + chave, n);
            Somar(extras, "hoje." + chave, n);
        }

        /// <summary>
        /// Se o dia do mundo mudou, zera os contadores de hoje, e guarda os de
        /// "ontem" se foi o dia logo anterior (dai da para comparar hoje com
        /// ontem). Devolve true quando virou o dia. O contador de dias
        /// (total.dias) soma um a cada dia que vira.
        /// </summary>
        public static bool VirarDia(IDictionary<string, string> extras, int dia)
        {
            // A missing or unreadable "dia" reads as -1, so the first call always rolls over and
            // adds one to total.dias.
            int atual = Ler(extras, "dia", -1);
            if (atual == dia) return false;

            // apaga o que era de antes de ontem
            var chaves = new List<string>(extras.Keys);
            foreach (var k in chaves) if (k.StartsWith("ontem.")) extras.Remove(k);

            // Only an exact one-day step copies today into yesterday. Going from day 5 to 6
            // copies; going from 5 to 8, or back to 4, leaves "ontem." empty.
            if (atual >= 0 && dia == atual + 1)
            {
                // passou de um dia pro outro: o de hoje vira o de ontem
                foreach (var k in chaves)
                    if (k.StartsWith("hoje.")) extras["ontem." + k.Substring(5)] = extras[k];
            }
            foreach (var k in chaves) if (k.StartsWith("hoje.")) extras.Remove(k);

            extras["dia"] = dia.ToString(CultureInfo.InvariantCulture);
            // This is one per rollover, not per day elapsed: a jump from day 5 to 8 still adds 1.
            Somar(extras, "total.dias", 1);
            return true;
        }

        public static int Total(IDictionary<string, string> extras, string chave) => Ler(extras, "total." + chave, 0);
        public static int Hoje(IDictionary<string, string> extras, string chave) => Ler(extras, "hoje." + chave, 0);
        public static int Ontem(IDictionary<string, string> extras, string chave) => Ler(extras, "ontem." + chave, 0);

        public static int Ler(IDictionary<string, string> extras, string chave, int padrao)
        {
            // Missing or non-integer values read as padrao. Somar therefore restarts such a
            // counter from zero.
            if (extras != null && extras.TryGetValue(chave, out string v)
                && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                return n;
            return padrao;
        }

        private static void Somar(IDictionary<string, string> extras, string chave, int n)
            => extras[chave] = (Ler(extras, chave, 0) + n).ToString(CultureInfo.InvariantCulture);
    }
}
