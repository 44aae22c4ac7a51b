/*
 * Adds a radial command wheel for the companion to the game's HUD wheel, with a main page and
 * sub-pages whose options send `bot` chat commands. `Abrir` makes sure the wheel's shared
 * `RadialData` is loaded. If the HUD has its own config, it opens the wheel with that config while
 * `Abrindo` is set, and the `InitRadialConfig` prefix swaps in `Principal`. Each time a page is
 * shown, `RodaBotGrupo.InitRadialConfig` calls `Elementos`. That builds group elements for
 * sub-pages and emote elements whose click runs `Executar`. Option lists and icons are produced by
 * delegates at display time, so labels and sprites reflect the current config and loaded prefabs.
 */
using System;
using System.Collections.Generic;
using Valheim.UI;
using JarvisCompanion.Core;

namespace JarvisCompanion
{
    /// <summary>Roda de comandos do jogo, com as opções do robô.</summary>
    internal static class RodaBot
    {
        private static RodaBotGrupo _principal;

        public static RodaBotGrupo Principal
        {
            get
            {
                // The Unity bool test is false both for null and for a destroyed ScriptableObject,
                // so in either case the whole menu tree is built again.
                if (!_principal) _principal = CriarPrincipal();
                return _principal;
            }
        }

        /// <summary>Ligado enquanto a roda do jogo é aberta com a config dele, para que o
        /// patch de OpenRadialConfig troque o conteúdo pelas opções do robô.</summary>
        public static bool Abrindo;

        public static void Abrir()
        {
            Hud hud = Hud.instance;
            // A missing Hud gives a null wheel, and the next check turns that into a warning and
            // an early return.
            RadialBase roda = hud ? hud.m_radialMenu : null;

            // Carrega os dados da roda aqui se ainda faltarem.
            if (roda != null && RadialData.SO == null) CarregarDadosDaRoda(hud);

            if (roda == null || RadialData.SO == null)
            {
                Plugin.Log.LogWarning("Roda de comandos: a roda do jogo não está pronta.");
                return;
            }

            roda.CanOpen = true;

            // With the game's own config, the wheel goes through its normal open path and the
            // prefix below replaces the content. Without one, the bot's page is passed directly.
            if (hud.m_config != null)
            {
                // The flag is cleared in `finally`, so it can't stay set if `Open` throws or the
                // prefix never runs. Otherwise a later normal wheel open would be hijacked.
                Abrindo = true;
                try
                {
                    roda.Open(hud.m_config, null);
                }
                finally
                {
                    Abrindo = false;
                }
            }
            else
            {
                roda.Open(Principal, null);
            }

            // `Open` can return without activating the wheel, so the result is checked here rather
            // than assumed.
            if (!roda.Active)
                Plugin.Log.LogWarning("Roda de comandos: o jogo não deixou abrir agora.");
        }

        /// <summary>Inicializa a RadialData com o primeiro RadialDataInitializer que tiver
        /// dados: primeiro os do Hud, depois qualquer um carregado.</summary>
        private static void CarregarDadosDaRoda(Hud hud)
        {
            // `true` includes inactive children, so an initializer on a disabled HUD object still
            // counts. The first one that has a data object wins and stops the search.
            foreach (RadialDataInitializer rdi in hud.GetComponentsInChildren<RadialDataInitializer>(true))
            {
                if (rdi._dataObject == null) continue;
                RadialData.Init(rdi._dataObject);
                return;
            }
            // Falls back to every loaded instance, including ones not under the HUD. If none has
            // data, nothing is initialised and `Abrir` logs that the wheel isn't ready.
            foreach (RadialDataInitializer rdi in UnityEngine.Resources.FindObjectsOfTypeAll<RadialDataInitializer>())
            {
                if (rdi._dataObject == null) continue;
                RadialData.Init(rdi._dataObject);
                return;
            }
        }

