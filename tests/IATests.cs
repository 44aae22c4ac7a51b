using Xunit;

namespace JarvisCompanion.Tests
{
    /// <summary>The AI job against the Gemini stand-in, started by the example's "gemini" verb on a free loopback port.</summary>
    public class IATests : Jogo
    {
        private const string Chave = "AIzaSyJarvisStandIn0123456789abcdefghij";

        [Fact]
        public void ChaveTestadaPerguntaComMemoEAcaoEErros()
        {
            string saida = Rodar("gemini " + Chave, "clip " + Chave, "/bot ia", "/bot", "wait 3");
            Assert.Contains("Testando a chave...", saida);
            Assert.Contains("Tudo certo!", saida);
            Assert.Equal(Chave, Plugin.ChaveIA.Value);

            saida = Rodar("/bot lembra de ficar aqui", "wait 1");
            Assert.Contains("[balloon] (gemini-3.5-flash-lite) Você disse: lembra de ficar aqui\n", saida);
            Assert.Contains("(fiz: /bot ficar)", saida);
            Assert.DoesNotContain("[balloon] MEMO", saida);
            Assert.Equal("lembra de ficar aqui", BotManager.Estado.Extras["ia_memorias"]);
            Assert.True(BotManager.PontoFixo.HasValue);

            Assert.Contains("Essa chave não funcionou", Rodar("/bot ia AIzaSyOutraChave9876543210zyxwvutsrqpo", "wait 3"));
            Assert.Contains("Sem internet", Rodar("gemini off", "/bot oi", "wait 1"));
        }
    }
}
