// The host's part over the stand-ins: BepInEx loading the plug-in, the game's world (ZNet, ZNetScene with the prefabs the
// mod looks up, the local Player, chat and HUD), the frame loop and the player's input. Tests reuse it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;

namespace JarvisCompanion.Exemplo
{
    public sealed partial class Mundo
    {
        public const float Passo = 0.02f;
        public Player Jogador { get; private set; }
        public string Pasta { get; }
        private GameObject _guarda;
        private ServidorGemini _gemini;
        private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        private Mundo(string pasta) => Pasta = pasta;

        /// <summary>A new world (everything from before is destroyed) with the character `nome` loaded from `pasta`.</summary>
        public static Mundo Criar(string pasta, string nome = "Ragnar", long id = 1001, string lingua = "Portuguese_Brazilian")
        {
            StandInLoop.Reset();
            var m = new Mundo(pasta);
            Paths.ConfigPath = Path.Combine(pasta, "BepInEx", "config");
            Directory.CreateDirectory(Paths.ConfigPath);
            Player.s_characterFolder = Path.Combine(pasta, "characters");
            PlayerPrefs.SetString("language", lingua);

            // BepInEx: the plug-in's object, so its Awake binds the settings and applies the patches.
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();

            // The game: ground, network, prefabs, the scene whose Awake the mod patches, the HUD and chat.
            Objeto("terreno", "terrain", new Vector3(0f, -0.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(4000f, 1f, 4000f);
            new GameObject("ZNet").AddComponent<ZNet>();
            ZNet.m_world = new World { m_uid = 424242 };
            m._guarda = new GameObject("prefabs");
            m._guarda.SetActive(false);
            m.CriarPrefabs();
            var db = new GameObject("ObjectDB").AddComponent<ObjectDB>();
            foreach (GameObject p in m._prefabs.Values)
                if (p.GetComponent<ItemDrop>()) db.m_items.Add(p);
            db.m_recipes.AddRange(m._receitas);
            var cena = new GameObject("_NetScene");
            cena.SetActive(false);
            cena.AddComponent<ZNetScene>().m_prefabs.AddRange(m._prefabs.Values);
            cena.SetActive(true);
            foreach (Type t in new[] { typeof(EnvMan), typeof(ZoneSystem), typeof(RandEventSystem), typeof(Pathfinding), typeof(MessageHud), typeof(Chat) })
                new GameObject(t.Name).AddComponent(t);
            // The screens on one canvas: the HUD (its radial menu), the inventory screen, the map, the enemy bars.
            var tela = new GameObject("GUI", typeof(RectTransform), typeof(Canvas)).GetComponent<RectTransform>();
            tela.sizeDelta = new Vector2(1920f, 1080f);
            foreach (Type t in new[] { typeof(Hud), typeof(InventoryGui), typeof(Minimap), typeof(EnemyHud) })
                new GameObject(t.Name, typeof(RectTransform), t).transform.SetParent(tela, false);
            new GameObject("GameCamera", typeof(Camera), typeof(GameCamera));

            // The local player, spawned from the Player prefab with the character's saved data.
            Player jogador = UnityEngine.Object.Instantiate(m._prefabs["Player"], Vector3.zero, Quaternion.identity).GetComponent<Player>();
            jogador.SetPlayerID(id, nome);
            jogador.SetLocalPlayer();
            jogador.Load();
            jogador.OnSpawned(false);
            m.Jogador = jogador;
            GameCamera.instance.transform.SetParent(jogador.m_eye, false);   // the camera looks from the player's eye
            StandInLoop.Step(Passo);
            return m;
        }

        /// <summary>One input line: "/..." typed into the chat, a host verb, or a "#" comment.</summary>
        public void Linha(string linha)
        {
            linha = linha.Trim();
            if (linha.Length == 0 || linha.StartsWith("#")) return;
            if (linha.StartsWith("/"))
            {
                System.Console.Out.WriteLine("> " + linha);
                Chat.instance.TryRunCommand(linha.Substring(1));
                StandInLoop.Step(Passo);
                return;
            }
            string[] p = linha.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string resto = linha.Substring(p[0].Length).Trim();
            switch (p[0].ToLowerInvariant())
            {
                case "wait": StandInLoop.Run(Num(p, 1, 1f), Passo); break;
                case "key": Tecla((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true), Num(p, 2, 0f)); break;
                case "go": Jogador.transform.position = new Vector3(Num(p, 1, 0f), 0f, Num(p, 2, 0f)); StandInLoop.Step(Passo); break;
                case "look": Olhar(resto); break;
                case "spawn": Criar(p[1], new Vector3(Num(p, 2, 0f), 0f, Num(p, 3, 0f))); StandInLoop.Step(Passo); break;
                case "give": Dar(p[1], (int)Num(p, 2, 1f)); break;
                case "clip": GUIUtility.systemCopyBuffer = resto; break;
                case "screen": case "choose": case "drag": case "select": case "other": Telas(p, resto); break;
                case "gemini": Gemini(resto); break;
                case "kill": Matar(resto); break;
                case "weather": case "biome": case "raid": Evento(p); break;
                case "tame": Domar(resto); break;
                default: System.Console.Out.WriteLine("? " + linha); break;
            }
        }

        /// <summary>"gemini <key>": the Gemini stand-in starts with that key on a free loopback port and GEMINI_HOST points at it;
        /// "gemini off": it stops (GEMINI_HOST still points there, so requests find no server).</summary>
        private void Gemini(string chave)
        {
            _gemini?.Dispose();
            _gemini = chave == "off" ? null : new ServidorGemini(chave);
            if (_gemini != null) Environment.SetEnvironmentVariable(ServidorGemini.Variavel, _gemini.Endereco);
        }

        /// <summary>End of input: the game saves the character.</summary>
        public void Fim() => Jogador.Save();

        public void Tecla(KeyCode tecla, float segundos)
        {
            Input.SetKey(tecla, true);
            StandInLoop.Run(Math.Max(segundos, Passo), Passo);
            Input.SetKey(tecla, false);
            StandInLoop.Step(Passo);
        }

        /// <summary>The prefab spawned there; a piece counts as built by the player.</summary>
        public GameObject Criar(string prefab, Vector3 pos)
        {
            GameObject g = UnityEngine.Object.Instantiate(_prefabs[prefab], pos, Quaternion.identity);
            g.GetComponent<Piece>()?.SetCreator(Jogador.GetPlayerID());
            return g;
        }

        public void Dar(string item, int n)
        {
            var dado = _prefabs[item].GetComponent<ItemDrop>().m_itemData.Clone();
            dado.m_dropPrefab = _prefabs[item];
            dado.m_stack = n;
            Jogador.GetInventory().AddItem(dado);
        }

        /// <summary>The player turns to the nearest object of that name (or a character's shown name) and hovers it ("nothing" looks away).</summary>
        private void Olhar(string nome)
        {
            GameObject alvo = null;
            float melhor = float.MaxValue;
            foreach (GameObject g in UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None))
            {
                if (g.transform.parent != null || g == Jogador.gameObject || !(g.name + "|" + g.GetComponent<Character>()?.GetHoverName()).Split('|').Any(n => n.StartsWith(nome, StringComparison.OrdinalIgnoreCase))) continue;
                float d = Vector3.Distance(g.transform.position, Jogador.transform.position);
                if (d < melhor) { melhor = d; alvo = g; }
            }
            Jogador.m_hovering = alvo;
            if (alvo) Jogador.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(alvo.transform.position - Jogador.transform.position, Vector3.up) + Vector3.forward * 0.001f);
            Mirar(alvo);
            StandInLoop.Step(Passo);
        }

