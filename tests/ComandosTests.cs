/*
 * Drives the companion mod end to end: each test sends chat commands and host verbs through Rodar
 * and checks the printed output, the bot's body and BotManager's state. The world, its folder and
 * the collected output (M, Pasta, Tudo) come from Jogo. Rodar takes several lines and runs them in
 * order, so "wait" and "go" steps give the bot simulated time and distance between commands. Some
 * tests rebuild the world with Mundo.Criar over the same folder to check what the next game reads
 * back.
 */
using System.IO;
using System.Linq;
using JarvisCompanion.Exemplo;
using UnityEngine;
using Xunit;

namespace JarvisCompanion.Tests
{
    /// <summary>The console jobs, played through the example's chat and host verbs.</summary>
    public class ComandosTests : Jogo
    {
        /// <summary>
        /// Expression-bodied, so BotManager.Corpo is read again on each use and follows the body
        /// into a rebuilt world.
        /// </summary>
        private BotBody Bot => BotManager.Corpo;

        [Fact]
        public void CarregaComConfiguracaoPatchesMoldeEComando()
        {
            // The load is expected to report 64 patches with none failing, and the config file
            // under BepInEx/config must already hold DistanciaParaBuscar = 40.
            Assert.Contains("Patches aplicados: 64, com falha: 0.", Tudo);
            Assert.Contains("Molde do bot registrado na rede.", Tudo);
            Assert.NotNull(ZNetScene.instance.GetPrefab(BotPrefab.Hash));
            Assert.Contains("DistanciaParaBuscar = 40", File.ReadAllText(Path.Combine(Pasta, "BepInEx", "config", "fab.jarvis.companion.cfg")));
            Assert.Contains("==== Comandos do bot (1/3) ====", Rodar("/bot help"));
        }

        [Fact]
        public void ChamarFazAparecerCumprimentarEResmungar()
        {
            Rodar("/bot");
            // Steps the loop up to 250 times, stopping once a "[balloon]" line (printed by
            // Chat.SetNpcText) appears, so the greeting is awaited without fixing a frame count.
            for (int i = 0; i < 250 && !Tudo.Contains("[balloon]"); i++) StandInLoop.Step(Mundo.Passo);
            // The grumble is checked as a playing AudioSource whose clip is named "resmungo",
            // anywhere among the bot's children.
            Assert.Contains(Bot.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip.name == "resmungo");
            string saida = Tudo;
            Assert.Contains("Bot de Ragnar apareceu em", saida);
            Assert.Contains("[balloon]", saida);
            Assert.True(Dist(Bot, M.Jogador) < 4f);
            // A second call with the bot already present only answers; no second body is summoned.
            Assert.Contains("Já tô aqui, Ragnar!", Rodar("/bot"));
        }

        [Fact]
        public void SemJogadorOuSemBotAvisa()
        {
            // Unity's Object.Destroy takes effect at the end of the frame, so the "wait 0.1"
            // before "/bot" lets the player actually be gone.
            Object.Destroy(M.Jogador.gameObject);
            Assert.Contains("Você precisa estar dentro do jogo", Rodar("wait 0.1", "/bot"));
            // A fresh world with no bot called yet: orders that need the bot say it isn't nearby.
            M = Mundo.Criar(Pasta);
            Assert.Contains("Seu bot não está aqui perto", Rodar("/bot ficar"));
        }

        [Fact]
        public void FicarSeguirECasa()
        {
            // The player walks off with "go 30 0" while the bot was told to stay, so the bot must
            // still be below x 5 afterwards.
            Rodar("/bot", "wait 3", "/bot ficar", "go 30 0", "wait 10");
            Vector3 ficou = Bot.transform.position;
            Assert.True(ficou.x < 5f);
            Rodar("/bot seguir", "wait 15");
            Assert.True(Dist(Bot, M.Jogador) < 6f);
            // A workbench spawned at 32 3 becomes home; after the player goes to 80 0, the bot is
            // expected within 20 of BotManager.Casa rather than at the player's side.
            Assert.Contains("Casa marcada nesta bancada", Rodar("spawn piece_workbench 32 3", "/bot casa"));
            Rodar("go 80 0", "wait 15");
            Assert.True(Vector3.Distance(Bot.transform.position, BotManager.Casa.Value) < 20f);
        }

