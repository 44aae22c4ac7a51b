using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace JarvisCompanion.Tests
{
    /// <summary>The world jobs (combat, gathering, chests, repair, boat and cart, work key, downed, care, portals),
    /// played through the example's chat, host verbs and spawned prefabs.</summary>
    public class MundoTests : Jogo
    {
        private BotBody Bot => BotManager.Corpo;
        private CompanionAI Ia => Bot.GetComponent<CompanionAI>();

        private T Por<T>(string prefab, float x, float z) => M.Criar(prefab, new Vector3(x, 0f, z)).GetComponent<T>();

        // Into the bot's backpack, as the owner puts it there.
        private ItemDrop.ItemData NaMochila(string item, int n = 1)
        {
            ItemDrop.ItemData dado = Item(item, n);
            Bot.MochilaInv.AddItem(dado);
            return dado;
        }

        private int Quantos(Inventory inv, string item) => inv.GetAllItems().Where(i => i.m_dropPrefab.name == item).Sum(i => i.m_stack);

        private void Chamar(params string[] itens)
        {
            Rodar("/bot", "wait 3");
            foreach (string i in itens) NaMochila(i);
            Rodar("wait 2");
        }

        [Fact]
        public void ProtegendoBateNoMonstroPertoDoDono()
        {
            Chamar("Club");
            Assert.Contains("Não conheço o modo \"xyz\"", Rodar("/bot modo xyz"));
            Character g = Por<Character>("Greydwarf", 6f, 6f);
            Rodar("/bot modo proteger", "/bot estilo agressivo", "wait 15");
            Assert.True(g.IsDead());
            Assert.Equal(Core.EstiloLuta.Agressivo, BotManager.Estilo);
            Assert.Contains("Bichos derrotados: 1", Rodar("/bot status"));
        }

        [Fact]
        public void TranquiloSoRevidaDepoisDoGolpe()
        {
            Chamar("Club", "ArmorLeatherChest");
            Character g = Por<Character>("Greydwarf", 4f, -6f);
            g.GetBaseAI().m_viewRange = 0f;
            Rodar("/bot modo tranquilo", "wait 6");
            Assert.Equal(g.GetMaxHealth(), g.GetHealth());
            g.GetBaseAI().m_viewRange = 15f;
            Rodar("wait 15");
            Assert.True(g.IsDead());
        }

        [Fact]
        public void CacandoPegaOBichoMasNuncaODomadoNemODono()
        {
            Chamar();   // with bare hands
            Character bravo = Por<Character>("Boar", 12f, 0f), manso = Por<Character>("Boar", -12f, 0f);
            manso.SetTamed(true);
            Rodar("/bot modo caçar", "wait 20");
            Assert.True(bravo.IsDead());
            Assert.Contains("Bichos derrotados: 1", Rodar("/bot status"));
            Assert.Equal(manso.GetMaxHealth(), manso.GetHealth());
            Assert.Equal(M.Jogador.GetMaxHealth(), M.Jogador.GetHealth());
        }

        [Fact]
        public void ColetarLigaEDesligaEPegaAtePeso()
        {
            Chamar();
            Assert.Contains("Coleta desligada", Rodar("/bot coletar", "spawn Stone 1 -3", "wait 4"));
            Assert.Equal(0, Bot.MochilaInv.NrOfItems());
            Plugin.PesoBase.Value = 3f;
            Rodar("wait 2", "/bot coletar", "spawn Stone 0 -3", "wait 8");
            Assert.Equal(1, Quantos(Bot.MochilaInv, "Stone"));
            Assert.Single(ItemDrop.s_instances);
        }

        [Fact]
        public void BauMarcaDesmarcaEGuardaAMochila()
        {
            Chamar();
            NaMochila("Wood", 10);
            Container bau = Por<Container>("piece_chest_wood", 3f, 3f);
            Assert.Contains("Baú marcado pro bot (1 neste mundo)", Rodar("look piece_chest_wood", "/bot bau"));
            Assert.Contains("Baú desmarcado (0 baú(s)", Rodar("/bot bau"));
            Rodar("/bot bau", "/bot guardar", "wait 8");
            Assert.Equal(0, Bot.MochilaInv.NrOfItems());
            Assert.Equal(10, Quantos(bau.GetInventory(), "Wood"));
        }

        [Fact]
        public void BausComItemGuardaNoBauQueJaTemOItem()
        {
            Chamar();
            Por<Container>("piece_chest_wood", 3f, 3f);
            Container outro = Por<Container>("piece_chest_wood", -4f, 4f);
            Rodar("look piece_chest_wood", "/bot bau");
            outro.GetInventory().AddItem(Item("Stone"));
            Plugin.GuardarEm.Value = Plugin.OndeGuardar.BausComItem;
            NaMochila("Stone", 5);
            NaMochila("Wood", 5);
            Rodar("/bot guardar", "wait 12");
            Assert.Equal(6, Quantos(outro.GetInventory(), "Stone"));
            Assert.Equal(0, Bot.MochilaInv.NrOfItems());
        }

        [Fact]
        public void ConsertaNaBancada()
        {
            Chamar();
            ItemDrop.ItemData machado = NaMochila("AxeStone");
            machado.m_durability = 10f;
            Assert.Contains("Não achei bancada", Rodar("/bot consertar"));
            Rodar("spawn piece_workbench -3 3", "/bot consertar", "wait 8");
            Assert.Equal(machado.GetMaxDurability(), machado.m_durability);
            Assert.Contains("Bot consertou 1 peça(s).", Tudo);
        }

        [Fact]
        public void BarcoECarroca()
        {
            Chamar();
            Por<Ship>("Karve", 10f, -10f);
            Rodar("/bot barco", "wait 3");
            Assert.True(Ia.Sentado);
            Assert.Contains("Terra firme!", Rodar("/bot sair", "wait 1"));
            Assert.False(Ia.Sentado);
            Vagon carroca = Por<Vagon>("Cart", 4f, 4f);
            Rodar("/bot carroca", "wait 6");
            Assert.True(carroca.IsAttached(Bot.Humanoid));
            Rodar("go 30 0", "wait 10");
            Assert.True(carroca.transform.position.x > 20f);
            Assert.Contains("Soltei a carroça.", Rodar("/bot solta"));
            Assert.False(carroca.IsAttached());
        }

        [Fact]
        public void TeclaJCortaComOMelhorMachadoEPegaAMadeira()
        {
            Chamar("AxeStone", "PickaxeAntler");
            Rodar("spawn Beech 6 0", "look Beech", "key J", "wait 25");
            Assert.Contains("Bot vai cortar Beech(Clone) com $item_axe_stone", Tudo);
            Assert.Contains("Árvores derrubadas: 1", Rodar("/bot status"));
            Assert.Equal(3, Quantos(Bot.MochilaInv, "Wood"));
        }

        [Fact]
        public void JNoNadaOuBotParaParam()
        {
            Chamar("PickaxeAntler");
            Rodar("spawn Rock -5 0", "look Rock", "key J", "wait 1");
            Assert.True(Ia.Trabalhando);
            Assert.Contains("Bot parou de trabalhar.", Rodar("look nothing", "key J"));
            Assert.False(Ia.Trabalhando);
            Rodar("look Rock", "key J", "wait 1");
            Assert.Contains("Bot parou de trabalhar.", Rodar("/bot para"));
            Assert.False(Ia.Trabalhando);
        }

        [Fact]
        public void CaiEmVezDeMorrerERevive()
        {
            Chamar();
            Rodar("/bot ficar", "go -30 0", "spawn Troll 4 -2", "wait 4");
            Assert.True(Bot.Caido);
            Assert.False(Bot.Humanoid.IsDead());
            Assert.Contains("Bot caiu.", Tudo);
            Assert.Contains("Segure pra reviver", Bot.Humanoid.GetHoverText());
            Assert.Contains("Bot foi revivido.", Rodar("kill Troll", "go -3 -2", "look JarvisCompanion", "key E 9"));
            Assert.False(Bot.Caido);
            Plugin.TempoCaido.Value = 2f;
            Assert.Contains("Bot levantou sozinho.", Rodar("kill JarvisCompanion", "wait 3"));
            Assert.Contains("Vezes que caiu: 2", Rodar("/bot status"));
        }

        [Fact]
        public void VesteComeEAArmaduraSeguraOGolpe()
        {
            Chamar("ArmorLeatherChest", "CookedMeat");
            Assert.Contains("Comi $item_boar_meat_cooked.", Tudo);
            Assert.Equal(55f, Bot.Humanoid.GetMaxHealth());
            float vida = Bot.Humanoid.GetHealth();
            Bot.Humanoid.Damage(new HitData { m_damage = { m_blunt = 10f } });
            Assert.Equal(vida - 4f, Bot.Humanoid.GetHealth(), 3);
            float stamina = Bot.Status.Stamina.Atual;
            Rodar("go 40 0", "wait 2");
            Assert.True(Bot.Status.Stamina.Atual < stamina);
            Rodar("wait 20");
            Assert.Equal(Bot.Status.Stamina.Max, Bot.Status.Stamina.Atual);
        }

        [Fact]
        public void DaHidromelProDonoFerido()
        {
            Chamar("MeadHealthMinor");
            M.Jogador.Damage(new HitData { m_damage = { m_blunt = 20f } });
            Assert.Contains("Bot deu $item_mead_hp_minor pro dono (vida baixa).", Rodar("wait 1"));
            Assert.Equal(0, Quantos(Bot.MochilaInv, "MeadHealthMinor") + Quantos(Bot.Inventario, "MeadHealthMinor"));
            Rodar("wait 10");
            Assert.Equal(M.Jogador.GetMaxHealth(), M.Jogador.GetHealth());
        }

        [Fact]
        public void AvisaDoPerigoComAFalaDoArquivo()
        {
            Chamar();
            string falas = Path.Combine(Pasta, "BepInEx", "config", "JarvisCompanion.falas.txt");
            Assert.Contains("[perigo]", File.ReadAllText(falas));
            File.WriteAllText(falas, "[perigo]\nCuidado com o {bicho}, {dono}!\n");
            Rodar("wait 6", "spawn Troll 20 0", "wait 2");
            Assert.Contains("[balloon] Cuidado com o $enemy_troll, Ragnar!", Tudo);
        }

        [Fact]
        public void PortalEEntradaDeMasmorraTrazemOBot()
        {
            Chamar();
            Rodar("spawn portal_wood 5 5", "spawn portal_wood 200 0", "go 5 5", "wait 4");
            Assert.Contains("Bot passou pelo portal junto com o dono.", Tudo);
            Assert.True(Dist(Bot, M.Jogador) < 6f);
            Rodar("spawn Crypt 205 5", "look Crypt", "key E", "wait 4");
            Assert.Contains("Bot passou pela porta junto com o dono.", Tudo);
            Assert.True(Bot.transform.position.y > 4000f);
        }

        [Fact]
        public void AbrePortaNoCaminho()
        {
            Chamar();
            Door porta = Por<Door>("wood_door", 0f, 5f);
            Rodar("/bot ficar", "go 0 12", "/bot seguir", "wait 6");
            Assert.NotEqual(0, porta.GetComponent<ZNetView>().GetZDO().GetInt(ZDOVars.s_state));
            Assert.True(Dist(Bot, M.Jogador) < 6f);
        }
    }
}
