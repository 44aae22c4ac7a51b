/*
 * Tests that drive the companion bot's screens through chat and host verbs and then check game
 * state, the accumulated output in Tudo, or the "screen" dump. Each test first summons the bot
 * with "/bot" and waits three seconds before acting. Rodar runs its verbs in order and returns the
 * text they produced, so later asserts read only that call's output. The scenarios cover the
 * backpack and equipment panel, the HUD bar and map pin, character select, the command wheel,
 * chest markers and a second player's bot.
 */
using System.Linq;
using JarvisCompanion.Core;
using UnityEngine;
using Xunit;

namespace JarvisCompanion.Tests
{
    /// <summary>The screen jobs (backpack and panel, HUD bar and map pin, character select, wheel, chest markers, other
    /// players' bots), played through the example's chat and host verbs.</summary>
    public class TelasTests : Jogo
    {
        /// <summary>
        /// Shortcut to the current bot body, read again on every use.
        /// </summary>
        private BotBody Bot => BotManager.Corpo;

        [Fact]
        public void UsarAbreMochilaEPainelQueVesteERecusa()
        {
            Rodar("/bot", "wait 3", "give HelmetLeather", "give Wood 5", "look Ragnar", "key E");
            Assert.Equal(Bot.Mochila, InventoryGui.instance.m_currentContainer);
            Assert.Contains("Painel de equipamento do bot criado.", Tudo);
            Rodar("drag HelmetLeather 0 0", "wait 0.1");
            Assert.True(Bot.Inventario.GetItemAt(0, 0).m_equipped);
            Assert.Equal(Bot.Inventario.GetItemAt(0, 0), Bot.Humanoid.m_helmetItem);
            // The wood goes into the panel's second cell, which the bot refuses.
            Assert.Contains("[center] Isso não vai no espaço \"Peitoral\"", Rodar("drag Wood 0 1"));
            // The refused wood stays with the player as one stack of 5.
            Assert.Equal(5, M.Jogador.GetInventory().GetAllItems().Single().m_stack);
            Assert.Contains("JarvisCompanion_PainelEquipamento: Equipamento | $item_helmet_leather* @0,0", Rodar("screen"));
            Assert.DoesNotContain("[inventory]", Rodar("key Escape", "screen"));

            // Panel and backpack full of clubs out of their boxes: put back, no two share a box.
            Bot.Inventario.m_inventory.Clear();
            for (int i = 0; i < 25; i++)
            {
                ItemDrop.ItemData porrete = Item("Club");
                // Positions run from (0,0) to (4,4), so the 25 clubs fill a 5 by 5 grid of cells.
                porrete.m_gridPos = new Vector2i(i % 5, i / 5);
                Bot.Inventario.m_inventory.Add(porrete);
            }
            while (Bot.MochilaInv.HaveEmptySlot()) Bot.MochilaInv.AddItem(Item("Club"));
            Rodar("wait 2");
            // After the wait, no two items in the bot's inventory may share a grid position.
            Assert.DoesNotContain(Bot.Inventario.GetAllItems().GroupBy(i => i.m_gridPos), g => g.Count() > 1);
        }

        [Fact]
        public void BarraDoHudEPinoNoMapa()
        {
            string tela = Rodar("/bot", "wait 3", "screen");
            Assert.Contains("[hud] JarvisCompanion_BarraDoBot: Ragnar | 25/25", tela);
            Assert.Contains("[map] Ragnar (bot) (0.7, -2)", tela);
            Bot.Humanoid.SetHealth(9.5f);
            Bot.Status.Stamina.Usar(25f);
            // A health of 9.5 is shown as 10 in the bar text.
            Assert.Contains("Ragnar | 10/25", Rodar("wait 0.1", "screen"));
            // The second rect named "Barra" must end at half width, checked to one decimal place.
            Assert.Equal(0.5f, Hud.instance.GetComponentsInChildren<RectTransform>().Where(r => r.name == "Barra").ElementAt(1).anchorMax.x, 1);
            // After "/bot ficar" the player walks away, and the pin reads "esperando" at the bot's
            // old spot.
            Assert.Contains("[map] Ragnar (bot esperando) (0.7, -2)", Rodar("/bot ficar", "go 300 0", "wait 3", "screen"));
        }

        [Fact]
        public void TelaDePersonagemPoeOBotAoLado()
        {
            Rodar("/bot", "wait 3");
            // The piece count after Split minus one gives the number of "Player(Clone)" entries,
            // here the player and the bot.
            Assert.Equal(2, Rodar("select").Split("Player(Clone)").Length - 1);
            Assert.Contains("[select] nobody", Rodar("select off"));
        }

        [Fact]
        public void TeclaUAbreARodaEEscolherExecuta()
        {
            Rodar("/bot", "wait 3", "key U");
            Assert.Equal("Seguir", Hud.instance.m_radialMenu.Elements[0].Name);
            string saida = Rodar("choose 5", "choose 2");
            Assert.Contains("Roda de comandos: /bot modo cacar.", saida);
            Assert.Equal(ModoLuta.Cacar, BotManager.Estado.Modo);
            Assert.False(Hud.InRadial());
        }

        [Fact]
        public void MarcaSobreOBauMarcado()
        {
            string tela = Rodar("/bot", "wait 3", "spawn piece_chest_wood 0 4", "look piece_chest_wood", "/bot bau", "wait 2", "screen");
            Assert.Contains("[hud] JarvisCompanion_MarcasDeBau: 1 shown", tela);
            // Walking 40 units away leaves no marker shown.
            Assert.Contains("JarvisCompanion_MarcasDeBau: 0 shown", Rodar("go 40 0", "wait 2", "screen"));
        }

        [Fact]
        public void BotDeOutroJogadorFalaPorRpcEDizDeQuemE()
        {
            string saida = Rodar("/bot", "wait 3", "other Bjorn 3 3", "look Bjorn", "screen", "other say Olá!", "key E");
            // Single throws unless there is exactly one other bot.
            BotBody outro = BotBody.Todos.Single(b => b != Bot);
            Assert.Contains("[map] Ragnar (bot)", saida);
            Assert.Contains("[map] Bjorn (bot) (3, 3)", saida);
            Assert.Contains("[hover] Bjorn / <color=#aaaaaa>Bot de Bjorn</color>", saida);
            Assert.Contains("[balloon] Olá!", saida);
            Assert.Contains(outro.GetComponentsInChildren<AudioSource>(), a => a.isPlaying);
            Assert.Contains("[center] Esse é o bot de Bjorn.", saida);
            // With this setting off, no balloon appears for another player's bot.
            Plugin.BaloesDosOutros.Value = false;
            Assert.DoesNotContain("[balloon]", Rodar("other say De novo"));
        }
    }
}