        private static float Num(string[] p, int i, float padrao) =>
            p.Length > i ? float.Parse(p[i], CultureInfo.InvariantCulture) : padrao;

        private static GameObject Objeto(string nome, string camada, Vector3 pos)
        {
            var g = new GameObject(nome);
            g.layer = LayerMask.NameToLayer(camada);
            g.transform.position = pos;
            return g;
        }

        // The prefabs the mod and a run look up, each under the inactive holder, its ZNetView first.
        private GameObject Prefab(string nome, string camada, params Type[] componentes)
        {
            var g = new GameObject(nome);
            g.transform.SetParent(_guarda.transform, false);
            g.layer = LayerMask.NameToLayer(camada);
            g.AddComponent<ZNetView>().m_persistent = nome != "Player";   // the world's pieces, trees, items and creatures stay saved
            foreach (Type t in componentes) g.AddComponent(t);
            _prefabs[nome] = g;
            return g;
        }

        private void CriarPrefabs()
        {
            GameObject player = Prefab("Player", "character", typeof(CapsuleCollider), typeof(Rigidbody), typeof(Player), typeof(PlayerController),
                typeof(Skills), typeof(ZSyncAnimation), typeof(VisEquipment));
            var visual = new GameObject("Visual");
            visual.transform.SetParent(player.transform, false);
            visual.AddComponent<Animator>();
            visual.AddComponent<CharacterAnimEvent>();
            var olho = new GameObject("EyePos");
            olho.transform.SetParent(player.transform, false);
            olho.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            player.GetComponent<Player>().m_eye = olho.transform;
            player.GetComponent<ZSyncAnimation>().m_animator = visual.GetComponent<Animator>();

            Prefab("piece_chest_wood", "piece", typeof(BoxCollider), typeof(Piece), typeof(Container)).GetComponent<Container>().m_name = "$piece_chestwood";
            Prefab("piece_workbench", "piece", typeof(BoxCollider), typeof(Piece), typeof(CraftingStation)).GetComponent<CraftingStation>().m_name = "$piece_workbench";

            Item("Wood", "$item_wood", ItemDrop.ItemData.ItemType.Material, 2f, 50);
            Item("Stone", "$item_stone", ItemDrop.ItemData.ItemType.Material, 2f, 50);
            Item("Resin", "$item_resin", ItemDrop.ItemData.ItemType.Material, 0.3f, 100);
            CriarCoisas();
            CriarCoisasDeEventos();
            Item("HelmetLeather", "$item_helmet_leather", ItemDrop.ItemData.ItemType.Helmet, 1f, 1).m_armor = 2f;
        }

        private ItemDrop.ItemData.SharedData Item(string nome, string nomeJogo, ItemDrop.ItemData.ItemType tipo, float peso, int pilha)
        {
            ItemDrop d = Prefab(nome, "item", typeof(SphereCollider), typeof(ItemDrop)).GetComponent<ItemDrop>();
            var s = d.m_itemData.m_shared;
            s.m_name = nomeJogo;
            s.m_itemType = tipo;
            s.m_weight = peso;
            s.m_maxStackSize = pilha;
            d.m_itemData.m_dropPrefab = d.gameObject;
            return s;
        }
    }
}
