// The host's part on the game's screens: what they show (screen), the player's clicks on them (choose on the radial menu,
// drag on the inventory screen), the character-select screen (select) and another player's bot (other).
using System.Linq;
using TMPro;
using UnityEngine;

namespace JarvisCompanion.Exemplo
{
    public sealed partial class Mundo
    {
        private FejdStartup _escolha;
        private ZNetView _outro;

        private void Telas(string[] p, string resto)
        {
            switch (p[0])
            {
                case "screen": Tela(); break;
                case "choose": Hud.instance.m_radialMenu.Choose((int)Num(p, 1, 0f)); break;
                case "drag": Arrastar(p[1], (int)Num(p, 2, 0f), (int)Num(p, 3, 0f)); break;
                case "select": Escolha(resto == "off"); break;
                case "other": Outro(p, resto); break;
            }
            StandInLoop.Step(Passo);
        }

        /// <summary>What the screens show: each part of the HUD and of the open inventory screen with its texts and the items
        /// of its grids (* worn), the crosshair's hover text, the open wheel, the map's pins, the sounds playing and who emotes or crouches.</summary>
        private void Tela()
        {
            Partes("hud", Hud.instance.m_rootObject.transform);
            if (InventoryGui.IsVisible()) Partes("inventory", InventoryGui.instance.transform);
            GameObject olhado = Jogador.m_hovering;
            string dica = olhado ? olhado.GetComponentInParent<Character>()?.GetHoverText() ?? olhado.GetComponentInParent<Container>()?.GetHoverText() : null;
            if (dica != null) Escrever("hover", dica);
            if (Hud.InRadial()) Escrever("radial", string.Join(" | ", Hud.instance.m_radialMenu.Elements.Select((e, i) => i + " " + e.Name)));
            foreach (Minimap.PinData pino in Object.FindAnyObjectByType<Minimap>().m_pins)
                Escrever("map", $"{pino.m_name} ({pino.m_pos.x:0.#}, {pino.m_pos.z:0.#})");
            foreach (AudioSource som in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
                if (som.isPlaying) Escrever("sound", som.clip.name + " from " + (som.GetComponentInParent<Character>()?.GetHoverName() ?? som.transform.root.name));
            Jeitos();
        }

        private static void Partes(string tela, Transform raiz)
        {
            foreach (Transform parte in raiz)
            {
                if (!parte.gameObject.activeSelf) continue;
                var o = parte.GetComponentsInChildren<TMP_Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text) && !t.GetComponentInParent<InventoryGrid>())
                    .Select(t => t.text).ToList();
                foreach (InventoryGrid g in parte.GetComponentsInChildren<InventoryGrid>())
                    foreach (InventoryElement c in g.m_elements.Where(c => c && c.m_used))
                    {
                        int i = g.m_elements.IndexOf(c);
                        o.Add($"{c.m_tooltip.m_topic}{(c.m_equiped.enabled ? "*" : "")} {c.m_amount.text} @{i % g.m_width},{i / g.m_width}".Replace("  ", " "));
                    }
                if (o.Count == 0) o.Add(parte.GetComponentInChildren<InventoryGrid>() ? "empty" : parte.Cast<Transform>().Count(f => f.gameObject.activeSelf) + " shown");
                Escrever(tela, parte.name + ": " + string.Join(" | ", o));
            }
        }

        private static void Escrever(string tela, string texto) => System.Console.Out.WriteLine($"[{tela}] " + texto.Replace("\n", " / "));

        /// <summary>The player's drag on the inventory screen: an item of the player's grid picked up and dropped on cell x,y
        /// of the grid the mod put beside the chest's (the bot's equipment panel).</summary>
        private void Arrastar(string item, int x, int y)
        {
            InventoryGui gui = InventoryGui.instance;
            InventoryGrid de = gui.m_playerGrid;
            InventoryGrid para = gui.GetComponentsInChildren<InventoryGrid>().FirstOrDefault(g => g != de && g != gui.m_containerGrid);
            ItemDrop.ItemData dado = Jogador.GetInventory().GetAllItems().Find(i => i.m_dropPrefab && i.m_dropPrefab.name == item);
            if (!para || dado == null) return;
            de.m_onSelected(de, dado, dado.m_gridPos, InventoryGrid.Modifier.Select);
            para.m_onSelected(para, para.m_inventory.GetItemAt(x, y), new Vector2i(x, y), InventoryGrid.Modifier.Select);
        }

        /// <summary>The character-select screen with this character as saved on its stage ("off": the preview cleared);
        /// prints who stands on the stage.</summary>
        private void Escolha(bool limpar)
        {
            if (!_escolha)
            {
                _escolha = new GameObject("FejdStartup").AddComponent<FejdStartup>();
                _escolha.transform.position = new Vector3(0f, 0f, 1000f);
                _escolha.m_playerPrefab = _prefabs["Player"];
            }
            if (limpar) _escolha.ClearCharacterPreview();
            else
            {
                Jogador.Save();
                var perfil = new PlayerProfile();
                perfil.SavePlayerData(Jogador);
                _escolha.SetupCharacterPreview(perfil);
            }
            StandInLoop.Step(Passo);
            var palco = GameObject.StandInAll.Where(g => !g.transform.parent && g != _escolha.gameObject && Vector3.Distance(g.transform.position, _escolha.transform.position) < 5f);
            Escrever("select", string.Join(" | ", palco.Select(g => $"{g.name} ({g.transform.position.x:0.#}, {g.transform.position.z:0.#})").DefaultIfEmpty("nobody")));
        }

        /// <summary>"other <name> <x> <z>": the bot of another player (id 2002, on another machine) stands there, its ZDO owned by
        /// that machine and holding what that machine's mod wrote; "other say <text>": that bot talks, the balloon coming over RPC.</summary>
        private void Outro(string[] p, string resto)
        {
            long maquina = ZRoutedRpc.instance.m_id + 1;
            if (p[1] == "say")
            {
                _outro.HandleRoutedRPC(maquina, "JarvisCompanion_Falar", resto.Substring(4), 6f, true);
                return;
            }
            _outro = Object.Instantiate(ZNetScene.instance.GetPrefab("JarvisCompanion"), new Vector3(Num(p, 2, 0f), 0f, Num(p, 3, 0f)), Quaternion.identity)
                .GetComponent<ZNetView>();
            ZDO zdo = _outro.GetZDO();
            zdo.SetOwner(maquina);
            zdo.Set(BotBody.ChaveDono, 2002L);
            zdo.Set(BotBody.ChaveNomeDono, p[1]);
            zdo.Set(ZDOVars.s_overrideHoverName, p[1]);
        }
    }
}
