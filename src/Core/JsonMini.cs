using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// JSON mínimo pro pedido e a resposta da IA. Ler dá uma árvore: objeto vira
    /// Dictionary&lt;string, object&gt;, lista vira List&lt;object&gt;, texto string, número double,
    /// true/false bool, null null.
    /// </summary>
    public static class JsonMini
    {
        /// <summary>
        /// Deepest nesting accepted. The root is read at depth 0 and each object or list adds one,
        /// so a value inside more than 200 containers makes Ler return null instead of recursing
        /// further.
        /// </summary>
        private const int ProfundidadeMax = 200;

        /// <summary>O texto entre aspas, escapado (null vira "").</summary>
        public static string Texto(string s)
        {
            // Capacity is the text length plus the two quotes, and escapes may grow it. A null
            // input writes just the two quotes.
            StringBuilder sb = new StringBuilder((s?.Length ?? 0) + 2);
            sb.Append('"');
            foreach (char c in s ?? "")
            {
                // Only the quote, the backslash and control characters are escaped. '/' and every
                // char from 0x20 up, non-ASCII included, are written unchanged.
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        /// <summary>A árvore do JSON, ou null se o texto não é JSON (nunca lança).</summary>
        public static object Ler(string json)
        {
            if (json == null)
            {
                return null;
            }
            // Every failure ends here as null, including exceptions raised by int.Parse or
            // Substring inside the reader, so callers never see an exception.
            try
            {
                Leitor l = new Leitor(json);
                object v = l.Valor(0);
                // Only whitespace may follow the value, so "1 2" or "{} x" give null. A JSON
                // literal null also returns null, the same as bad input.
                l.Espacos();
                return l.Fim ? v : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Desce pela árvore: string = chave de objeto, int = posição na lista. null se algo falta.
        /// </summary>
        public static object Pegar(object raiz, params object[] caminho)
        {
            object atual = raiz;
            // A null path returns the root unchanged, just as an empty path does.
            if (caminho == null)
            {
                return atual;
            }
            foreach (object passo in caminho)
            {
                // The walk ends with null when a step's type doesn't fit the current node (an int
                // on an object, a string on a list) or when the node is a leaf.
                if (passo is string chave && atual is Dictionary<string, object> obj)
                {
                    // A key holding JSON null and a missing key both give null.
                    if (!obj.TryGetValue(chave, out atual))
                    {
                        return null;
                    }
                }
                else if (passo is int i && atual is List<object> lista)
                {
                    if (i < 0 || i >= lista.Count)
                    {
                        return null;
                    }
                    atual = lista[i];
                }
                else
                {
                    return null;
                }
            }
            return atual;
        }

        // Leitor recursivo; qualquer erro lança FormatException, que o Ler transforma em null.
        private sealed class Leitor
        {
            private readonly string _s;
            /// <summary>
            /// Index of the next unread char. Each method leaves it just past what it consumed.
            /// </summary>
            private int _i;

            public Leitor(string s)
            {
                _s = s;
            }

            public bool Fim => _i >= _s.Length;

            public void Espacos()
            {
                // Only the four JSON whitespace chars are skipped. Anything else, such as a
                // no-break space, is left for the caller to reject.
                while (_i < _s.Length && (_s[_i] == ' ' || _s[_i] == '\t' || _s[_i] == '\n' || _s[_i] == '\r'))
                {
                    _i++;
                }
            }

            public object Valor(int profundidade)
            {
                if (profundidade > ProfundidadeMax)
                {
                    throw new FormatException("fundo demais");
                }
                Espacos();
                if (Fim)
                {
                    throw new FormatException("fim");
                }
                char c = _s[_i];
                // Dispatch is by the first char. Anything not recognised is tried as a number,
                // which throws if it isn't one.
                switch (c)
                {
                    case '{': return Objeto(profundidade);
                    case '[': return Lista(profundidade);
                    case '"': return Texto();
                    // Palavra checks the whole word, so "tru" fails. Text right after it, as in
                    // "truex", is rejected by whatever reads next.
                    case 't': Palavra("true"); return true;
                    case 'f': Palavra("false"); return false;
                    case 'n': Palavra("null"); return null;
                    default: return Numero();
                }
            }

            private Dictionary<string, object> Objeto(int profundidade)
            {
                Dictionary<string, object> d = new Dictionary<string, object>();
                // Skips the '{' that Valor already saw.
                _i++;
                Espacos();
                if (Tem('}'))
                {
                    return d;
                }
                while (true)
                {
                    Espacos();
                    // Keys must be quoted strings. This also rejects a trailing comma, as in
                    // {"a":1,}.
                    if (Fim || _s[_i] != '"')
                    {
                        throw new FormatException("chave");
                    }
                    string chave = Texto();
                    Espacos();
                    if (!Tem(':'))
                    {
                        throw new FormatException(":");
                    }
                    // A repeated key keeps its last value.
                    d[chave] = Valor(profundidade + 1);
                    Espacos();
                    if (Tem('}'))
                    {
                        return d;
                    }
                    if (!Tem(','))
                    {
                        throw new FormatException(",");
                    }
                }
            }

            private List<object> Lista(int profundidade)
            {
                List<object> l = new List<object>();
                _i++;
                Espacos();
                if (Tem(']'))
                {
                    return l;
                }
                while (true)
                {
                    // After a trailing comma Valor meets ']' and fails as a number, so [1,] is
                    // rejected.
                    l.Add(Valor(profundidade + 1));
                    Espacos();
                    if (Tem(']'))
                    {
                        return l;
                    }
                    if (!Tem(','))
                    {
                        throw new FormatException(",");
                    }
                }
            }

            private string Texto()
            {
                // Skips the opening quote. On return, _i is just past the closing one.
                _i++;
                StringBuilder sb = new StringBuilder();
                while (true)
                {
                    if (Fim)
                    {
                        throw new FormatException("aspas");
                    }
                    char c = _s[_i++];
                    if (c == '"')
                    {
                        return sb.ToString();
                    }
                    // Raw control chars, newlines included, must be escaped inside strings.
                    if (c < 0x20)
                    {
                        throw new FormatException("controle");
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (Fim)
                    {
                        throw new FormatException("escape");
                    }
                    char e = _s[_i++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case '/': sb.Append('/'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Needs four more chars. int.Parse with only AllowHexSpecifier throws
                            // on signs, spaces or non-hex digits, and Ler turns that into null.
                            if (_i + 4 > _s.Length)
                            {
                                throw new FormatException("\\u");
                            }
                            sb.Append((char)int.Parse(_s.Substring(_i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
                            _i += 4;
                            break;
                        default:
                            throw new FormatException("escape");
                    }
                }
            }

            private double Numero()
            {
                int inicio = _i;
                if (_i < _s.Length && _s[_i] == '-')
                {
                    _i++;
                }
                // Greedy scan over every char a number may contain. The checks below reject the
                // shapes this lets through.
                while (_i < _s.Length && ("0123456789.eE+-".IndexOf(_s[_i]) >= 0))
                {
                    _i++;
                }
                string n = _s.Substring(inicio, _i - inicio);
                double v;
                // The last char must be a digit, and so must the first char after an optional
                // minus. So ".5", "5.", "1e" and "-" fail, while "1.5.2" fails in TryParse. A lone
                // "-" is caught by the last-char test before n[1] is read.
                if (n.Length == 0 || !char.IsDigit(n[n.Length - 1]) || !char.IsDigit(n[n[0] == '-' ? 1 : 0])
                    || !double.TryParse(n, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    throw new FormatException("número");
                }
                return v;
            }

            private void Palavra(string p)
            {
                // Compares at most the word's length, so a word cut short by the end of the text
                // does not match.
                if (string.CompareOrdinal(_s, _i, p, 0, p.Length) != 0)
                {
                    throw new FormatException(p);
                }
                _i += p.Length;
            }

            private bool Tem(char c)
            {
                // Consumes the char only when it matches.
                if (_i < _s.Length && _s[_i] == c)
                {
                    _i++;
                    return true;
                }
                return false;
            }
        }
    }
}
