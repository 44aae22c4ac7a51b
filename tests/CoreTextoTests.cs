using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JarvisCompanion.Core;
using Xunit;

namespace JarvisCompanion.Tests;

// Tests that set Tr.Forcada or other statics run one at a time in this collection.
[CollectionDefinition("estatico", DisableParallelization = true)]
public class ColecaoEstatica
{
}

public class FalasTests
{
    [Fact]
    public void LeSecoesEJunta()
    {
        // Lines before the first section and "#" lines are ignored. Section names ignore case,
        // repeated sections merge, lines are trimmed, and empty sections are dropped.
        var f = Falas.DeTexto("solta\n# nota\n[Oi]\n  ola {dono}  \n\n[oi]\nopa\n[vazio]\n");
        Assert.Equal(2, f.Quantas("OI"));
        Assert.False(f.Tem("vazio"));
        // Without replacing, an existing section keeps its lines and only new sections are added.
        f.Juntar("[oi]\nx\n[tchau]\nfui\nvou", substituir: false);
        Assert.Equal(2, f.Quantas("oi"));
        Assert.Equal(2, f.Quantas("tchau"));
        f.Juntar("[OI]\nnovo", substituir: true);
        Assert.Equal(1, f.Quantas("oi"));
        Assert.Equal("novo", f.Sortear("oi", n => 0));
    }

    [Fact]
    public void SortearNaoRepeteAsUltimasETroca()
    {
        var f = Falas.DeTexto("[s]\na {dono}\nb\nc\nd\ne");
        // A pick out of range (99) takes the first line not said recently. After a, b, c and d,
        // the fifth pick is a again, since a is no longer held back.
        var ditas = Enumerable.Range(0, 5).Select(_ => f.Sortear("s", n => 99, ("dono", "Ana"))).ToArray();
        Assert.Equal(new[] { "a Ana", "b", "c", "d", "a Ana" }, ditas);
        Assert.Null(f.Sortear("nada", n => 0));
    }
}

[Collection("estatico")]
public class TrTests
{
    [Fact]
    public void LinguaDoJogo()
    {
        // Unknown and null language names fall back to English.
        Assert.Equal(Tr.Lingua.Pt, Tr.De("Portuguese_European"));
        Assert.Equal(Tr.Lingua.Es, Tr.De("Español"));
        Assert.Equal(Tr.Lingua.Es, Tr.De("SPANISH"));
        Assert.Equal(Tr.Lingua.En, Tr.De("German"));
        Assert.Equal(Tr.Lingua.En, Tr.De(null));
        Assert.Equal(".en", Tr.Sufixo(Tr.Lingua.En));
        Assert.Equal("", Tr.Sufixo(Tr.Lingua.Pt));
    }

    [Fact]
    public void TraduzPeloIdiomaForcadoOuDoJogo()
    {
        var antes = Tr.Forcada;
        var nome = Tr.NomeDaLinguaDoJogo;
        try
        {
            const string Chave = "  {0}: {1:0} ({2:0}% pro próximo)";
            Tr.Forcada = Tr.Lingua.En;
            // A translation keeps the field formats: {1:0} shows 3.2 as 3.
            Assert.Equal("  Axe: 3 (50% to next)", Tr.T(Chave, "Axe", 3.2f, 50f));
            Assert.Equal("sem tradução 7", Tr.T("sem tradução {0}", 7));
            Tr.Forcada = Tr.Lingua.Es;
            Assert.Equal("Casco", Tr.T("Capacete"));
            Tr.Forcada = Tr.Lingua.Pt;
            Assert.Equal("Capacete", Tr.T("Capacete"));
            Tr.Forcada = null;
            Tr.NomeDaLinguaDoJogo = () => "Spanish";
            Assert.Equal("Casco", Tr.T("Capacete"));
            // If reading the game's language throws, English is used.
            Tr.NomeDaLinguaDoJogo = () => throw new InvalidOperationException();
            Assert.Equal("Helmet", Tr.T("Capacete"));
        }
        finally
        {
            Tr.Forcada = antes;
            Tr.NomeDaLinguaDoJogo = nome;
        }
    }

    [Fact]
    public void CadaTraducaoTemOsMesmosCampos()
    {
        static string Campos(string s) => string.Join(",", Regex.Matches(s, @"\{(\d+)").Select(m => m.Groups[1].Value).Distinct().OrderBy(x => x));
        foreach (var (pt, t) in Tr.Todas)
        {
            // Each entry has at least two translations, and every non-empty one uses the same
            // field numbers as the Portuguese text.
            Assert.True(t.Length >= 2, pt);
            foreach (string l in t.Where(x => !string.IsNullOrEmpty(x)))
            {
                Assert.True(Campos(pt) == Campos(l), pt + " => " + l);
            }
        }
    }
}

public class ComandosInglesTests
{
    [Fact]
    public void TraduzSoComandoEArgumento()
    {
        var a = new[] { "/bot", "Mode", "HUNT", "calm" };
        // Only the command word and the word after it are translated, and lowercased. The fourth
        // word and the input array stay as they were.
        Assert.Equal(new[] { "/bot", "modo", "cacar", "calm" }, ComandosIngles.Normalizar(a));
        Assert.Equal("Mode", a[1]);
        // The argument is translated even when the command word is not known, and that word keeps
        // its case.
        Assert.Equal(new[] { "follow", "Xyz", "tranquilo" }, ComandosIngles.Normalizar(new[] { "follow", "Xyz", "passive" }));
        Assert.Empty(ComandosIngles.Normalizar(null));
    }
}

public class AcoesIATests
{
    [Fact]
    public void ExtraiAteDuasAcoesEDevolveOTexto()
    {
        var acoes = new List<string>();
        // ACAO, AÇÃO and action all count, in any case and after "- ". Items split on ',' and ';',
        // with backticks and a final '.' removed. Unknown and repeated items are dropped, at most
        // two are kept, and the action lines leave the text.
        string resto = AcoesIA.Extrair("Bora!\n  - ACAO: seguir, voar; seguir\nAÇÃO: `Musica`.\naction: proxima\nFim", acoes);
        Assert.Equal("Bora!\nFim", resto);
        Assert.Equal(new[] { "seguir", "musica" }, acoes);
        // Without a list, action lines are still taken out of the text.
        Assert.Equal("ok", AcoesIA.Extrair("ok\nACTION: seguir", null));
    }

    [Fact]
    public void ListaParaAIA()
    {
        string s = AcoesIA.ParaIA();
        foreach (var (chave, (_, desc)) in AcoesIA.Lista)
        {
            Assert.Equal(chave.ToLowerInvariant(), chave);
            Assert.DoesNotContain(" ", chave);
            Assert.Contains(chave + " = " + desc, s);
        }
    }
}