        /// <summary>
        /// `RodaBotGrupo` is a ScriptableObject, so it is made with `CreateInstance`. The name,
        /// icon and options are stored as given, and the delegates are only invoked later when the
        /// page is displayed.
        /// </summary>
        private static RodaBotGrupo Grupo(string nome, Func<UnityEngine.Sprite> icone, Func<List<Opcao>> opcoes)
        {
            RodaBotGrupo g = UnityEngine.ScriptableObject.CreateInstance<RodaBotGrupo>();
            g.Nome = nome;
            g.IconeFunc = icone;
            g.OpcoesFunc = opcoes;
            return g;
        }

        private static RodaBotGrupo CriarPrincipal()
        {
            // The sub-pages are created once here and shared by the root's options. Their option
            // lists are new lists on every call, so the collect label picks "stop" or "start" from
            // `ColetaLigada` at the moment the page opens.
            RodaBotGrupo barco = Grupo(Tr.T("Barco"), () => IconePeca("Karve"), () => new List<Opcao>
            {
                new Opcao { Nome = Tr.T("Subir no barco"), Comando = "barco", Icone = () => IconePeca("Karve") },
                new Opcao { Nome = Tr.T("Descer do barco"), Comando = "sair", Icone = () => IconePeca("Raft") }
            });
            RodaBotGrupo trabalho = Grupo(Tr.T("Trabalho"), () => IconeItem("PickaxeAntler"), () => new List<Opcao>
            {
                new Opcao { Nome = Tr.T("Guardar nos baús"), Comando = "guardar", Icone = () => IconePeca("piece_chest") },
                new Opcao { Nome = Tr.T("Marcar/desmarcar baú (olhando)"), Comando = "bau", Icone = () => IconePeca("piece_chest_wood") },
                new Opcao { Nome = Plugin.ColetaLigada.Value ? Tr.T("Parar de coletar") : Tr.T("Coletar do chão"), Comando = "coletar", Icone = () => IconeItem("Wood") },
                new Opcao { Nome = Tr.T("Consertar"), Comando = "consertar", Icone = () => IconeItem("Hammer") },
                new Opcao { Nome = Tr.T("Parar o trabalho"), Comando = "paratrabalho", Icone = () => IconeItem("AxeStone") }
            });
            RodaBotGrupo luta = Grupo(Tr.T("Luta"), () => IconeItem("SwordBronze"), () => new List<Opcao>
            {
                new Opcao { Nome = Tr.T("Modo tranquilo (só se defende)"), Comando = "modo tranquilo", Icone = () => IconeItem("ShieldWood") },
                new Opcao { Nome = Tr.T("Modo proteger (te protege)"), Comando = "modo proteger", Icone = () => IconeItem("ShieldBronzeBuckler") },
                new Opcao { Nome = Tr.T("Modo caçar (ataca tudo)"), Comando = "modo cacar", Icone = () => IconeItem("Bow") },
                new Opcao { Nome = Tr.T("Estilo agressivo"), Comando = "estilo agressivo", Icone = () => IconeItem("AxeBronze") },
                new Opcao { Nome = Tr.T("Estilo equilibrado"), Comando = "estilo equilibrado", Icone = () => IconeItem("SwordBronze") },
                new Opcao { Nome = Tr.T("Estilo defensivo"), Comando = "estilo defensivo", Icone = () => IconeItem("ShieldBanded") }
            });
            // The `??` fallbacks use the plain Tankard icon when the alternative item prefab isn't
            // found.
            RodaBotGrupo musica = Grupo(Tr.T("Música"), () => IconeItem("Tankard"), () => new List<Opcao>
            {
                new Opcao { Nome = Tr.T("Tocar música"), Comando = "toca musica", Icone = () => IconeItem("Tankard") },
                new Opcao { Nome = Tr.T("Próxima música"), Comando = "proxima", Icone = () => IconeItem("TankardAnniversary") ?? IconeItem("Tankard") },
                new Opcao { Nome = Tr.T("Parar música"), Comando = "para musica", Icone = () => IconeItem("TankardOdin") ?? IconeItem("Tankard") }
            });
            RodaBotGrupo jeito = Grupo(Tr.T("Jeito"), () => IconeItem("Feathers") ?? IconeItem("HelmetBronze"), () => new List<Opcao>
            {
                new Opcao { Nome = Tr.T("Pose pra foto"), Comando = "pose", Icone = () => IconeItem("Feathers") ?? IconeItem("HelmetBronze") },
                new Opcao { Nome = Tr.T("Treinar luta"), Comando = "treinar", Icone = () => IconeItem("SwordIron") ?? IconeItem("SwordBronze") },
                new Opcao { Nome = Tr.T("Puxar/soltar carroça"), Comando = "carroca", Icone = () => IconePeca("Cart") },
                new Opcao { Nome = Tr.T("Seguir colado"), Comando = "perto", Icone = () => IconeItem("ArmorLeatherChest") },
                new Opcao { Nome = Tr.T("Seguir de longe"), Comando = "longe", Icone = () => IconeItem("Bow") },
                new Opcao { Nome = Tr.T("Distância normal"), Comando = "normal", Icone = () => IconeItem("HelmetBronze") },
                new Opcao { Nome = "Status",           Comando = "status",           Icone = () => IconeItem("Coins") },
                new Opcao { Nome = Tr.T("Diário do dia"), Comando = "diario", Icone = () => IconeItem("Raspberry") }
            });

            // The root's options are assigned after creation. Its five group entries point at the
            // sub-page objects made above, and each becomes a `GroupElement` that opens that page.
            RodaBotGrupo raiz = Grupo("Bot", () => IconeItem("HelmetBronze"), null);
            raiz.OpcoesFunc = () => new List<Opcao>
            {
                new Opcao { Nome = Tr.T("Seguir"), Comando = "seguir", Icone = () => IconeItem("HelmetBronze") },
                new Opcao { Nome = Tr.T("Ficar aqui"), Comando = "ficar", Icone = () => IconeItem("ShieldWood") },
                new Opcao { Nome = Tr.T("Cuidar da casa"), Comando = "casa", Icone = () => IconePeca("piece_workbench") },
                new Opcao { Nome = Tr.T("Barco"), Grupo = barco },
                new Opcao { Nome = Tr.T("Trabalho"), Grupo = trabalho },
                new Opcao { Nome = Tr.T("Luta"), Grupo = luta },
                new Opcao { Nome = Tr.T("Música"), Grupo = musica },
                new Opcao { Nome = Tr.T("Jeito"), Grupo = jeito },
            };
            return raiz;
        }

