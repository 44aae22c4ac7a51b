using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace JarvisCompanion.Tests
{
    /// <summary>The world's events the bot reacts to (rain, a biome, a rare find, a boss, a raid) and its home life (roof in rain,
    /// fire at night, chairs), played through the example's host verbs and prefabs.</summary>
    public class EventosTests : Jogo
    {
        private BotBody Bot => BotManager.Corpo;

        // The bot says these lines for those sections (the falas file, as a player edits it).
        private void Falas(string texto)
        {
            File.WriteAllText(Path.Combine(Pasta, "BepInEx", "config", "JarvisCompanion.falas.txt"), texto);
            Rodar("wait 6");
        }

        // Plays a second at a time until the condition holds, for at most that many seconds.
        private bool Ate(Func<bool> condicao, int segundos)
        {
            for (int i = 0; i < segundos && !condicao(); i++) Rodar("wait 1");
            return condicao();
        }

        private bool Perto(float x, float z, float raio) => Vector3.Distance(Bot.transform.position, new Vector3(x, 0f, z)) < raio;

        [Fact]
        public void ReageAChuvaAoBiomaAoAchadoEAoChefe()
        {
            Rodar("/bot", "wait 8");
            Falas("[chuva]\nchuva!\n[bioma_Swamp]\npântano!\n[coisa_boa]\nachei {item}!\n[perigo_chefe]\ncuidado, {bicho}!\n[chefe_morto]\nchefe morto!\n");
            Plugin.Dicas.Value = false;   // the biome's own line, not its once-per-save hint
            Plugin.CuidarDoDono.Value = false;   // no care line in the quiet moment each reaction waits for
            Rodar("wait 15", "weather rain", "wait 15", "biome Swamp", "wait 25", "spawn Ruby 1 -2", "wait 20", "spawn Eikthyr 20 0", "wait 2", "kill Eikthyr", "wait 1");
            foreach (string fala in new[] { "chuva!", "pântano!", "achei $item_ruby!", "cuidado, $enemy_eikthyr!", "chefe morto!" })
                Assert.Contains("[balloon] " + fala, Tudo);
            Assert.Contains("(chefes: 1)", Rodar("/bot status"));
        }

        [Fact]
        public void EmCasaSeAbrigaDaChuvaFicaNoFogoDeNoiteESentaNaCadeira()
        {
            Rodar("/bot", "spawn piece_workbench 0 8", "spawn wood_roof 0 8", "spawn fire_pit -8 8", "go 1 6", "wait 8");
            Falas("[papo_sentado]\npapo!\n");
            Rodar("/bot casa", "weather rain", "wait 30");
            Assert.True(Perto(0f, 8f, 4f));                               // under the 8 x 8 m roof, and it stays there
            Rodar("wait 20");
            Assert.True(Perto(0f, 8f, 4f));
            Rodar("weather clear", "wait 250");                           // night falls
            Assert.True(Ate(() => Perto(-8f, 8f, 3f), 60));             // by the fire
            Rodar("spawn piece_chair 6 8");
            Assert.True(Ate(() => Bot.GetComponent<CompanionAI>().Sentado, 60));
            // The owner sits down: the bot takes a chair beside and chats.
            Rodar("/bot seguir", "spawn piece_chair 8 10", "go 9 7", "look piece_chair", "key E");
            Assert.True(M.Jogador.IsAttached());
            Assert.True(Ate(() => Tudo.Contains("[balloon] papo!"), 40));
        }

        [Fact]
        public void DefendeABaseDoAtaqueEAvisaQuandoAcaba()
        {
            Rodar("/bot", "spawn Club 1 -3", "spawn ArmorLeatherChest 0 -3", "spawn CookedMeat 2 -3", "spawn piece_workbench 0 6", "wait 8", "/bot casa", "/bot modo tranquilo");
            Falas("[ataque_base_casa]\nna base!\n[ataque_acabou]\nacabou!\n");
            Rodar("raid 20 20", "wait 30");
            Assert.Contains("[balloon] na base!", Tudo);
            Assert.DoesNotContain(Character.GetAllCharacters(), c => c.name.StartsWith("Greydwarf"));
            Assert.Contains("[balloon] acabou!", Rodar("raid off", "wait 1"));
        }
    }
}
