using UnityEngine;
using Xunit;

namespace JarvisCompanion.Tests
{
    /// <summary>The bot's manners (settings section Jeito) through the example's chat emotes, keys and tame verb.</summary>
    public class JeitoTests : Jogo
    {
        [Fact]
        public void ImitaOEmoteDoDono()
        {
            Rodar("/bot", "wait 8", "/point", "wait 3");
            Assert.Contains("[pose] Ragnar (bot): point", Rodar("screen"));
            Assert.DoesNotContain("(bot): point", Rodar("go 3 0", "wait 3", "screen"));
        }

        [Fact]
        public void AgachaComODonoEEsperaOGolpeDele()
        {
            Rodar("/bot", "spawn Club 1 -3", "wait 6", "/bot modo caçar", "key LeftControl");
            Character g = M.Criar("Greydwarf", new Vector3(20f, 0f, 0f)).GetComponent<Character>();
            Assert.Contains("[pose] Ragnar (bot): crouching", Rodar("wait 6", "screen"));
            Assert.Equal(g.GetMaxHealth(), g.GetHealth());
            Rodar("key Mouse0", "wait 10");
            Assert.True(g.GetHealth() < g.GetMaxHealth());
        }

        [Fact]
        public void FazCarinhoNoBichoDomadoENuncaOCaca()
        {
            Character boar = M.Criar("Boar", new Vector3(6f, 0f, 6f)).GetComponent<Character>();
            string saida = Rodar("tame Boar", "/bot", "/bot modo caçar", "wait 70");
            Assert.Matches("Carinho pro nosso amigo|Quem é o bichinho", saida);
            Assert.Equal(boar.GetMaxHealth(), boar.GetHealth());
        }
    }
}
