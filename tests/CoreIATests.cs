using System;
using System.Collections.Generic;
using System.Linq;
using JarvisCompanion.Core;
using Xunit;

namespace JarvisCompanion.Tests;

public class ConversaIATests
{
    [Fact]
    public void PedidoEhJsonQueVoltaIgual()
    {
        // Quotes, a newline, a backslash, a tab, a control character, non-ASCII text and "</x>"
        // must all come back unchanged through the JSON.
        const string Estranho = "oi \"a\"\n\\ \t\u0001 olá ☺ </x>";
        var mem = new List<(bool, string)> { (true, Estranho), (false, ""), (false, "resposta") };
        object raiz = JsonMini.Ler(ConversaIA.Pedido("sis\ntema", mem, "pergunta?", 123));
        Assert.Equal("sis\ntema", JsonMini.Pegar(raiz, "systemInstruction", "parts", 0, "text"));
        // Three entries, not four: the empty model line is left out, and the question comes last.
        Assert.Equal(3, ((List<object>)JsonMini.Pegar(raiz, "contents")).Count);
        Assert.Equal("user", JsonMini.Pegar(raiz, "contents", 0, "role"));
        Assert.Equal(Estranho, JsonMini.Pegar(raiz, "contents", 0, "parts", 0, "text"));
        Assert.Equal("model", JsonMini.Pegar(raiz, "contents", 1, "role"));
        Assert.Equal("pergunta?", JsonMini.Pegar(raiz, "contents", 2, "parts", 0, "text"));
        Assert.Equal(123.0, JsonMini.Pegar(raiz, "generationConfig", "maxOutputTokens"));

        // With no memory and no question, there is still one user entry with empty text.
        raiz = JsonMini.Ler(ConversaIA.Pedido("s", null, null));
        Assert.Equal("", JsonMini.Pegar(raiz, "contents", 0, "parts", 0, "text"));
        Assert.Null(JsonMini.Pegar(raiz, "contents", 1));
    }

    /// <summary>
    /// Thought parts and non-text parts are skipped, and the joined text is trimmed. An error
    /// message wins over any candidates. Only-thought or blank text counts as "vazio", and trailing
    /// text after the JSON as "json".
    /// </summary>
    [Theory]
    [InlineData("{\"candidates\":[{\"content\":{\"parts\":[{\"text\":\"pensando\",\"thought\":true},{\"text\":\" Oi, \"},{\"inlineData\":1},{\"text\":\"tudo\\u0020bem?\",\"thought\":\"x\"}]}}]}", "Oi, tudo bem?", null)]
    [InlineData("{\"error\":{\"code\":400,\"message\":\"API key not valid\"},\"candidates\":[{\"content\":{\"parts\":[{\"text\":\"x\"}]}}]}", null, "API key not valid")]
    [InlineData("{\"promptFeedback\":{\"blockReason\":\"SAFETY\"}}", null, "SAFETY")]
    [InlineData("{\"candidates\":[]}", null, "vazio")]
    [InlineData("{\"candidates\":[{\"content\":{\"parts\":[{\"text\":\"hm\",\"thought\":true},{\"text\":\"  \"}]}}]}", null, "vazio")]
    [InlineData("{\"candidates\":[{\"content\":{\"parts\":[{\"text\":\"x\"}]}}]} lixo", null, "json")]
    [InlineData("{\"a\":[1,2,}", null, "json")]
    [InlineData("{\"a\":\"sem fim}", null, "json")]
    [InlineData("", null, "json")]
    public void LerResposta(string json, string texto, string erro)
    {
        Assert.Equal(texto, ConversaIA.LerResposta(json, out string e));
        Assert.Equal(erro, e);
    }

    [Fact]
    public void JsonMiniLeTiposEFalhaSemLancar()
    {
        // Numbers read as double, with exponents. A missing index, a string key on a list, or a
        // key on a number gives null.
        object r = JsonMini.Ler(" {\"n\":-1.5e2,\"b\":[true,false,null],\"o\":{}} ");
        Assert.Equal(-150.0, JsonMini.Pegar(r, "n"));
        Assert.Equal(false, JsonMini.Pegar(r, "b", 1));
        Assert.Null(JsonMini.Pegar(r, "b", 2));
        Assert.Null(JsonMini.Pegar(r, "b", 3));
        Assert.Null(JsonMini.Pegar(r, "b", "0"));
        Assert.Null(JsonMini.Pegar(r, "n", "x"));
        Assert.IsType<Dictionary<string, object>>(JsonMini.Pegar(r, "o"));
        // Bad input returns null rather than throwing.
        foreach (string ruim in new[] { null, "tru", "-", "1.", "[1 2]", "\"\\x\"", "\"\\u12\"" })
        {
            Assert.Null(JsonMini.Ler(ruim));
        }
    }

    [Fact]
    public void NomesDosAjustesValemNaConversa()
    {
        var jeitos = Enum.GetValues<PersonalidadeIA>().Select(p => ConversaIA.JeitoDe(p.ToString())).ToList();
        Assert.Equal(jeitos.Count, jeitos.Distinct().Count());
        Assert.Equal("", ConversaIA.RegraDeSpoiler(SpoilerIA.Livre.ToString(), ""));
        Assert.Contains("Never reveal", ConversaIA.RegraDeSpoiler(SpoilerIA.Nunca.ToString(), ""));
        Assert.Contains("/bot sim", ConversaIA.RegraDeSpoiler(SpoilerIA.Perguntar.ToString(), ""));
    }
}
