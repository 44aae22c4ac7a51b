// Stand-in for Google's Gemini API (generativelanguage.googleapis.com): a plain HTTP server on 127.0.0.1 that answers
// POST /v1beta/models/<model>:generateContent in the API's JSON form. No model behind it: the reply is the last user text
// repeated back, plus a "MEMO: ..." line when that text asks to remember something and an "ACAO: <id>" line for each
// id of the request's allowed list named in it. Another key: 403; a body not in the API's form: 400. The UnityWebRequest
// stand-in sends requests for Google's host here when the environment variable GEMINI_HOST holds this server's address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed class ServidorGemini : IDisposable
{
    public const string Variavel = "GEMINI_HOST";
    readonly HttpListener _http = new HttpListener();
    readonly string _chave;

    /// <summary>http://127.0.0.1:port, a port free when it started.</summary>
    public string Endereco { get; }

    public ServidorGemini(string chave)
    {
        _chave = chave;
        var livre = new TcpListener(IPAddress.Loopback, 0);
        livre.Start();
        Endereco = "http://127.0.0.1:" + ((IPEndPoint)livre.LocalEndpoint).Port;
        livre.Stop();
        _http.Prefixes.Add(Endereco + "/");
        _http.Start();
        Task.Run(Atender);
    }

    async Task Atender()
    {
        while (_http.IsListening)
        {
            HttpListenerContext c;
            try { c = await _http.GetContextAsync(); } catch { return; }
            var pedido = c.Request;
            string corpo = new System.IO.StreamReader(pedido.InputStream, Encoding.UTF8).ReadToEnd();
            // Only this exact path matches, so the v1 path and :streamGenerateContent, which
            // Gemini also serves, get 404 here.
            Match m = Regex.Match(pedido.Url.AbsolutePath, "^/v1beta/models/([^/:]+):generateContent$");
            // The key is read from this header alone, while Gemini also takes it as a key query
            // parameter.
            string chave = pedido.Headers["x-goog-api-key"];
            // A wrong key gets 403 PERMISSION_DENIED here, while Gemini answers an invalid key
            // with 400 INVALID_ARGUMENT under the same message; a 200 reply here carries no
            // usageMetadata, which Gemini's replies include.
            string texto = m.Success && pedido.HttpMethod == "POST" ? Responder(corpo, m.Groups[1].Value) : null;
            (int codigo, string json) = !m.Success || pedido.HttpMethod != "POST" ? Erro(404, "Method not found.", "NOT_FOUND")
                : chave != _chave ? Erro(403, "API key not valid. Please pass a valid API key.", "PERMISSION_DENIED")
                : texto == null ? Erro(400, "Invalid JSON payload received: expected contents[].parts[].text.", "INVALID_ARGUMENT")
                : (200, "{\"candidates\":[{\"content\":{\"role\":\"model\",\"parts\":[{\"text\":" + Json(texto) + "}]},\"finishReason\":\"STOP\",\"index\":0}],\"modelVersion\":" + Json(m.Groups[1].Value) + "}");
            byte[] saida = Encoding.UTF8.GetBytes(json);
            c.Response.StatusCode = codigo;
            c.Response.ContentType = "application/json; charset=UTF-8";
            c.Response.OutputStream.Write(saida, 0, saida.Length);
            c.Response.Close();
        }
    }

    static (int, string) Erro(int codigo, string mensagem, string estado) =>
        (codigo, "{\"error\":{\"code\":" + codigo + ",\"message\":" + Json(mensagem) + ",\"status\":\"" + estado + "\"}}");

    // The reply made from the request; null when the body is not {"contents":[{"role":..,"parts":[{"text":..}]}..], ..}.
    static string Responder(string corpo, string modelo)
    {
        try
        {
            int i = 0;
            var raiz = (Dictionary<string, object>)Valor(corpo, ref i);
            if (corpo.Substring(i).Trim().Length > 0) return null;
            var turnos = ((List<object>)raiz["contents"]).Cast<Dictionary<string, object>>().ToList();
            string Textos(Dictionary<string, object> t) => string.Concat(((List<object>)t["parts"]).Select(p => (string)((Dictionary<string, object>)p)["text"]));
            var ultimo = turnos.Last(t => !t.TryGetValue("role", out object r) || (string)r == "user");
            string pergunta = Textos(ultimo).Trim();
            string sistema = raiz.TryGetValue("systemInstruction", out object s) ? Textos((Dictionary<string, object>)s) : "";
            var resposta = new StringBuilder("(" + modelo + ") Você disse: " + pergunta);
            if (Regex.IsMatch(pergunta, "lembr|remember|recuerd", RegexOptions.IgnoreCase)) resposta.Append("\nMEMO: " + pergunta);
            Match lista = Regex.Match(sistema, @"Allowed ids: (.*?)\.\n");
            var ids = lista.Success ? lista.Groups[1].Value.Split(new[] { "; " }, StringSplitOptions.None).Select(x => x.Split(' ')[0]) : new string[0];
            var palavras = Regex.Split(pergunta.ToLowerInvariant(), @"[^\w]+");
            foreach (string id in ids.Where(palavras.Contains).Take(2)) resposta.Append("\nACAO: " + id);
            return resposta.ToString();
        }
        catch (Exception) { return null; }
    }

    // A small JSON reader: objects as Dictionary<string, object>, arrays as List<object>, strings, numbers (double), bool, null.
    static object Valor(string s, ref int i)
    {
        while (char.IsWhiteSpace(s[i])) i++;
        char c = s[i++];
        if (c == '{' || c == '[')
        {
            var o = new Dictionary<string, object>();
            var l = new List<object>();
            char fim = c == '{' ? '}' : ']';
            while (true)
            {
                while (char.IsWhiteSpace(s[i])) i++;
                if (s[i] == fim && o.Count + l.Count == 0) { i++; break; }
                if (c == '[') l.Add(Valor(s, ref i));
                else
                {
                    string k = (string)Valor(s, ref i);
                    while (char.IsWhiteSpace(s[i])) i++;
                    if (s[i++] != ':') throw new FormatException();
                    o[k] = Valor(s, ref i);
                }
                while (char.IsWhiteSpace(s[i])) i++;
                if (s[i++] == fim) break;
                if (s[i - 1] != ',') throw new FormatException();
            }
            return c == '{' ? o : (object)l;
        }
        if (c == '"')
        {
            var sb = new StringBuilder();
            for (; s[i] != '"'; i++)
            {
                if (s[i] != '\\') { sb.Append(s[i]); continue; }
                char e = s[++i];
                if (e == 'u') { sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
                else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
            }
            i++;
            return sb.ToString();
        }
        int ini = --i;
        while (i < s.Length && "+-.eE0123456789truefalsn".IndexOf(s[i]) >= 0) i++;
        string t = s.Substring(ini, i - ini);
        return t == "true" ? true : t == "false" ? false : t == "null" ? null : (object)double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    static string Json(string s) =>
        "\"" + string.Concat(s.Select(c => c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString())) + "\"";

    public void Dispose() => _http.Close();
}
