/*
 * Holds the bot's saved state and maps it to a flat string dictionary whose keys all start with
 * Prefixo. EscreverEm fills a dictionary, and LerDe rebuilds a state from one, falling back to
 * defaults for missing or unreadable values and collecting a readable error for corrupt backpack
 * or equipment data. ParaTexto and DeTexto wrap that same dictionary as key=value lines, so the
 * text backup and the dictionary share one format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JarvisCompanion.Core
{
    public class BotState
    {
        public const string Prefixo = "JarvisCompanion.";
        public const int VersaoAtual = 1;

        public bool Ativo;
        public string InventarioBase64 = "";
        public string EquipamentoBase64 = "";
        /// <summary>
        /// -1 is the default here and in LerDe when the value is absent or unreadable.
        /// </summary>
        public float Vida = -1f;
        public float Stamina = -1f;
        public string Comidas = "";
        public string Habilidades = "";
        public string Casas = "";
        public string Baus = "";
        public ModoLuta Modo = ModoLuta.Proteger;
        public EstiloLuta Estilo = EstiloLuta.Equilibrado;
        /// <summary>
        /// Free-form values, stored under Prefixo plus "extra." plus their own key.
        /// </summary>
        public Dictionary<string, string> Extras = new Dictionary<string, string>();

        /// <summary>
        /// Overwrites only its own keys in d and leaves other entries in place; null strings are
        /// written as empty.
        /// </summary>
        public void EscreverEm(IDictionary<string, string> d)
        {
            d[Prefixo + "versao"] = VersaoAtual.ToString();
            d[Prefixo + "ativo"] = Ativo ? "1" : "0";
            d[Prefixo + "inventario"] = InventarioBase64 ?? "";
            d[Prefixo + "equipamento"] = EquipamentoBase64 ?? "";
            d[Prefixo + "vida"] = Vida.ToString("0.##", CultureInfo.InvariantCulture);
            d[Prefixo + "stamina"] = Stamina.ToString("0.##", CultureInfo.InvariantCulture);
            d[Prefixo + "comidas"] = Comidas ?? "";
            d[Prefixo + "habilidades"] = Habilidades ?? "";
            d[Prefixo + "casas"] = Casas ?? "";
            d[Prefixo + "baus"] = Baus ?? "";
            d[Prefixo + "modo"] = Luta.Nome(Modo);
            d[Prefixo + "estilo"] = Luta.Nome(Estilo);
            foreach (KeyValuePair<string, string> kv in Extras)
            {
                d[Prefixo + "extra." + kv.Key] = kv.Value ?? "";
            }
        }

        private static float LerNumero(IDictionary<string, string> d, string chave, float padrao)
        {
            string s;
            float v;
            if (d.TryGetValue(Prefixo + chave, out s)
                && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)
                && !float.IsNaN(v) && !float.IsInfinity(v))
            {
                return v;
            }

            return padrao;
        }

        public static BotState LerDe(IDictionary<string, string> d, out string erro)
        {
            // A null dictionary gives a default state with a null erro; erro stays null unless a
            // base64 field fails to decode.
            erro = null;
            BotState s = new BotState();
            if (d == null)
            {
                return s;
            }

            string ativo;
            if (d.TryGetValue(Prefixo + "ativo", out ativo))
            {
                // Only the exact text "1" enables the bot; any other value disables it.
                s.Ativo = ativo == "1";
            }

            string inv;
            if (d.TryGetValue(Prefixo + "inventario", out inv) && !string.IsNullOrEmpty(inv))
            {
                if (Base64Valido(inv))
                {
                    s.InventarioBase64 = inv;
                }
                else
                {
                    // A corrupt value leaves the field empty instead of failing the whole load.
                    erro = "a mochila salva está corrompida (base64 inválido)";
                }
            }

            string eq;
            if (d.TryGetValue(Prefixo + "equipamento", out eq) && !string.IsNullOrEmpty(eq))
            {
                if (Base64Valido(eq))
                {
                    s.EquipamentoBase64 = eq;
                }
                else
                {
                    // When both fields are corrupt, the two messages are joined with "; ".
                    erro = (erro == null ? "" : erro + "; ") + "o painel de equipamento salvo está corrompido (base64 inválido)";
                }
            }

            s.Vida = LerNumero(d, "vida", -1f);
            s.Stamina = LerNumero(d, "stamina", -1f);

            string v;
            if (d.TryGetValue(Prefixo + "comidas", out v))
            {
                s.Comidas = v ?? "";
            }

            if (d.TryGetValue(Prefixo + "habilidades", out v))
            {
                s.Habilidades = v ?? "";
            }

            if (d.TryGetValue(Prefixo + "casas", out v))
            {
                s.Casas = v ?? "";
            }

            if (d.TryGetValue(Prefixo + "baus", out v))
            {
                s.Baus = v ?? "";
            }

            string modo;
            ModoLuta m;
            if (d.TryGetValue(Prefixo + "modo", out modo) && Luta.LerModo(modo, out m))
            {
                s.Modo = m;
            }

            string estilo;
            EstiloLuta st;
            if (d.TryGetValue(Prefixo + "estilo", out estilo) && Luta.LerEstilo(estilo, out st))
            {
                s.Estilo = st;
            }

            const string P = Prefixo + "extra.";
            foreach (KeyValuePair<string, string> kv in d)
            {
                if (kv.Key.StartsWith(P, StringComparison.Ordinal))
                {
                    // Example: the key JarvisCompanion.extra.cor becomes Extras["cor"].
                    s.Extras[kv.Key.Substring(P.Length)] = kv.Value ?? "";
                }
            }

            return s;
        }

        public string ParaTexto()
        {
            // Sorted keys make the same state produce identical text every time, whatever order
            // Extras was filled in.
            SortedDictionary<string, string> d = new SortedDictionary<string, string>();
            EscreverEm(d);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("# Backup do bot do Jarvis Companion. Não precisa mexer.");
            foreach (KeyValuePair<string, string> kv in d)
            {
                sb.Append(kv.Key).Append('=').AppendLine(kv.Value);
            }

            return sb.ToString();
        }

        public static BotState DeTexto(string texto, out string erro)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            foreach (string linha in (texto ?? "").Split('\n'))
            {
                string l = linha.TrimEnd('\r');
                if (l.Length == 0 || l[0] == '#')
                {
                    continue;
                }

                // Splits at the first '=', so values may contain '='; a line without a key is
                // ignored, and a repeated key keeps its last value.
                int i = l.IndexOf('=');
                if (i > 0)
                {
                    d[l.Substring(0, i)] = l.Substring(i + 1);
                }
            }

            return LerDe(d, out erro);
        }

        private static bool Base64Valido(string s)
        {
            try
            {
                // FromBase64String throws FormatException on invalid input, which is turned into
                // false.
                Convert.FromBase64String(s);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