        [Fact]
        public void DistanciaDeSeguirMuda()
        {
            // The near setting is measured first; the far setting must leave the bot more than 2
            // units farther from the player than that.
            Rodar("/bot", "wait 3", "/bot perto", "go 20 0", "wait 10");
            Assert.Equal("perto", BotManager.Distancia);
            float perto = Dist(Bot, M.Jogador);
            Rodar("/bot longe", "go 40 0", "wait 10");
            Assert.Equal("longe", BotManager.Distancia);
            Assert.True(Dist(Bot, M.Jogador) > perto + 2f);
            Assert.Contains("O bot voltou pra distância normal.", Rodar("/bot normal"));
        }

        [Fact]
        public void HabilidadesStatusEDiario()
        {
            string saida = Rodar("/bot", "wait 3", "/bot treinar", "wait 40", "/bot habilidades", "/bot status", "/bot diario");
            Assert.Contains("$skill_unarmed:", saida);
            Assert.Contains("Árvores derrubadas: 0", saida);
            Assert.Contains("Diário do bot (dia 1):", saida);
        }

        [Fact]
        public void AjudaPalavrasEmInglesEIdioma()
        {
            // English words (mode hunt, style defensive) map to the same enums as the Portuguese
            // ones; a world made with lingua "English" also answers in English.
            Assert.Contains("(3/3)", Rodar("/bot help 3"));
            Rodar("/bot", "wait 3", "/bot mode hunt", "/bot style defensive");
            Assert.Equal(Core.ModoLuta.Cacar, BotManager.Modo);
            Assert.Equal(Core.EstiloLuta.Defensivo, BotManager.Estilo);
            M = Mundo.Criar(Pasta, lingua: "English");
            Assert.Contains("Bot mode: hunt", Rodar("/bot mode hunt"));
        }

        [Fact]
        public void TreinoEPose()
        {
            Rodar("/bot", "wait 3");
            Assert.Contains("Treino: você 0 x 0 bot (até 10)", Rodar("/bot treinar"));
            // "[center]" comes from MessageHud.ShowMessage with MessageType.Center; after 60 s the
            // bot has reached 10, training is over and the player's health is full again.
            Assert.Matches(@"\[center\] Treino: você 0 x 10 bot", Rodar("wait 60"));
            Assert.False(TreinoBot.Ativo);
            Assert.Equal(M.Jogador.GetMaxHealth(), M.Jogador.GetHealth());
            Assert.Contains("O bot vai posar do seu lado", Rodar("/bot pose"));
        }

        [Fact]
        public void MusicaTocaPulaEPara()
        {
            Rodar("/bot", "wait 3");
            Assert.Contains("Música: tocando silencio.wav (4 s).", Rodar("/bot toca musica", "wait 2"));
            Assert.True(MusicaBot.Tocando);
            Assert.Contains("Música: troca (pedida)", Rodar("/bot proxima", "wait 1"));
            Assert.Contains("Música parada.", Rodar("/bot para musica"));
            Assert.False(MusicaBot.Tocando);
        }

        [Fact]
        public void SalvaECarregaOBotNoProximoJogo()
        {
            // Hunt mode, training skills and 7 wood are set up so each can be checked after M.Fim
            // ends the game and writes the backup.
            Rodar("/bot", "wait 3", "/bot modo caçar", "/bot treinar", "wait 40");
            Bot.MochilaInv.AddItem(Item("Wood", 7));
            M.Fim();
            string backup = Path.Combine(Pasta, "BepInEx", "config", "JarvisCompanion", "backups", "Ragnar_1001.txt");
            string salvo = File.ReadAllText(backup);

            M = Mundo.Criar(Pasta);
            Rodar("wait 5");
            Assert.NotNull(Bot);
            Assert.Equal(Core.ModoLuta.Cacar, BotManager.Modo);
            Assert.Equal(7, Bot.MochilaInv.GetAllItems().Where(i => i.m_shared.m_name == "$item_wood").Sum(i => i.m_stack));
            Assert.Contains("$skill_unarmed:", Rodar("/bot habilidades"));

            // A saved backpack that doesn't read (bad base64) or doesn't load (cut short): the next save keeps the
            // character's data and the backup as they were.
            string ficha = Path.Combine(Pasta, "characters", "Ragnar.txt");
            foreach (string ruim in new[] { "%%", "AAAA" })
            {
                string linha = "JarvisCompanion.inventario\t" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ruim));
                // Replaces only the line starting with the inventory key and leaves the character
                // file's other lines untouched, then runs one full load and save on it.
                File.WriteAllLines(ficha, File.ReadAllLines(ficha).Select(l => l.StartsWith("JarvisCompanion.inventario\t") ? linha : l));
                M = Mundo.Criar(Pasta);
                Rodar("wait 5");
                M.Fim();
                Assert.Equal(salvo, File.ReadAllText(backup));
                Assert.Contains(linha, File.ReadAllLines(ficha));
            }
        }
    }
}