        /// <summary>
        /// An option is either an action (`Comando`, sent as `bot &lt;Comando&gt;`) or a sub-page
        /// (`Grupo`). `Elementos` checks `Grupo` first, so if both are set the sub-page wins.
        /// </summary>
        internal class Opcao
        {
            public string Nome;
            public string Comando;
            public Func<UnityEngine.Sprite> Icone;
            /// <summary>Quando vira um submenu, em vez de uma ação.</summary>
            public RodaBotGrupo Grupo;
        }

        /// <summary>Monta os elementos da roda para uma página.</summary>
        public static List<RadialMenuElement> Elementos(RodaBotGrupo pagina, RadialBase roda)
        {
            // This depends on `RadialData.SO` already being initialised, which `Abrir` arranges
            // before opening. Element templates are cloned from it, one per option, in list order.
            List<RadialMenuElement> elementos = new List<RadialMenuElement>();
            foreach (Opcao op in pagina.OpcoesFunc())
            {
                if (op.Grupo != null)
                {
                    GroupElement g = UnityEngine.Object.Instantiate(RadialData.SO.GroupElement);
                    g.Init(op.Grupo, pagina, roda);
                    elementos.Add(g);
                    continue;
                }

                EmoteElement e = UnityEngine.Object.Instantiate(RadialData.SO.EmoteElement);
                Opcao opcao = op;
                e.Name = opcao.Nome;
                // The handler captures this iteration's option. Returning true from
                // `CloseOnInteract` closes the wheel after the command is sent.
                e.Interact  = () => { Executar(opcao); return true; };
                e.CloseOnInteract = () => true;
                UnityEngine.Sprite icone = null;
                // Any exception from an icon delegate is swallowed and treated as no icon, so one
                // broken lookup can't stop the page from building.
                try { icone = opcao.Icone?.Invoke(); } catch { }
                if (e.m_icon != null)
                {
                    e.m_icon.sprite = icone;
                    // The icon image is hidden when there is no sprite, instead of showing an
                    // empty image.
                    e.m_icon.gameObject.SetActive(icone != null);
                }
                elementos.Add(e);
            }
            return elementos;
        }

