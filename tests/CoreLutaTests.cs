using System;
using JarvisCompanion.Core;
using Xunit;

namespace JarvisCompanion.Tests;

[Collection("estatico")]
public class LutaTests
{
    [Fact]
    public void LePalavrasNosTresIdiomas()
    {
        // Case, surrounding spaces and accents don't matter, and the Spanish and English words are
        // read too.
        Assert.True(Luta.LerModo(" CAÇAR ", out var m) && m == ModoLuta.Cacar);
        Assert.True(Luta.LerModo("cazar", out m) && m == ModoLuta.Cacar);
        Assert.True(Luta.LerModo("calm", out m) && m == ModoLuta.Tranquilo);
        Assert.True(Luta.LerEstilo("Agresivo", out var e) && e == EstiloLuta.Agressivo);
        Assert.False(Luta.LerModo("voar", out _));
        Assert.False(Luta.LerEstilo(null, out _));

        // Tr.Forcada is static, so it is put back in finally and the test runs in the "estatico"
        // collection.
        var antes = Tr.Forcada;
        try
        {
            // Every id saved and every name shown, in any language, reads back as itself.
            foreach (Tr.Lingua l in Enum.GetValues<Tr.Lingua>())
            {
                Tr.Forcada = l;
                foreach (ModoLuta x in Enum.GetValues<ModoLuta>())
                {
                    Assert.True(Luta.LerModo(Luta.NaTela(x), out m) && m == x, l + " " + x);
                    Assert.True(Luta.LerModo(Luta.Nome(x), out m) && m == x);
                }
                foreach (EstiloLuta x in Enum.GetValues<EstiloLuta>())
                {
                    Assert.True(Luta.LerEstilo(Luta.NaTela(x), out e) && e == x, l + " " + x);
                    Assert.True(Luta.LerEstilo(Luta.Nome(x), out e) && e == x);
                }
            }
        }
        finally
        {
            Tr.Forcada = antes;
        }

        // The English words /bot accepts become words Luta reads.
        foreach (string w in new[] { "calm", "passive", "peaceful", "protect", "guard", "defend", "hunt" })
        {
            Assert.True(Luta.LerModo(ComandosIngles.Normalizar(new[] { "bot", "mode", w })[2], out _), w);
        }
        foreach (string w in new[] { "aggressive", "balanced", "defensive" })
        {
            Assert.True(Luta.LerEstilo(ComandosIngles.Normalizar(new[] { "bot", "style", w })[2], out _), w);
        }
    }

    /// <summary>
    /// Tranquilo targets only an aggressor, at any distance. Proteger targets a non-animal up to 10
    /// inclusive. Caçar targets animals up to 30 inclusive.
    /// </summary>
    [Theory]
    [InlineData(ModoLuta.Tranquilo, 1f, false, false, false)]
    [InlineData(ModoLuta.Tranquilo, 100f, true, true, true)]
    [InlineData(ModoLuta.Proteger, 10f, false, false, true)]
    [InlineData(ModoLuta.Proteger, 10.5f, false, false, false)]
    [InlineData(ModoLuta.Proteger, 1f, true, false, false)]
    [InlineData(ModoLuta.Cacar, 30f, true, false, true)]
    [InlineData(ModoLuta.Cacar, 30.5f, false, false, false)]
    public void AlvoPorModoEDistancia(ModoLuta modo, float dist, bool animal, bool agressor, bool alvo)
    {
        Assert.Equal(alvo, Luta.EhAlvo(modo, dist, animal, agressor));
    }

    [Fact]
    public void ColeiraPassaDoRaioDeAlvo()
    {
        foreach (ModoLuta m in Enum.GetValues<ModoLuta>())
        {
            // At the leash distance no mode still has a target, so the bot is never held past it
            // by a target.
            Assert.False(Luta.EhAlvo(m, Luta.Coleira(m), false, false), m.ToString());
        }
        Assert.True(Luta.Coleira(ModoLuta.Cacar) > Luta.Coleira(ModoLuta.Proteger));
    }

    [Fact]
    public void CautelaComHisterese()
    {
        // Hysteresis: 0.3 makes the bot cautious, while 0.5 neither starts nor ends caution, and
        // 0.7 ends it.
        Assert.True(Luta.Cauteloso(false, 0.3f));
        Assert.False(Luta.Cauteloso(false, 0.5f));
        Assert.True(Luta.Cauteloso(true, 0.5f));
        Assert.False(Luta.Cauteloso(true, 0.7f));
    }

    [Fact]
    public void JeitoPorEstiloECautela()
    {
        JeitoDeLutar ag = Luta.JeitoAgora(EstiloLuta.Agressivo, false);
        JeitoDeLutar eq = Luta.JeitoAgora(EstiloLuta.Equilibrado, false);
        JeitoDeLutar de = Luta.JeitoAgora(EstiloLuta.Defensivo, false);
        Assert.True(ag.ChanceBloquear < eq.ChanceBloquear && eq.ChanceBloquear < de.ChanceBloquear);
        Assert.True(ag.PausaEntreGolpes < eq.PausaEntreGolpes && eq.PausaEntreGolpes < de.PausaEntreGolpes);
        Assert.True(ag.ChanceGolpeForte > eq.ChanceGolpeForte && eq.ChanceGolpeForte > de.ChanceGolpeForte);
        Assert.True(de.SoContraAtaca);
        Assert.False(eq.SoContraAtaca || ag.SoContraAtaca);
        foreach (EstiloLuta s in Enum.GetValues<EstiloLuta>())
        {
            JeitoDeLutar normal = Luta.JeitoAgora(s, false), cauto = Luta.JeitoAgora(s, true);
            // Caution always blocks more and never lowers the health at which to retreat.
            Assert.True(cauto.ChanceBloquear > normal.ChanceBloquear, s.ToString());
            Assert.True(cauto.VidaPraRecuar >= normal.VidaPraRecuar, s.ToString());
        }
    }
}

