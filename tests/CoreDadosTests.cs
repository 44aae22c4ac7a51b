/*
 * Unit tests for the mod's core data, with no world: chest marks, homes, foods, skills, the diary,
 * backup writing, the saved bot state and the food and durability warnings. Most of these types
 * round-trip through a compact "a:b:c;..." text with DeTexto and ParaTexto, and the tests feed
 * malformed, duplicate, non-finite and out-of-range entries to pin what reading skips, clamps or
 * rounds. Each check builds its own objects, so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JarvisCompanion.Core;
using Xunit;

namespace JarvisCompanion.Tests;

public class BausBotTests
{
    [Fact]
    public void AlternarMarcaETiraDentroDaTolerancia()
    {
        var b = new BausBot();
        // A new mark returns true. Tem matches within a tolerance: a 0.3 offset on x and z still
        // matches, a 0.5 offset doesn't, and a different world id (2) never matches.
        Assert.True(b.Alternar(1, 10f, 0f, 5f));
        Assert.True(b.Tem(1, 10.3f, 0f, 5.3f));
        Assert.False(b.Tem(1, 10.5f, 0f, 5.5f));
        Assert.False(b.Tem(2, 10f, 0f, 5f));
        Assert.False(b.Alternar(1, float.NaN, 0f, 0f));
        // A NaN position is refused. A toggle at 10.2, inside the tolerance of the existing mark,
        // removes it and returns false, leaving none.
        Assert.False(b.Alternar(1, 10.2f, 0f, 5f));
        Assert.Equal(0, b.Quantos);
    }

    [Fact]
    public void TextoPulaEntradasRuinsEDuplicadas()
    {
        // Kept entries: "1:1.5:2:-3" and "2:4.257:0:1". Dropped: "x" (bad id), "1:1.6:2:-3"
        // (within tolerance of the first, so a duplicate), "2:1:2" (three fields) and "7:NaN" (not
        // finite). Coordinates are written with two decimals, so 4.257 becomes 4.26.
        var b = BausBot.DeTexto("1:1.5:2:-3;x:1:2:3;1:1.6:2:-3;2:1:2;7:NaN:0:0;2:4.257:0:1");
        Assert.Equal("1:1.5:2:-3;2:4.26:0:1", b.ParaTexto());
        Assert.Equal(1, b.QuantosNoMundo(2));
        // 4.26 read back still matches 4.257 within the tolerance.
        Assert.True(BausBot.DeTexto(b.ParaTexto()).Tem(2, 4.257f, 0f, 1f));
    }
}

public class CasasBotTests
{
    [Fact]
    public void UmaCasaPorMundoELidaDeVolta()
    {
        // One home per world: the later "5:4:5:6" replaces "5:1:2:3", while "ruim" and the
        // three-field "6:0:0" are dropped.
        var c = CasasBot.DeTexto("5:1:2:3;5:4:5:6;ruim;6:0:0");
        Assert.Equal(1, c.Quantas);
        Assert.Equal(new[] { 4f, 5f, 6f }, c.Onde(5));
        // An infinite coordinate is ignored, so the earlier home survives the text round trip
        // unchanged.
        c.Marcar(5, float.PositiveInfinity, 0f, 0f);
        Assert.Equal(new[] { 4f, 5f, 6f }, CasasBot.DeTexto(c.ParaTexto()).Onde(5));
        Assert.Null(c.Onde(6));
        Assert.True(c.Tirar(5));
        Assert.False(c.Tem(5));
    }
}

public class ComidasBotTests
{
    /// <summary>
    /// A base food record; the tests derive variations from it with "with".
    /// </summary>
    static readonly ComidasBot.Dados D = new() { Duracao = 10f, Vida = 20f, Stamina = 10f, Regen = 2f };

    [Fact]
    public void ComerRespeitaMetadeEMaximo()
    {
        var c = new ComidasBot();
        Assert.False(c.Comer("x", D with { Duracao = 0f }));
        Assert.True(c.Comer("a", D));
        Assert.False(c.Comer("a", D));
        c.Passar(1f);
        c.Comer("b", D);
        c.Passar(6f);
        // Trace: a is eaten at 0 s, b at 1 s and c at 7 s; at 7 s a has 3 of its 10 s left and b
        // has 4, so c still finds a free third slot.
        Assert.True(c.Comer("c", D));
        // full: a 3 s and b 4 s are past half, a has the least left
        Assert.True(c.Comer("d", D));
        Assert.Equal(new[] { "b", "c", "d" }, c.Lista.Select(a => a.Nome).OrderBy(n => n));
        // e replaces b (4 s left). After 5 more seconds, c, d and e each have exactly 5 of 10
        // left; exactly half doesn't count as past half, so neither a new food nor c can be eaten.
        Assert.True(c.Comer("e", D));
        c.Passar(5f);
        Assert.False(c.PodeComer("f"));
        Assert.False(c.PodeComer("c"));
    }

    [Fact]
    public void PassarEnfraqueceEAcaba()
    {
        var c = new ComidasBot();
        c.Comer("a", D);
        Assert.Empty(c.Passar(0.5f));
        // Tempo still reads 10 after 0.5 s and 5 after 5 s in total.
        Assert.Equal(10f, c.Lista[0].Tempo);
        c.Passar(0.5f);
        c.Passar(4f);
        Assert.Equal(5f, c.Lista[0].Tempo);
        // Strength scales by (time left / duration)^0.3: at 5 of 10, 0.5^0.3 ≈ 0.812, so life is
        // 25 + 20 × 0.812 ≈ 41.2. Regen stays at the full 2.
        float f = MathF.Pow(0.5f, 0.3f);
        var (vida, stamina) = c.Totais(25f, 50f);
        Assert.Equal(25f + 20f * f, vida, 3);
        Assert.Equal(50f + 10f * f, stamina, 3);
        Assert.Equal(2f, c.RegenTotal);
        // The last 5 s use a up; Passar returns the names of the foods that ran out.
        Assert.Equal(new[] { "a" }, c.Passar(5f));
        Assert.Equal(0, c.Quantidade);
    }

    [Fact]
    public void TextoGuardaTempoLimitadoEPulaDesconhecidas()
    {
        // "x" gets null from the lookup and is skipped, "boom" throws and is skipped, "a2:99" is
        // cut to its 10 s duration, "ruim" is malformed and "a3:0" has no time left.
        var c = ComidasBot.DeTexto("a:4;x:3;boom:2;a2:99;ruim;a3:0",
            n => n == "boom" ? throw new InvalidOperationException() : n.StartsWith("a") ? D : null);
        Assert.Equal("a:4;a2:10", c.ParaTexto());
        // a at 4 of 10 gives 20 × 0.4^0.3 ≈ 15.2 life.
        Assert.Equal(20f * MathF.Pow(0.4f, 0.3f), c.Lista[0].Vida, 3);
    }
}

public class HabilidadesBotTests
{
    [Fact]
    public void SubirUmNivelPorVezAteOMaximo()
    {
        var h = new HabilidadesBot();
        // Skill id 0 is refused, as are NaN and zero amounts. 1000 raises only one level and
        // leaves Acumulado at 0.
        Assert.False(h.Subir(0, 1f));
        Assert.False(h.Subir(1, float.NaN));
        Assert.False(h.Subir(1, 0f));
        Assert.True(h.Subir(1, 1000f));
        Assert.Equal(1f, h.Nivel(1));
        Assert.Equal(0f, h.Lista[1].Acumulado);
        Assert.False(h.Subir(1, 1f)); // level 1 needs 2^1.5*0.5+0.5 = 1.91
        // The second 1 brings the accumulated total to 2, past the 1.91 that level 1 needs.
        Assert.True(h.Subir(1, 1f));
        Assert.Equal(2f, h.Nivel(1));
        // At level 100 even a large amount raises nothing.
        h.Lista[1].Nivel = 100f;
        Assert.False(h.Subir(1, 1000f));
    }

    [Fact]
    public void FaixaDeDanoPorNivelEBonus()
    {
        var h = new HabilidadesBot();
        // The third argument picks a point in the level's band and is held to its ends: level 0
        // gives 0.25 to 0.55; at level 150, 2 and -1 land on 1 and 0.85. Skill id 0 always yields
        // 0.
        Assert.Equal(0.25f, h.FatorAleatorio(1, 0f, 0f), 4);
        Assert.Equal(0.55f, h.FatorAleatorio(1, 0f, 1f), 4);
        Assert.Equal(1f, h.FatorAleatorio(1, 150f, 2f), 4);
        Assert.Equal(0.85f, h.FatorAleatorio(1, 150f, -1f), 4);
        Assert.Equal(0f, h.Fator(0, 50f));
    }

    [Fact]
    public void TextoArredondaLimitaEPulaRuins()
    {
        // 7.9 is floored to 7 and 250 capped at 100, with its bad "abc" read as 0. Id 0, "x" and
        // the two-field "5:1" are dropped. -3 is raised to 0 but kept for its 2 accumulated.
        // "4:0:0", with nothing at all, isn't written. Output is ordered by id.
        var h = HabilidadesBot.DeTexto("3:7.9:0.5;0:5:1;x:1:1;2:250:abc;4:0:0;5:1;6:-3:2");
        Assert.Equal(7f, h.Nivel(3));
        Assert.Equal(100f, h.Nivel(2));
        Assert.Equal("2:100:0;3:7:0.5;6:0:2", h.ParaTexto());
    }
}

public class DiarioTests
{
    [Fact]
    public void ContaHojeTotalEViraODia()
    {
        // The unreadable "x" counts as 0, so one death makes the total 1. The fourth argument of
        // Contar adds 2, so trees on day 5 reach 3.
        var e = new Dictionary<string, string> { ["total.mortes"] = "x" };
        Diario.Contar(e, Diario.Arvores, 5);
        Diario.Contar(e, Diario.Arvores, 5, 2);
        Diario.Contar(e, Diario.Mortes, 5);
        Assert.Equal(3, Diario.Hoje(e, Diario.Arvores));
        Assert.Equal(1, Diario.Total(e, Diario.Mortes));
        Assert.Equal(1, Diario.Total(e, Diario.Dias));

        // Turning to day 6 works once; today's 3 trees move to yesterday.
        Assert.True(Diario.VirarDia(e, 6));
        Assert.False(Diario.VirarDia(e, 6));
        Assert.Equal(3, Diario.Ontem(e, Diario.Arvores));
        Assert.Equal(0, Diario.Hoje(e, Diario.Arvores));

        Diario.Contar(e, Diario.Arvores, 6);
        // Counting on day 9 after day 6 leaves yesterday (day 8) at 0. Totals: trees 3 + 1 + 1 =
        // 5; days seen are 5, 6 and 9.
        Diario.Contar(e, Diario.Arvores, 9);
        Assert.Equal(0, Diario.Ontem(e, Diario.Arvores));
        Assert.Equal(1, Diario.Hoje(e, Diario.Arvores));
        Assert.Equal(5, Diario.Total(e, Diario.Arvores));
        Assert.Equal(3, Diario.Total(e, Diario.Dias));
    }
}

public class BackupFileTests
{
    [Fact]
    public void GravarGuardaAVersaoAnteriorSoQuandoMuda()
    {
        // A uniquely named temporary folder, removed in finally; the "sub" folder under it doesn't
        // exist before the first write.
        string dir = Path.Combine(Path.GetTempPath(), "jc-" + Guid.NewGuid().ToString("N"));
        string f = Path.Combine(dir, "sub", "a.txt");
        try
        {
            BackupFile.Gravar(f, "um");
            Assert.False(File.Exists(f + ".bak"));
            // The identical second "dois" doesn't rotate again, so the .bak still holds "um"; no
            // .tmp is left behind.
            BackupFile.Gravar(f, "dois");
            BackupFile.Gravar(f, "dois");
            Assert.Equal("dois", File.ReadAllText(f));
            Assert.Equal("um", File.ReadAllText(f + ".bak"));
            Assert.False(File.Exists(f + ".tmp"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void NomeSeguroTrocaProibidos()
    {
        // The outer spaces are trimmed; ':', '|' and the control character each become '_'. A
        // blank name becomes "sem-nome".
        Assert.Equal("a_b__c", BackupFile.NomeSeguro(" a:b|\u0001c "));
        Assert.Equal("sem-nome", BackupFile.NomeSeguro("  "));
    }
}

public class BotStateTests
{
    const string P = BotState.Prefixo;

    [Fact]
    public void EscritoELidoDeVolta()
    {
        var s = new BotState
        {
            Ativo = true,
            InventarioBase64 = Convert.ToBase64String(new byte[] { 1, 2, 3 }),
            Vida = 37.5f,
            Stamina = 12.3456f,
            Comidas = "a:4",
            Baus = "1:1:2:3",
            Modo = ModoLuta.Cacar,
            Estilo = EstiloLuta.Defensivo,
        };
        s.Extras["nota"] = "a=b";
        // Line endings are turned to CRLF before reading. Stamina 12.3456 comes back as 12.35, and
        // an extra value containing '=' survives.
        var r = BotState.DeTexto(s.ParaTexto().Replace("\r\n", "\n").Replace("\n", "\r\n"), out string erro);
        Assert.Null(erro);
        Assert.True(r.Ativo);
        Assert.Equal(s.InventarioBase64, r.InventarioBase64);
        Assert.Equal(37.5f, r.Vida);
        Assert.Equal(12.35f, r.Stamina, 3);
        Assert.Equal("a:4", r.Comidas);
        Assert.Equal("1:1:2:3", r.Baus);
        Assert.Equal(ModoLuta.Cacar, r.Modo);
        Assert.Equal(EstiloLuta.Defensivo, r.Estilo);
        Assert.Equal("a=b", r.Extras["nota"]);

        var d = new Dictionary<string, string> { ["outro.mod"] = "1" };
        // Another mod's key in the same dictionary doesn't show up among the read Extras.
        s.EscreverEm(d);
        var r2 = BotState.LerDe(d, out erro);
        Assert.Equal(new[] { "nota" }, r2.Extras.Keys);
    }

    [Fact]
    public void DadosRuinsFicamNoPadraoEAvisam()
    {
        var d = new Dictionary<string, string>
        {
            [P + "ativo"] = "sim",
            [P + "inventario"] = "%%%",
            [P + "equipamento"] = "não é base64",
            [P + "vida"] = "NaN",
            [P + "stamina"] = "abc",
            [P + "modo"] = "voar",
            [P + "estilo"] = "",
        };
        // Each bad value falls back: Ativo false, empty base64 strings, -1 for life and stamina,
        // Proteger and Equilibrado. The error names the backpack and joins several problems with
        // "; ".
        var r = BotState.LerDe(d, out string erro);
        Assert.False(r.Ativo);
        Assert.Equal("", r.InventarioBase64);
        Assert.Equal("", r.EquipamentoBase64);
        Assert.Equal(-1f, r.Vida);
        Assert.Equal(-1f, r.Stamina);
        Assert.Equal(ModoLuta.Proteger, r.Modo);
        Assert.Equal(EstiloLuta.Equilibrado, r.Estilo);
        Assert.Contains("mochila", erro);
        Assert.Contains("; ", erro);
    }
}

public class AvisosTests
{
    [Fact]
    public void NivelComidaPorQuarto()
    {
        // Levels by quarters of the reference: 5 of 20 (a quarter) is Acabando, 6 to 10 is Metade,
        // 11 is Normal; 1 of 3 is Metade and 0 is Acabou.
        Assert.Equal(NivelComida.Acabando, AvisoComida.NivelPara(5, 20));
        Assert.Equal(NivelComida.Metade, AvisoComida.NivelPara(6, 20));
        Assert.Equal(NivelComida.Metade, AvisoComida.NivelPara(10, 20));
        Assert.Equal(NivelComida.Normal, AvisoComida.NivelPara(11, 20));
        Assert.Equal(NivelComida.Metade, AvisoComida.NivelPara(1, 3));
        Assert.Equal(NivelComida.Acabou, AvisoComida.NivelPara(0, 3));
    }

    [Fact]
    public void AvisoComidaUmaVezPorNivel()
    {
        var a = new AvisoComida();
        var q = new Dictionary<string, int> { ["mel"] = 20, ["pao"] = 10 };
        // Only a drop into a lower level warns. A rise (to 12, or to 1 after 0) is taken in
        // silently, so the later fall to 6 warns Metade again. A removed food (pao) gives no
        // warning.
        Assert.Empty(a.Atualizar(q));
        q["mel"] = 10;
        Assert.Equal(new[] { KeyValuePair.Create("mel", NivelComida.Metade) }, a.Atualizar(q));
        q["mel"] = 9;
        Assert.Empty(a.Atualizar(q));
        q["mel"] = 12;
        Assert.Empty(a.Atualizar(q));
        q["mel"] = 6;
        Assert.Equal(new[] { KeyValuePair.Create("mel", NivelComida.Metade) }, a.Atualizar(q));
        q["mel"] = 2;
        Assert.Equal(new[] { KeyValuePair.Create("mel", NivelComida.Acabando) }, a.Atualizar(q));
        q.Remove("pao");
        q["mel"] = 0;
        Assert.Equal(new[] { KeyValuePair.Create("mel", NivelComida.Acabou) }, a.Atualizar(q));
        q["mel"] = 1;
        Assert.Empty(a.Atualizar(q));
    }

    [Fact]
    public void DurabilidadeAvisaCadaMarcaUmaVez()
    {
        int u = AvisoDurabilidade.Nenhuma;
        // The marks 50, 30 and 0 are each reported once when crossed, and -1 otherwise. 25 reports
        // 30; rising to 80 resets them, so 49 reports 50 again. PedeConserto is true only for 30
        // and 0 among those checked.
        Assert.Equal(-1, AvisoDurabilidade.Proximo(60f, u, out u));
        Assert.Equal(50, AvisoDurabilidade.Proximo(50f, u, out u));
        Assert.Equal(-1, AvisoDurabilidade.Proximo(45f, u, out u));
        Assert.Equal(30, AvisoDurabilidade.Proximo(25f, u, out u));
        Assert.Equal(-1, AvisoDurabilidade.Proximo(28f, u, out u));
        Assert.Equal(0, AvisoDurabilidade.Proximo(0f, u, out u));
        Assert.Equal(-1, AvisoDurabilidade.Proximo(0f, u, out u));
        Assert.Equal(-1, AvisoDurabilidade.Proximo(80f, u, out u));
        Assert.Equal(50, AvisoDurabilidade.Proximo(49f, u, out u));
        Assert.True(AvisoDurabilidade.PedeConserto(30));
        Assert.True(AvisoDurabilidade.PedeConserto(0));
        Assert.False(AvisoDurabilidade.PedeConserto(40));
        Assert.False(AvisoDurabilidade.PedeConserto(-1));
    }
}
