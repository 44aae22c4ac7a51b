using System;
using System.Collections.Generic;
using BepInEx.Logging;
using HarmonyLib;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion
{
    /// <summary>
    /// Um personagem do jeito que o jogo falar: aparece, anda, toma pancada, xinga o lobo e morre.
    /// O resto - comida, armadura, munição, cama, tarefa - é o resto do mod, igualzinho no jogador.
    /// </summary>
    public class BotBody : MonoBehaviour, Interactable
    {
        /// <summary>O modelo de corpo passado ao VisEquipment.</summary>
        public const int Modelo = 0;

        /// <summary>O cabelo e a barba do bot.</summary>
        public const string Cabelo = "Hair3";
        public const string Barba  = "Beard3";

        public static readonly Vector3 CorCabelo = new Vector3(0.55f, 0.38f, 0.22f);
        public static readonly Vector3 CorPele   = Vector3.one;

        public static readonly List<BotBody>                         Todos          = new List<BotBody>();
        private static readonly HashSet<Character>                   s_personagens  = new HashSet<Character>();
        private static readonly HashSet<Container>                   s_mochilas     = new HashSet<Container>();
        private static readonly Dictionary<Inventory, BotBody>       s_porInventario = new Dictionary<Inventory, BotBody>();

        public static readonly int ChaveDono     = "JarvisCompanion_dono".GetStableHashCode();
        public static readonly int ChaveNomeDono = "JarvisCompanion_nomeDono".GetStableHashCode();
        public static readonly int ChaveCaido    = "JarvisCompanion_caido".GetStableHashCode();
        public static readonly int ChaveCaidoAte = "JarvisCompanion_caidoAte".GetStableHashCode();

        private const string RpcLevantar = "JarvisCompanion_Levantar";
        private const string RpcFalar    = "JarvisCompanion_Falar";

        // Qual bot está sendo reanimado agora (a barrinha e o tempo segurado)
        private static BotBody s_revivendo;
        private static float   s_progressoReviver;
        private static float   s_ultimoSegurar;

        public static bool MovendoDoPainel;              // durante um Drag&Drop dentro do painel

        // Os eventos de mexer no inventário do bot só perguntam uma vez, no fim do quadro
        private bool _revisarEquipamento;
        private bool _arrumandoMochila;                  // durante nossas próprias idas e voltas

        /// <summary>
        /// A foto de cada peça da mochila. O que aparecer na mochila e faltar
        /// nessa foto chegou agora e é candidato a ser vestido.
        /// </summary>
        private readonly HashSet<ItemDrop.ItemData> _fotoMochila = new HashSet<ItemDrop.ItemData>();
        private readonly List<ItemDrop.ItemData>    _novosNaMochila = new List<ItemDrop.ItemData>();

        /* ---------- referências ---------- */

        public ZNetView   NView     { get; private set; }
        public Humanoid   Humanoid  { get; private set; }
        public Container  Mochila   { get; private set; }
        public BotStatus  Status    { get; private set; }

        public Inventory  Inventario   => Humanoid ? Humanoid.m_inventory : null;
        public Inventory  MochilaInv   => Mochila  ? Mochila.GetInventory() : null;

        public long   DonoId    => NView && NView.IsValid() ? NView.GetZDO().GetLong(ChaveDono, 0L) : 0L;
        public string NomeDono  => NView && NView.IsValid() ? NView.GetZDO().GetString(ChaveNomeDono, "") : "";
        /// <summary>
        /// An owner id of 0 means no owner and never matches the local player.
        /// </summary>
        public bool   EhDoJogadorLocal => Player.m_localPlayer != null && DonoId != 0L && DonoId == Player.m_localPlayer.GetPlayerID();

        /// <summary>Segundos pra relógio do jeito que o jogo usa: 1:05.</summary>
        public static string Relogio(float segundos)
        {
            // Rounds up, so 64.2 s shows as 1:05. Negative input shows 0:00.
            int s = Mathf.CeilToInt(Mathf.Max(0f, segundos));
            return (s / 60) + ":" + (s % 60).ToString("00");
        }

        public bool   Caido     => NView && NView.IsValid() && NView.GetZDO().GetBool(ChaveCaido, false);
        /// <summary>
        /// False for characters that are not bots and for destroyed characters.
        /// </summary>
        public static bool EstaCaido(Character c) => c && c.GetComponent<BotBody>() is { } b && b.Caido;

        /// <summary>Quanto falta até o momento guardado como fim da queda.</summary>
        public float SegundosCaido
        {
            get
            {
                if (!Caido || ZNet.instance == null) return 0f;
                long ate = NView.GetZDO().GetLong(ChaveCaidoAte, 0L);
                // The stored end time is in ticks. For example, 30,000,000 ticks left is 3 s, and
                // a time already past gives 0.
                return Mathf.Max(0f, (ate - ZNet.instance.GetTime().Ticks) / (float)TimeSpan.TicksPerSecond);
            }
        }

        /// <summary>
        /// Quanto o jogador que olha já segurou o botão: 0–1. Passado meio segundo sem
        /// novo aviso de botão segurado, conta como solto.
        /// </summary>
        public float ProgressoReviver =>
            (s_revivendo == this && Time.time - s_ultimoSegurar < 0.5f)
                ? Mathf.Clamp01(s_progressoReviver / Mathf.Max(0.1f, Plugin.TempoReviver.Value))
                : 0f;

        /// <summary>A mochila está na tela deste jogador agora.</summary>
        public bool InventarioAberto =>
            Mochila != null && InventoryGui.instance != null &&
            InventoryGui.IsVisible() && InventoryGui.instance.m_currentContainer == Mochila;

        /// <summary>
        /// These sets are filled in Awake and emptied in OnDestroy, so a destroyed bot stops
        /// counting.
        /// </summary>
        public static bool EhBot(Character c)            => c != null && s_personagens.Contains(c);
        public static bool EhMochilaDeBot(Container c)   => c != null && s_mochilas.Contains(c);
        public static bool EhInventarioDeBot(Inventory i) => i != null && s_porInventario.ContainsKey(i);

        /// <summary>O humanoide cujo inventário é o painel de equipamento de um bot.</summary>
        public static bool EhPainel(Humanoid h) => h != null && EhInventarioDeBot(h.m_inventory);

        /// <summary>Antes de um item sair do painel do bot: tira do corpo e, se era utilitário extra, pede revisão.</summary>
        public static void AntesDeTirarDoPainel(Inventory de, ItemDrop.ItemData item)
        {
            if (de == null || item == null || !s_porInventario.TryGetValue(de, out var bot) || !bot.Humanoid) return;

            // Checked before unequipping, while the item is still on the body.
            bool extra = BotEquipamento.EhUtilitarioExtra(bot.Humanoid, item);
            // The item leaves the body before it leaves the panel. m_equipped is cleared even when
            // the game reports the item as not worn.
            if (bot.Humanoid.IsItemEquiped(item)) bot.Humanoid.UnequipItem(item, false);
            item.m_equipped = false;
            if (extra) bot._revisarEquipamento = true;
        }

        /// <summary>Antes de o painel do bot ser esvaziado: tira tudo do corpo.</summary>
        public static void AntesDeEsvaziarOPainel(Inventory de)
        {
            if (de == null || !s_porInventario.TryGetValue(de, out var bot) || !bot.Humanoid) return;

            // Every piece in the panel ends up marked as not worn before the panel is emptied.
            bot.Humanoid.UnequipAllItems();
            foreach (var it in de.GetAllItems()) it.m_equipped = false;
        }

        private void Awake()
        {
            NView      = GetComponent<ZNetView>();
            Humanoid   = GetComponent<Humanoid>();
            Mochila    = GetComponentInChildren<Container>(true);
            Status     = GetComponent<BotStatus>();

            transform.localScale = Vector3.one;          // bot é do tamanho de todo mundo

            Todos.Add(this);
            if (Humanoid) s_personagens.Add(Humanoid);

            if (Inventario != null)
            {
                Inventario.m_width  = PainelLayout.Largura; // cabe no painel de personagem
                Inventario.m_height = PainelLayout.Altura;
                Inventario.m_name   = Tr.T("Equipamento");
                // Lets the static hooks find the bot from an inventory. The entry is removed in
                // OnDestroy.
                s_porInventario[Inventario] = this;
            }

            if (Mochila)
            {
                s_mochilas.Add(Mochila);
            }

            if (NView && NView.GetZDO() != null)
            {
                NView.Register(RpcLevantar, RPC_Levantar);
                NView.Register<string, float, bool>(RpcFalar, RPC_Falar);
            }

            gameObject.AddComponent<MusicaDosOutros>();
        }

        private void Start()
        {
            // Only the owner applies the looks and listens to inventory changes. Other machines
            // never react to them.
            if (NView && NView.IsValid() && NView.IsOwner())
            {
                AplicarAparencia();
                if (Inventario != null) Inventario.m_onChanged += AoMudarPainel;
                if (MochilaInv != null) MochilaInv.m_onChanged += AoMudarMochila;
                // Items already in the backpack at start are in the snapshot, so they are not
                // treated as new arrivals.
                TirarFotoDaMochila();
                // Forces one full sync on the owner's first Update.
                _revisarEquipamento = true;
            }
        }

        private void TirarFotoDaMochila()
        {
            _fotoMochila.Clear();
            if (MochilaInv != null) _fotoMochila.UnionWith(MochilaInv.GetAllItems());
        }

        /// <summary>Vimos o que chegou na mochila agora - fica guardado pro Update do bot arrumar a vestimenta.</summary>
        private void AoMudarMochila()
        {
            var inv = MochilaInv;
            if (inv == null) return;

            // mudança feita por nós mesmos ou vinda do painel: nada novo chegou
            if (!_arrumandoMochila && !MovendoDoPainel)
                foreach (var it in inv.GetAllItems())
                    if (!_fotoMochila.Contains(it) && !_novosNaMochila.Contains(it))
                        _novosNaMochila.Add(it);

            // Refreshed after every change, including ours, so anything already seen never counts
            // as new later.
            TirarFotoDaMochila();
        }

        /// <summary>O que chegou na mochila vai pro corpo quando é vestível.</summary>
        private void VestirNovosDaMochila()
        {
            var inv = MochilaInv;
            if (inv == null || _novosNaMochila.Count == 0) return;

            // While the flag is set, changes made during dressing are not recorded as new
            // arrivals.
            _arrumandoMochila = true;
            try
            {
                foreach (var item in _novosNaMochila.ToArray())
                    BotEquipamento.TentarVestirDaMochila(Humanoid, inv, item);
            }
            finally
            {
                // Runs even when dressing throws, so a failing item is not retried every frame and
                // the snapshot matches the backpack again.
                _arrumandoMochila = false;
                _novosNaMochila.Clear();
                TirarFotoDaMochila();
            }
        }

        /// <summary>
        /// Mudanças no painel de personagem (Equipamento): o bot tira sozinho o item que saiu
        /// e confere, no fim do quadro uma vez, se o que entrou dá pra vestir.
        /// </summary>
        private void AoMudarPainel()
        {
            if (!Humanoid) return;
            BotEquipamento.DesvestirOQueSaiu(Humanoid);
            _revisarEquipamento = true;
        }

        /// <summary>
        /// Caído, o bot fica ajoelhado - o mesmo "kneel" do emote do jogo - até alguém reanimar.
        /// Roda em toda máquina, a partir do estado guardado na ZDO. O Animator é procurado
        /// sob demanda, até ser achado.
        /// </summary>
        private bool _ajoelhado;
        private Animator _animador;

        private void AtualizarAnimacaoCaido()
        {
            bool caido = Caido;
            // The Animator is touched only when the down state changes, not every frame.
            if (caido == _ajoelhado) return;
            if (_animador == null) _animador = GetComponentInChildren<Animator>();
            // _ajoelhado stays unchanged until the Animator exists, so the change is retried every
            // frame until then.
            if (_animador == null) return;
            _ajoelhado = caido;

            if (caido)
            {
                // um "emote_stop" pendente desfaria o "kneel" logo ao cair
                _animador.ResetTrigger("emote_stop");
                _animador.SetBool("emote_kneel", true);
            }
            else
            {
                _animador.SetBool("emote_kneel", false);
                // The trigger ends the kneel that was started when the bot went down.
                _animador.SetTrigger("emote_stop");
            }
        }

        private void Update()
        {
            AtualizarAnimacaoCaido();

            // The kneel above runs on every machine. Everything below runs only on the owner.
            if (!Humanoid || !NView || !NView.IsValid() || !NView.IsOwner()) return;

            // prioridade: o que acabou de chegar vestível na mochila entra na mão antes de qualquer outra arrumação
            if (_novosNaMochila.Count > 0)
            {
                try { VestirNovosDaMochila(); }
                catch (Exception e) { Plugin.Log.LogError("Erro ao vestir o que chegou na mochila: " + e); }
            }

            // The flag is cleared before syncing, so a throwing sync is not retried every frame.
            if (!_revisarEquipamento) return;
            _revisarEquipamento = false;

            try { BotEquipamento.Sincronizar(Humanoid); }
            catch (Exception e) { Plugin.Log.LogError("Erro ao vestir o bot: " + e); }
        }

        private void OnDestroy()
        {
            Todos.Remove(this);
            if (Humanoid)  s_personagens.Remove(Humanoid);
            if (Mochila)   s_mochilas.Remove(Mochila);
            if (Inventario != null) s_porInventario.Remove(Inventario);
            BotManager.AoDestruirCorpo(this);
        }

        private void AplicarAparencia()
        {
            var vis = Humanoid ? Humanoid.m_visEquipment : null;
            if (!vis) return;

            Humanoid.SetHair(Cabelo);
            Humanoid.SetBeard(Barba);
            vis.SetHairItem(Cabelo.GetStableHashCode());
            vis.SetBeardItem(Barba.GetStableHashCode());
            vis.SetModel(Modelo);
            vis.SetHairColor(CorCabelo);
            vis.SetSkinColor(CorPele);
        }

        /* ---------- balão de fala ---------- */

        /// <summary>Bot falando: o balão aparece na hora, e os outros jogadores também veem.</summary>
        public void Falar(string texto, float segundos = 6f, bool resmungar = true)
        {
            MostrarBalao(texto, segundos);
            if (resmungar) SonsBot.Tocar(transform);
            // The balloon shows locally right away. Only the owner broadcasts it to everyone.
            if (NView && NView.IsValid() && NView.IsOwner() && ZNet.instance != null && ZRoutedRpc.instance != null)
                NView.InvokeRPC(ZNetView.Everybody, RpcFalar, texto ?? "", segundos, resmungar);
        }

        private void MostrarBalao(string texto, float segundos)
        {
            if (Chat.instance != null)
                Chat.instance.SetNpcText(gameObject, Vector3.up * 2.2f, 20f, segundos, "", texto, false);
        }

        /// <summary>Os outros jogadores veem o balão e ouvem o resmungo, conforme a configuração de cada um.</summary>
        private void RPC_Falar(long remetente, string texto, float segundos, bool resmungar)
        {
            // The sender already showed its own balloon and played its own sound.
            if (ZRoutedRpc.instance != null && remetente == ZRoutedRpc.instance.m_id) return;  // quem falou já fez o seu

            // o dono do bot não aplica de novo o que chega pelo RPC
            if (EhDoJogadorLocal) return;

            if (Plugin.BaloesDosOutros.Value)   MostrarBalao(texto, segundos);
            if (resmungar && Plugin.ResmungoDosOutros.Value) SonsBot.Tocar(transform);
        }

        /// <summary>Qualquer jogador pode reanimar.</summary>
        private void RPC_Levantar(long remetente)
        {
            // A late or repeated request after the bot is already up is ignored because Caido is
            // false.
            if (!NView.IsOwner() || Status == null || !Caido) return;
            Status.Levantar(true);
        }

        /* ---------- Interactable ---------- */

        public string TextoHover()
        {
            string nome = Humanoid ? Humanoid.GetHoverName() : "Bot";

            if (Caido)
            {
                // For example, 0.427 shows as 43%. At 0 no percentage is shown.
                int pct = Mathf.RoundToInt(ProgressoReviver * 100f);
                string barrinha = pct > 0 ? "  <color=yellow>" + pct + "%</color>" : "";
                return Localization.instance.Localize(Tr.T("{0}\n[<color=yellow><b>$KEY_Use</b></color>] Segure pra reviver", nome) + barrinha);
            }

            if (EhDoJogadorLocal)
                return Localization.instance.Localize(nome + Tr.T("\n[<color=yellow><b>$KEY_Use</b></color>] Abrir mochila"));

            string dono = NomeDono;
            return string.IsNullOrEmpty(dono) ? nome : Tr.T("{0}\n<color=#aaaaaa>Bot de {1}</color>", nome, dono);
        }

        public bool Interact(Humanoid user, bool hold, bool alt)
        {
            var jogador = user as Player;
            // Only the local player's own use is handled here.
            if (jogador == null || jogador != Player.m_localPlayer) return false;

            if (Caido)
            {
                // Segurar pra reviver: enquanto o botão está na mão chegam chamadas com hold,
                // e o tempo entre elas (até meio segundo) soma ao progresso.
                if (!hold)
                {
                    // A plain press resets progress and starts the clock. The hold calls that
                    // follow add to it.
                    s_progressoReviver = 0f;
                    s_revivendo = this;
                    s_ultimoSegurar = Time.time;
                    return false;
                }

                float agora = Time.time;
                bool eraOMesmo = s_revivendo == this && agora - s_ultimoSegurar < 0.5f;
                // Time between hold calls counts only when the gap is under 0.5 s. For example,
                // calls 0.02 s apart add 0.02 each, and a longer gap restarts from zero.
                float passou = eraOMesmo ? agora - s_ultimoSegurar : 0f;
                if (!eraOMesmo) s_progressoReviver = 0f;   // largou e voltou: recomeça
                s_revivendo = this;
                s_ultimoSegurar = agora;
                s_progressoReviver += passou;

                // Progress is reset before the request goes out, so the next press starts again at
                // zero.
                if (s_progressoReviver >= Plugin.TempoReviver.Value)
                {
                    s_progressoReviver = 0f;
                    s_revivendo = null;
                    // Any machine may ask. Only the owner acts on it, and only while the bot is
                    // still down.
                    NView.InvokeRPC(RpcLevantar);
                }
                return false;
            }

            // Holding the use key on a standing bot does nothing, so the backpack does not reopen
            // repeatedly.
            if (hold) return false;

            if (!EhDoJogadorLocal)
            {
                jogador.Message(MessageHud.MessageType.Center, Tr.T("Esse é o bot de {0}.", NomeDono));
                return false;
            }

            // The backpack opens only on the machine that owns the bot.
            if (!NView.IsOwner() || Mochila == null)
            {
                jogador.Message(MessageHud.MessageType.Center, Tr.T("Espera um pouco, o bot ainda tá carregando."));
                return false;
            }

            InventoryGui.instance.Show(Mochila);
            return true;
        }

        public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
    }
}