public class StaminaBotTests
{
    [Fact]
    public void GastaEsperaEEnche()
    {
        var s = new StaminaBot { Atual = 50f, Max = 50f, Regen = 10f, Atraso = 1f, MultTempo = 0f };
        // Using more than is left stops at 0.
        s.Usar(60f);
        Assert.Equal(0f, s.Atual);
        Assert.False(s.Tem());
        s.Passar(0.5f, 1f, true);
        s.Passar(0.5f, 1f, false);
        Assert.Equal(0f, s.Atual);
        s.Passar(1f, 1f, true);
        Assert.Equal(10f, s.Atual, 3);
        // The second argument multiplies the regen: 1 s at ×2 adds 20.
        s.Passar(1f, 2f, true);
        Assert.Equal(30f, s.Atual, 3);
        s.Usar(5f);
        // Using stamina restarts the 1 s delay, so half a second later it is still 25.
        s.Passar(0.5f, 1f, true);
        Assert.Equal(25f, s.Atual, 3);
        s.Passar(10f, 1f, true);
        Assert.Equal(50f, s.Atual);
        Assert.True(s.Tem(49.9f));
        // Tem is strict: at 50, asking for 50 is false.
        Assert.False(s.Tem(50f));
        s.Max = 20f;
        // Lowering Max cuts the current value down, even on a pass that doesn't refill.
        s.Passar(0.1f, 1f, false);
        Assert.Equal(20f, s.Atual);
    }

    [Fact]
    public void EnchendoAceleraComMultTempo()
    {
        var s = new StaminaBot { Atual = 0f, Max = 100f, Regen = 10f, Atraso = 0f, MultTempo = 1f };
        // With MultTempo 1, refilling speeds up over time: the first second adds 20, the next 30.
        s.Passar(1f, 1f, true);
        Assert.Equal(20f, s.Atual, 3);
        s.Passar(1f, 1f, true);
        Assert.Equal(50f, s.Atual, 3);
    }
}

public class PesoReduzidoTests
{
    [Fact]
    public void FatorELinhasDeBaixo()
    {
        // The factor is 1 minus the percentage, clamped to 0..1; 30 gives 0.7, and a NaN gives 1.
        Assert.Equal(0.7f, PesoReduzido.Fator(30f), 4);
        Assert.Equal(0f, PesoReduzido.Fator(150f));
        Assert.Equal(1f, PesoReduzido.Fator(-5f));
        Assert.Equal(1f, PesoReduzido.Fator(float.NaN));
        // Only the bottom 2 of 5 rows (rows 3 and 4) count; row 5 is out of range, and 0 rows
        // means none.
        Assert.True(PesoReduzido.LinhaReduzida(4, 5, 2));
        Assert.True(PesoReduzido.LinhaReduzida(3, 5, 2));
        Assert.False(PesoReduzido.LinhaReduzida(2, 5, 2));
        Assert.False(PesoReduzido.LinhaReduzida(5, 5, 2));
        Assert.False(PesoReduzido.LinhaReduzida(4, 5, 0));
    }
}

[Collection("estatico")]
public class PainelLayoutTests
{
    [Fact]
    public void CaixasDeCadaEspacoVoltamAEle()
    {
        int caixas = 0;
        foreach (Espaco e in Enum.GetValues<Espaco>())
        {
            var p = PainelLayout.Posicoes(e);
            Assert.NotEmpty(p);
            caixas += p.Length;
            for (int i = 0; i < p.Length; i++)
            {
                Assert.Equal(e, PainelLayout.EspacoEm(p[i].x, p[i].y));
                if (i > 0)
                {
                    // Positions are listed row by row, left to right within a row.
                    Assert.True(p[i].y > p[i - 1].y || p[i].y == p[i - 1].y && p[i].x > p[i - 1].x, e.ToString());
                }
            }
        }
        int naGrade = 0;
        for (int x = -1; x < 12; x++)
        {
            for (int y = -1; y < 12; y++)
            {
                Espaco e = PainelLayout.EspacoEm(x, y);
                naGrade += Array.IndexOf(PainelLayout.Posicoes(e), (x, y)) >= 0 ? 1 : 0;
            }
        }
        // Scanning the -1..11 grid finds each listed box exactly once, so no box lies outside it
        // and none belongs to two slots.
        Assert.Equal(caixas, naGrade);
    }

    [Fact]
    public void VestirERotulos()
    {
        var vestir = new[] { Espaco.Capacete, Espaco.Peito, Espaco.Pernas, Espaco.Capa, Espaco.Amuleto, Espaco.Arma, Espaco.Escudo, Espaco.Utilitario };
        var antes = Tr.Forcada;
        try
        {
            Tr.Forcada = Tr.Lingua.Pt;
            foreach (Espaco e in Enum.GetValues<Espaco>())
            {
                Assert.Equal(Array.IndexOf(vestir, e) >= 0, PainelLayout.EhDeVestir(e));
                // Every slot but Nenhum has a translated label.
                Assert.True(e == Espaco.Nenhum ? PainelLayout.Rotulo(e) == "" : Tr.TemTraducao(PainelLayout.Rotulo(e)), e.ToString());
            }
            Tr.Forcada = Tr.Lingua.En;
            Assert.Equal("Chest", PainelLayout.Rotulo(Espaco.Peito));
        }
        finally
        {
            Tr.Forcada = antes;
        }
    }
}