        private static void Executar(Opcao op)
        {
            // Prefers the console terminal and falls back to chat. For example, the option "Modo
            // caçar" runs `bot modo cacar`. If neither terminal exists, nothing is sent or shown.
            Terminal terminal = Console.instance ?? (Terminal)Chat.instance;
            if (terminal == null) return;
            terminal.TryRunCommand("bot " + op.Comando, true, true);
            // Confirmação local na tela.
            Player me = Player.m_localPlayer;
            if (me != null)
                me.Message(MessageHud.MessageType.TopLeft, "Bot: " + op.Nome, 0, null);
            Plugin.Log.LogInfo("Roda de comandos: /bot " + op.Comando + ".");
        }

        public static UnityEngine.Sprite IconeItem(string nome)
        {
            // Returns null at any step that fails: no ObjectDB yet, unknown prefab name, no
            // `ItemDrop`, or no item data. Callers use `??` or hide the image in that case.
            UnityEngine.GameObject prefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(nome) : null;
            ItemDrop item = prefab ? prefab.GetComponent<ItemDrop>() : null;
            return item != null && item.m_itemData != null ? item.m_itemData.GetIcon() : null;
        }

        public static UnityEngine.Sprite IconePeca(string nome)
        {
            // Building pieces are looked up as network prefabs in `ZNetScene` rather than
            // ObjectDB. The result is null when the scene, the prefab or its `Piece` component is
            // missing.
            UnityEngine.GameObject prefab = ZNetScene.instance ? ZNetScene.instance.GetPrefab(nome) : null;
            Piece peca = prefab ? prefab.GetComponent<Piece>() : null;
            return peca ? peca.m_icon : null;
        }
    }

    [HarmonyLib.HarmonyPatch(typeof(OpenRadialConfig), nameof(OpenRadialConfig.InitRadialConfig))]
    internal static class OpenRadialConfig_InitRadialConfig_Bot
    {
        private static bool Prefix(RadialBase radial)
        {
            // When the flag is off, the original method runs and the game's own wheel opens
            // unchanged.
            if (!RodaBot.Abrindo) return true;
            // The flag is cleared before reopening, so the nested `Open` call below isn't
            // intercepted again.
            RodaBot.Abrindo = false;
            radial.OnInteractionDelay = delay => PlayerController.SetTakeInputDelay(delay);
            radial.ShouldAnimateIn = true;
            // Returning false skips the original initialisation. The wheel now shows the bot's
            // main page with the input delay and intro animation set above.
            radial.Open(RodaBot.Principal, null);
            return false;
        }
    }

    /// <summary>Uma página da roda: nome, ícone e as opções, lidos na hora.</summary>
    internal class RodaBotGrupo : UnityEngine.ScriptableObject, Valheim.UI.IRadialConfig
    {
        public string Nome = "Bot";
        public Func<UnityEngine.Sprite> IconeFunc;
        public Func<List<RodaBot.Opcao>> OpcoesFunc;

        public string LocalizedName => Nome;
        public UnityEngine.Sprite Sprite
        {
            // Errors from the icon delegate give no sprite instead of an exception in the wheel
            // UI.
            get { try { return IconeFunc?.Invoke(); } catch { return null; } }
        }
        public void InitRadialConfig(Valheim.UI.RadialBase radial)
        {
            // Called each time this page is shown, so the elements are rebuilt from fresh option
            // lists.
            radial.ConstructRadial(RodaBot.Elementos(this, radial));
        }
    }
}
