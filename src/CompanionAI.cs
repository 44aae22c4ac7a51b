/*
 * Drives a companion character on top of Valheim's BaseAI. UpdateAI records the owner's
 * footprints, then Pensar picks one activity per frame in a fixed priority: fallen, boat, no
 * owner, open inventory, owner in bed, bow then melee, work, repair, chest storing, item pickup,
 * cart, photo pose, petting or training, and finally the home routine or following. After that it
 * updates home music, crouching and unfreezing. Every walking activity goes through Andar, which
 * mixes the game pathfinder, owner footprints, door opening and side-steps. Seats and boat spots
 * are held by pinning the body in LateUpdate, with seat claims written to the bot's ZDO.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion
{
    /// <summary>
    /// Cérebro do companion: segue o dono, luta, senta, navega, puxa carroça,
    /// coleta, guarda no baú, conserta e trabalha.
    /// </summary>
    public class CompanionAI : BaseAI
    {
        public CompanionAI() : base() { }

        /// <summary>
        /// Recomputed on every melee frame in Lutar from its own previous value and the health
        /// percentage, so it can keep state between frames. When it turns on, the bot says he is
        /// going to the shield.
        /// </summary>
        public bool Cauteloso { get; private set; }

        /// <summary>
        /// BotBody and Humanoid from the same GameObject, both fetched once in Awake right after
        /// base.Awake.
        /// </summary>
        private BotBody _corpo;
        private Humanoid _h;
        /// <summary>
        /// Current combat target. It is replaced only through TrocarAlvo, so the swing, block and
        /// progress counters below restart for each new target.
        /// </summary>
        private Character _alvo;

        // o Valheim recalcula o alvo o tempo todo (investigar som, dar a volta)
        // e o bot virava de costas no meio do pulo
        private float _proximaBusca;
        /// <summary>
        /// Seconds an aggressor stays remembered after its last recorded hit. Limpar drops older or
        /// dead entries on every target search.
        /// </summary>
        private const float TempoAgressor = 20f;
        /// <summary>
        /// Maps a character that hurt the bot or the owner to the Time.time of that hit. Any key
        /// makes EhAgressor true, even in the Tranquilo fight mode.
        /// </summary>
        private readonly Dictionary<Character, float> _agressores = new Dictionary<Character, float>();
        /// <summary>
        /// Targets that Valido rejects until the stored time: 6 s after one pulled the bot past its
        /// leash, 15 s after the bot failed to get any closer.
        /// </summary>
        private readonly Dictionary<Character, float> _ignorados = new Dictionary<Character, float>();

        // modo de luta: o que ele sente diante de um inimigo
        private bool _alvoAtacava;          // no frame anterior
        private bool _rolouBloqueio;        // já decidi o que fazer neste golpe?
        /// <summary>
        /// Result of that single roll, block this enemy swing or not. Cleared when the swing ends
        /// or the enemy leaves reach.
        /// </summary>
        private bool _vaiBloquear;
        /// <summary>
        /// Own attack state from the previous frame. Its falling edge stamps _fimMeuGolpe, which
        /// the pause between swings is measured from.
        /// </summary>
        private bool _euAtacava;
        private float _melhorDistancia;     // mais perto de mim que o alvo já esteve
        /// <summary>
        /// Time of the last distance improvement. After 6 s without progress (20 s when defending
        /// the base) the target is ignored for 15 s.
        /// </summary>
        private float _semChegarDesde;
        // sorteado uma vez por brecha; sortear todo frame acertava quase sempre
        private float _fimGolpeInimigo = -99f;
        /// <summary>
        /// Start of the enemy's last swing. TrocarAlvo sets it to now, so the "no swing for 4 s"
        /// opening waits that long for a fresh target.
        /// </summary>
        private float _ultimoGolpeInimigo = -99f;
        private float _fimMeuGolpe = -99f;
        /// <summary>
        /// The _fimGolpeInimigo value the heavy-attack roll was made for. Each new swing end has a
        /// different value and triggers exactly one new roll.
        /// </summary>
        private float _brechaSorteada = -1f;
        private bool _golpeForteNaBrecha;

        /// <summary>
        /// Stuck detection for Andar: the last spot the body moved more than 0.2 m from, and when.
        /// </summary>
        private Vector3 _ultimaPos;
        /// <summary>
        /// Time of the previous Andar call. A gap over 0.3 s starts a fresh walk and clears the
        /// stuck state.
        /// </summary>
        private float _ultimoAndar = -99f;
        private float _paradoDesde;
        /// <summary>
        /// Jump cooldown, set 1.5 s ahead after each jump in Desenroscar.
        /// </summary>
        private float _proximoPulo;
        /// <summary>
        /// Doors straight ahead are probed at most every 0.25 s.
        /// </summary>
        private float _proximaPorta;
        /// <summary>
        /// Layer mask for door searches, built on first use; 0 means not built yet.
        /// </summary>
        private static int s_mascaraPorta;
        private Door _portaAlvo;            // porta que estou indo abrir de propósito
        /// <summary>
        /// Deadline for the deliberate door trip, 10 s after the door was chosen.
        /// </summary>
        private float _portaAlvoAte;
        /// <summary>
        /// Next time a blocked walk may search for a closed door, at most once per second normally.
        /// </summary>
        private float _proximaBuscaPorta;
        private Player _donoInscrito;       // pra ouvir o golpe que machucou o dono
        /// <summary>
        /// Set once the bot's own damage hook is attached, so Inscrever never adds it twice.
        /// </summary>
        private bool _botInscrito;
        /// <summary>
        /// Next weapon check; GarantirArmasNaMao only does its work every 0.5 s.
        /// </summary>
        private float _proximaChecagemArmas;

        // ------------------------------------------------- caminho
        private static int s_mascaraChao;
        /// <summary>
        /// Caps the trail: 90 footprints spaced at least 0.7 m apart cover roughly 63 m of the
        /// owner's recent path.
        /// </summary>
        private const int MaxPegadas = 90;
        private const float EspacoEntrePegadas = 0.7f;
        /// <summary>
        /// Owner positions, oldest first and newest last.
        /// </summary>
        private readonly List<Vector3> _pegadas = new List<Vector3>();
        /// <summary>
        /// Index of the footprint being walked to, -1 for none. It is shifted down when the oldest
        /// entry is dropped, so it keeps pointing at the same spot.
        /// </summary>
        private int _pegadaAlvo = -1;
        /// <summary>
        /// Until this time Andar prefers footprints over the pathfinder's result.
        /// </summary>
        private float _pegadasAte = -99f;
        /// <summary>
        /// Next time IrPelasPegadas re-picks its footprint, every 0.25 s.
        /// </summary>
        private float _proximaEscolhaPegada;
        /// <summary>
        /// Waypoints from the game's pathfinder, consumed from the front as they are reached.
        /// </summary>
        private readonly List<Vector3> _caminho = new List<Vector3>();
        /// <summary>
        /// Time of the last path query. The value -99 forces the next CalcularCaminho to query
        /// again.
        /// </summary>
        private float _caminhoEm = -99f;
        private Vector3 _caminhoAlvo;
        /// <summary>
        /// Cached result of the last path query, returned while the throttle holds.
        /// </summary>
        private bool _caminhoOk;
        /// <summary>
        /// True when a path exists but ends more than 1.5 m sideways or 2 m vertically from the
        /// wanted point, or has no waypoints.
        /// </summary>
        private bool _caminhoParcial;
        /// <summary>
        /// Next shortcut test in SeguirCaminho, every 0.2 s.
        /// </summary>
        private float _proximoAtalho;
        /// <summary>
        /// Side-step direction and its end time. Desenroscar sets both, and Andar applies the
        /// side-step before any other movement choice.
        /// </summary>
        private Vector3 _desvio;
        private float _desviarAte = -99f;
        /// <summary>
        /// Stuck events in the current walk. Reaching 2 makes home walks and chair trips give up.
        /// </summary>
        private int _travadas;
        /// <summary>
        /// Teleport check: the spot and time at which the bot started staying within 2 m while
        /// following.
        /// </summary>
        private Vector3 _presoEm;
        private float _presoDesde;
        /// <summary>
        /// Last VerSePrecisaTeleportar call. A pause over 1 s restarts the stuck clock.
        /// </summary>
        private float _ultimoSeguir = -99f;
        private const float SegundosPreso = 30f;
        private float _proximoLogCaminho;

        // Assento. _cadeira guarda o Chair reservado; a marca fica no ZDO do bot
        // pra outro bot não escolher o mesmo.
        public static readonly int ChaveAssento = "JarvisCompanion_assento".GetStableHashCode();
        /// <summary>
        /// Chair this bot is in. While it is set, Grudar pins the body to the chair's attach point
        /// every frame.
        /// </summary>
        private Chair _cadeira;
        private Chair _cadeiraAlvo;          // cadeira livre, indo sentar
        private float _sentadoAte;          // cansei de ficar parado, levanto sozinho
        private Vector3? _pontoPasseio;     // nada pra sentar ali perto: passa em casa
        private float _proximoPasseio;
        private float _desistirEm;          // cadeira nenhuma foi alcançada; desisto
        /// <summary>
        /// Walk-back point used when the bot is more than 12 m from home, recomputed every 3 s.
        /// </summary>
        private Vector3 _pontoDaCasa;
        private float _proximoPontoDaCasa;
        /// <summary>
        /// Layer mask for chair searches, built on first use.
        /// </summary>
        private static int s_mascaraCadeira;
        /// <summary>
        /// Next shared-seat check, once per second.
        /// </summary>
        private float _proximaChecagemAssento;

        // ------------------------------------------------- lugares da casa
        private const float RaioDaCasa = 14f;
        /// <summary>
        /// Cap on learned home spots. When it is exceeded a random entry is removed, not the
        /// oldest.
        /// </summary>
        private const int MaxLugares = 80;
        /// <summary>
        /// Key under BotManager.Estado.Extras that holds the serialized spots.
        /// </summary>
        private const string ChaveLugares = "lugares_casa";
        /// <summary>
        /// Static, so every bot instance reads and extends the same learned spots.
        /// </summary>
        private static readonly List<Vector3> s_lugares = new List<Vector3>();
        /// <summary>
        /// Home point the list was loaded for. A home moved by more than 0.5 m triggers a reload.
        /// </summary>
        private static Vector3? s_lugaresDaCasa;
        /// <summary>
        /// Scratch path list reused by ChegaLa, so each reachability test does not allocate.
        /// </summary>
        private static readonly List<Vector3> s_caminhoTeste = new List<Vector3>();

        // Barco: acompanha no banco que ele mesmo escolheu, sem mexer no leme.
        private Ship _barco;
        private bool _emPeNoBarco;          // sem banco livre: fica em pé
        private Vector3 _pontoNoBarco;      // onde fica no barco, em coordenada local
        private bool _donoJaEmbarcou;       // guarda pra não soltar antes dele chegar
        /// <summary>
        /// Time the owner was first seen off the boat after having boarded; -1 while he is aboard.
        /// Off for over 2.5 s makes the bot disembark.
        /// </summary>
        private float _donoForaDesde = -1f;

        // ------------------------------------------------- carroça
        private Vagon _carroca;        // engatada (indo ou puxando atras do dono)
        private bool _indoPraCarroca;  // pedido feito: ainda não chegou
        /// <summary>
        /// Give-up time for reaching and attaching to the cart, 25 s after the request.
        /// </summary>
        private float _carrocaDesistirEm;

        // ------------------------------------------------- coleta
        private ItemDrop _itemAlvo;
        /// <summary>
        /// Give-up time for the current item, 8 s after choosing it. After that the item is ignored
        /// for 30 s.
        /// </summary>
        private float _itemDesistirEm;
        private float _proximaBuscaItem;
        /// <summary>
        /// Drops skipped until the stored time. Destroyed or expired entries are pruned once there
        /// are more than 60 keys.
        /// </summary>
        private readonly Dictionary<ItemDrop, float> _itensIgnorados = new Dictionary<ItemDrop, float>();
        private float _avisouCheioEm = -999f;
        /// <summary>
        /// Search radius around the bot. Each Coletar call resets it from config, or to RaioDaCasa
        /// during forced pickup.
        /// </summary>
        private float _raioBusca = 8f;

        // ------------------------------------------------- guardar no baú
        private bool _guardando;
        /// <summary>
        /// Whether this storing run was requested and should speak its result. Silent runs at home
        /// stay quiet except for the full-chest line.
        /// </summary>
        private bool _guardarAvisar;
        /// <summary>
        /// Chest being walked to; null makes CuidarDeGuardar choose one.
        /// </summary>
        private Container _bauAlvo;
        /// <summary>
        /// 60 s deadline for the whole storing run.
        /// </summary>
        private float _guardarDesistirEm;
        /// <summary>
        /// Next automatic storing attempt at home, every 60 s.
        /// </summary>
        private float _proximoGuardarSozinho;
        private int _guardados;
        private const float DistanciaBaus = 50f;
        /// <summary>
        /// Chests that still left items in the bag. EscolherBau skips them for the rest of the run.
        /// </summary>
        private readonly HashSet<Container> _bausCheios = new HashSet<Container>();
        private float _avisouBausCheiosEm = -999f;
        /// <summary>
        /// Chests already visited in same-items-only mode. They lose the "has the same item"
        /// preference for the rest of the run.
        /// </summary>
        private readonly HashSet<Container> _bausJaIguais = new HashSet<Container>();
        /// <summary>
        /// True when the chosen chest should receive only items it already holds.
        /// </summary>
        private bool _bauSoIguais;

        // ------------------------------------------------- conserto
        private Attack _ataqueGasto;
        /// <summary>
        /// Attack whose durability cost was already charged. GastarArma compares against it so each
        /// swing is charged once.
        /// </summary>
        private bool _consertando;
        /// <summary>
        /// Repair plan: each station paired with the items it fixes, sorted by distance from the
        /// bot when the plan was made.
        /// </summary>
        private readonly List<KeyValuePair<CraftingStation, List<ItemDrop.ItemData>>> _filaConserto =
            new List<KeyValuePair<CraftingStation, List<ItemDrop.ItemData>>>();
        private int _consertoIdx;
        /// <summary>
        /// 60 s deadline for the current station; when it expires the queue skips to the next one.
        /// </summary>
        private float _consertoDesistirEm;
        private int _consertados;
        /// <summary>
        /// Localized names of items that had no suitable station in range, reported at the end.
        /// </summary>
        private readonly List<string> _semEstacao = new List<string>();
        /// <summary>
        /// When the bot arrived at the current station, -1 while walking. Repair happens 1.5 s
        /// after arrival.
        /// </summary>
        private float _chegouNaEstacaoEm = -1f;
        /// <summary>
        /// Maximum distance from the bot for a station to be used.
        /// </summary>
        private const float DistanciaEstacao = 100f;

        // ------------------------------------------------ aparência
        private VisEquipment _vis;
        /// <summary>
        /// Weapon models this class hid, so that only those get shown again.
        /// </summary>
        private readonly List<GameObject> _armasEscondidas = new List<GameObject>();
        private string _pose;               // emote atual; null é nenhum
        private string _poseBool;           // animação que precisa ser desligada outra vez
        /// <summary>
        /// RPC name registered in Awake. Every client that receives it resets the named animator
        /// trigger.
        /// </summary>
        private const string RpcApagarGatilho = "JarvisBot_ApagarGatilho";
        /// <summary>
        /// Time the bot became still, -1 while moving. Music emotes start after 1 s of stillness.
        /// </summary>
        private float _quietoDesde = -1f;

        // -------------------------------------------- imitar emote / cantar
        private string _emoteDono;          // o que o dono está fazendo; null é nada
        /// <summary>
        /// Last emote id read from the owner's ZDO. int.MinValue means never read, and that first
        /// read copies nothing.
        /// </summary>
        private int _emoteDonoId = int.MinValue;
        /// <summary>
        /// Oneshot flag from the owner's ZDO. A oneshot emote is copied once, and not at all if it
        /// is older than 3 s.
        /// </summary>
        private bool _emoteDonoUmaVez;
        private float _emoteDonoDesde;
        /// <summary>
        /// Whether the current owner emote was already copied.
        /// </summary>
        private bool _imitou;
        private string _ultimoImitado;
        /// <summary>
        /// The copied emote keeps being returned until this time after the owner stops, so the pose
        /// does not cut off on the same frame.
        /// </summary>
        private float _segurarImitadoAte;

        // emotes que ele faz enquanto a música toca
        private static readonly string[] s_emotesMusica = { "dance", "headbang", "toast", "cheer", "vibe" };
        /// <summary>
        /// Music emote being played, and the time to switch to another one.
        /// </summary>
        private string _emoteMusica;
        private float _trocarMusicaEm;

        // agachado junto com o dono
        private bool _agachado;
        /// <summary>
        /// Shared set of humanoids crouching with their owner. Each bot adds and removes only
        /// itself.
        /// </summary>
        internal static readonly HashSet<Character> Agachados = new HashSet<Character>();
        /// <summary>
        /// Time of the owner's last attack while crouching, shared by all bots. Quiet crouch mode
        /// starts 8 s after it.
        /// </summary>
        internal static float DonoAtacouEm = -999f;

        // ------------------------------------------------- música em casa
        private FaseMusicaCasa _musicaFase;
        private bool _sentadoNoChao;        // sentou no chão, à falta de cadeira livre
        private bool _estavaEmCasa;         // lembra se estava em casa, pra contar o intervalo da música
        /// <summary>
        /// Earliest time the next home music may start.
        /// </summary>
        private float _proximaMusicaCasa;
        /// <summary>
        /// When the waiting phase hands over to playing.
        /// </summary>
        private float _musicaComecaEm;
        /// <summary>
        /// Next start check, at most every 3 s once the timer is due.
        /// </summary>
        private float _proximaChecagemMusica;
        /// <summary>
        /// Seated because the owner is seated. When he stands up, the bot stands up too.
        /// </summary>
        private bool _sentadoComDono;
        /// <summary>
        /// Next search for a chair near the seated owner: 1 s normally, 5 s after giving up on one.
        /// </summary>
        private float _proximaBuscaCadeiraDono;
        /// <summary>
        /// Next chat line while seated with the owner.
        /// </summary>
        private float _proximoAssunto;

        // ------------------------------------------------- tocha na mão
        private ItemDrop.ItemData _tochaNaMao;
        /// <summary>
        /// Torch that CuidarDaTocha put in the hand. The torch check runs every 0.5 s.
        /// </summary>
        private float _proximaChecagemTocha;

        // ------------------------------------------------- trabalho (cortar / minerar)
        private bool _trabalhando;
        /// <summary>
        /// Current work object, a TreeBase, TreeLog, MineRock5, MineRock or Destructible as found
        /// by AcharObra.
        /// </summary>
        private MonoBehaviour _obra;
        /// <summary>
        /// Tool kind the job needs, Machado or Picareta.
        /// </summary>
        private Espaco _obraFerramenta;
        private int _obraTier;
        private Vector3 _obraLugar;        // onde a obra estava
        private Vector3 _ultimaObraPos;    // posição da última conferida (lembra onde ela estava)
        /// <summary>
        /// No-hit deadline, 25 s from the start or from the last landed hit.
        /// </summary>
        private float _obraDesistirEm;
        /// <summary>
        /// Hard end of the job, 300 s after it began.
        /// </summary>
        private float _trabalhoFimEm;
        /// <summary>
        /// Tool chosen for the job. FerramentaNaMao compares the right hand against it.
        /// </summary>
        private ItemDrop.ItemData _ferramentaDaObra;
        /// <summary>
        /// When the bot started looking for the next log after the work object vanished; -1 when
        /// not looking.
        /// </summary>
        private float _procurandoDesde = -1f;
        /// <summary>
        /// Time of the last landed hit, compared with _golpeComecou to tell a miss.
        /// </summary>
        private float _ultimoAcerto = -999f;

        // depois que a obra some, o que o bot derrubou ainda está caindo por aí;
        // recolhe antes de dar a coleta por encerrada
        private float _coletaForcadaAte;
        /// <summary>
        /// Centre of the forced pickup after a job: 15 s around the original work spot, using
        /// RaioDaCasa as the radius.
        /// </summary>
        private Vector3 _coletaForcadaCentro;
        private Collider _colisorPerto;    // o pedaço da obra que está mais perto agora

        // golpe que não encostou na obra = atirou pro nada: chega perto e toca
        private bool _esperandoGolpe;
        /// <summary>
        /// Start time of the swing being watched for a hit.
        /// </summary>
        private float _golpeComecou;
        /// <summary>
        /// Swings in a row that landed nothing. Two misses move the bot closer, and 2 (MineRock5)
        /// or 4 (others) trigger GolpeGarantido.
        /// </summary>
        private int _golpesSemAcertar;

        // ------------------------------------------------- emote pedido pelo painel
        private string _pedido;
        /// <summary>
        /// Request window: until this time the emote may start; once started, it is reset to the
        /// requested duration.
        /// </summary>
        private float _pedidoAte;
        private bool _pedidoFeito;
        private float _pedidoDuracao;

        // ------------------------------------------------------------ pose pra foto
        private float _semAbrigoAte;
        /// <summary>
        /// End of the photo-pose window, 20 s after ComecarPose; set to zero once finished.
        /// </summary>
        private float _poseAte;
        private string _poseEmote;
        /// <summary>
        /// Time the chosen pose freezes, and the time it ends PoseSegundos later.
        /// </summary>
        private float _congelarEm;
        private float _poseFimEm;
        /// <summary>
        /// True while Congelar holds the animation frozen.
        /// </summary>
        private bool _congelado;
        /// <summary>
        /// Frame number stamped by FazerPose. GarantirDescongelado unfreezes the bot when a frame
        /// passes without this stamp.
        /// </summary>
        private int _poseQuadro;
        private const float PoseSegundos = 5f;
        private CharacterAnimEvent _animEvento;
        /// <summary>
        /// Shared set of humanoids frozen in a pose.
        /// </summary>
        internal static readonly HashSet<Character> EmPose = new HashSet<Character>();
        /// <summary>
        /// Pose emote names paired with the seconds to wait before the animation is frozen.
        /// </summary>
        private static readonly (string, float)[] s_poses =
        {
            ("thumbsup", 0.9f), ("flex", 1.1f), ("challenge", 1f),
            ("point", 0.8f), ("cheer", 0.8f), ("blowkiss", 0.9f),
        };

        // ------------------------------------------------------------ carinho
        private Tameable _carinhoEm;
        /// <summary>
        /// Petting must finish by this time, 15 s after the animal was chosen.
        /// </summary>
        private float _carinhoAte;
        /// <summary>
        /// No petting before Time.time reaches 60 s, then one attempt every 60 to 150 s.
        /// </summary>
        private float _proximoCarinho = 60f;
        /// <summary>
        /// When the pet animation started, -1 before it. The bot holds still for 2.5 s afterwards.
        /// </summary>
        private float _carinhoFeitoEm = -1f;

        // treino de combate: o bot bate no dono de propósito
        private float _proximoGolpeTreino;

        /// <summary>
        /// Home music phases: Nada; IndoSentar while walking to a chair; Esperando while seated
        /// before the start time; Tocando while the song plays. TerminarMusicaDeCasa returns the
        /// state to Nada.
        /// </summary>
        private enum FaseMusicaCasa
        {
            Nada = 0,
            IndoSentar = 1,
            Esperando = 2,
            Tocando = 3,
        }

        public override void Awake()
        {
            // These BaseAI settings are written before base.Awake so it starts with them. The view
            // range is ArcoMaximo (40 m), with no wandering, no reaction to noise, no provocation
            // and no fire avoidance.
            m_pathAgentType = Pathfinding.AgentType.Humanoid;
            m_viewRange = ArcoMaximo;
            m_viewAngle = 90f;
            m_hearRange = 30f;
            m_moveMinAngle = 30f;
            m_smoothMovement = true;
            m_avoidWater = true;
            m_avoidFire = false;
            m_afraidOfFire = false;
            m_aggravatable = false;

            m_passiveAggresive = false;
            m_canBeAlerted = false;     // não anda atrás de som sozinho.

            m_randomMoveRange = 0f;
            m_jumpInterval = 0f;
            m_spawnMessage = "";
            m_deathMessage = "";
            m_alertedMessage = "";
            m_idleSound = new EffectList();
            m_alertedEffects = new EffectList();

            base.Awake();

            _corpo = GetComponent<BotBody>();
            _h = GetComponent<Humanoid>();

            // Without a ZNetView the RPC is not registered, and ApagarGatilho also sends nothing
            // then.
            if (m_nview != null)
                m_nview.Register<string>(RpcApagarGatilho, RPC_ApagarGatilho);
        }

        /// <summary>Solta os eventos de dano pra não ficar apontando pra um corpo que some.</summary>
        public override void OnDisable()
        {
            base.OnDisable();
            if (_donoInscrito) _donoInscrito.m_onDamaged -= AoDonoApanhar;
            _donoInscrito = null;
            if (_botInscrito && _h) _h.m_onDamaged -= AoBotApanhar;
            _botInscrito = false;
            // Agachados is a static set, so the entry would outlive this component if it were not
            // removed here.
            Agachados.Remove(_h);
            _agachado = false;
        }

        /// <summary>
        /// Both hooks feed MarcarAgressor; the damage amount is not used.
        /// </summary>
        private void AoDonoApanhar(float dano, Character quem) { MarcarAgressor(quem); }
        private void AoBotApanhar(float dano, Character quem) { MarcarAgressor(quem); }

        /// <summary>Bicho ou outro inimigo acertou o bot ou o dono. Jogador, bot e
        /// bicho domado não entram na conta como agressor.</summary>
        private void MarcarAgressor(Character quem)
        {
            if (quem == null || quem == _h || quem.IsPlayer() || BotBody.EhBot(quem) || quem.IsTamed())
                return;
            // Overwriting the time means every new hit restarts the 20 s memory.
            _agressores[quem] = Time.time;
        }

        private void Inscrever(Player dono)
        {
            // The bot's own hook is attached once. The owner hook moves when the owner object
            // changes, and the comparison keeps it from being attached twice to the same player.
            if (!_botInscrito && _h) { _h.m_onDamaged += AoBotApanhar; _botInscrito = true; }
            if (dono == _donoInscrito) return;
            if (_donoInscrito) _donoInscrito.m_onDamaged -= AoDonoApanhar;
            _donoInscrito = dono;
            if (dono) dono.m_onDamaged += AoDonoApanhar;
        }

        public override bool UpdateAI(float dt)
        {
            // Nothing runs when BaseAI refuses the update.
            if (!base.UpdateAI(dt)) return false;

            // Footprints are recorded on every update, before any activity, so the trail keeps
            // growing while the bot is busy elsewhere.
            if (_corpo)
                RegistrarPegada(Player.GetPlayer(_corpo.DonoId));

            // Every path through Pensar returns true, so UpdateAI returns true whenever base did.
            bool r = Pensar(dt);

            // These three run after Pensar every frame, whatever activity it picked.
            AtualizarMusicaDeCasa();
            AtualizarAgachado();
            GarantirDescongelado();   // um gatilho perdido no caminho não pode deixar congelado

            return r;
        }

        private bool Pensar(float dt)
        {
            GarantirArmasNaMao();
            // The owner is looked up by the id stored in BotBody. A dead or teleporting owner
            // counts as missing.
            Player dono = _corpo ? Player.GetPlayer(_corpo.DonoId) : null;
            bool donoOk = dono != null && !dono.IsDead() && !dono.IsTeleporting();
            // A fixed point replaces the owner as the anchor for the combat leash, the pickup
            // centre and idle walking.
            Vector3? fixo = BotManager.PontoFixo;

            // Fallen bot: leaves boat and seat, clears pose and target, and stands still.
            if (_corpo && _corpo.Caido)
            {
                SoltarDoBarco();
                Levantar();
                Pose(null);
                Largar();
                StopMoving();
                return true;
            }

            // Runs before any activity, so a boat or chair that unloaded does not leave the body
            // kinematic.
            SoltarSeSumiu();

            // Boat handling also runs when still aboard after the request was withdrawn, so that
            // it can disembark.
            if (BotManager.QuerBarco || _barco != null)
            {
                // CuidarDoBarco returns false after leaving or failing to board, which lets the
                // normal flow run in the same frame.
                if (CuidarDoBarco(dono, donoOk)) return true;
            }

            // No owner and no fixed point means nothing to anchor to. Weapons are shown, pose and
            // target dropped, and he stands still.
            if (!donoOk && !fixo.HasValue)
            {
                GuardarArmas(false);
                Levantar();
                Pose(null);
                Largar();
                StopMoving();
                return true;
            }

            if (donoOk) Inscrever(dono);

            // While the bot's inventory is open he stays put and faces the owner.
            if (_corpo.InventarioAberto)
            {
                Levantar();
                Pose(null);
                Largar();
                StopMoving();
                if (donoOk) LookAt(dono.GetTopPoint());
                return true;
            }

            // dono deitado: deita junto perto dele
            if (donoOk && dono.InBed()
                && (!fixo.HasValue || (BotManager.EmCasa && Horizontal(dono.transform.position, transform.position) < 30f)))
            {
                // Owner in bed (with a fixed point, only at home and within 30 m): torch, seat and
                // target are dropped first.
                SoltarTocha();
                Levantar();
                Largar();
                // He walks until within 3 m, running beyond 8 m and allowed to use footprints.
                // Once resting he stays, even if the owner ends up farther away.
                float distDono = Horizontal(transform.position, dono.transform.position);
                if (_pose != "rest" && distDono > 3f)
                {
                    Pose(null);
                    Andar(dt, dono.transform.position, 2.2f, distDono > 8f, true);
                    return true;
                }
                StopMoving();
                Pose("rest");
                return true;
            }

            // Reaching here means the owner is valid or a fixed point exists, so the owner's
            // position is read only when there is no fixed point.
            Vector3 ancora = fixo ?? dono.transform.position;

            if (Time.time >= _proximaBusca)
            {
                // Target choice runs twice a second, after pruning stale aggressors and ignores. A
                // new pick goes through TrocarAlvo.
                _proximaBusca = Time.time + 0.5f;
                Limpar();
                Character novo = EscolherAlvo(dono, ancora);
                if (novo != _alvo) TrocarAlvo(novo);
            }

            // Weapons are hidden only when there is no target, and the bot is at home, in a
            // hands-free emote or seated.
            GuardarArmas(_alvo == null && (BotManager.EmCasa || EmoteDeMaoLivre || _cadeira != null));
            CuidarDaTocha();

            // A work tool in hand is put away as soon as there is a target.
            if (_alvo != null && FerramentaNaMao)
                SoltarFerramenta();

            if (_alvo != null)
            {
                Levantar();
                // The bow is tried first and melee second; whichever consumes the frame also
                // clears the pose.
                if (LutarDeLonge(dt, ancora) || Lutar(dt, dono, ancora))
                {
                    Pose(null);
                    return true;
                }
            }
            else if (_usandoArco)
                SoltarArco();

            // Work, repair and storing each take the frame while they return true. False means
            // they ended or gave up this frame, and the next activity runs.
            if (_trabalhando)
            {
                Levantar();
                if (CuidarDoTrabalho(dt, dono, donoOk))
                {
                    Largar();
                    Pose(null);
                    return true;
                }
            }

            if (_consertando)
            {
                Levantar();
                if (CuidarDoConserto(dt))
                {
                    Largar();
                    Pose(null);
                    return true;
                }
            }

            if (_guardando)
            {
                Levantar();
                if (CuidarDeGuardar(dt))
                {
                    Largar();
                    Pose(null);
                    return true;
                }
            }
            else if (BotManager.EmCasa && !MusicaDeCasaAtiva)
                GuardarSozinhoEmCasa();

            // Pickup is skipped while storing and during home music. The branch above starts
            // silent storing at home when no run is active.
            if (!_guardando && !MusicaDeCasaAtiva && Coletar(dt, dono, donoOk, fixo))
            {
                Largar();
                Pose(null);
                return true;
            }

            // Cart approach and life activities (training, photo pose, petting) manage the pose
            // themselves, so only the target is dropped here.
            if (CuidarDaCarroca(dt) || FazendoCoisaDeVida(dt, dono, donoOk))
            {
                Largar();
                return true;
            }

            // From here on the bot is idle: home routine, sitting with the owner, returning to the
            // fixed point or following.
            Largar();

            bool parado;
            // parado tells whether he stands still. At home, CuidarDaCasa takes fixo.Value as the
            // home point.
            if (BotManager.EmCasa)
                parado = CuidarDaCasa(dt, fixo.Value);
            else if (!fixo.HasValue && donoOk && SentarJuntoComODono(dt, dono))
                parado = _cadeira != null;
            else
            {
                Levantar();
                parado = fixo.HasValue ? VoltarPro(dt, fixo.Value) : Seguir(dt, dono);
            }

            // _quietoDesde measures continuous stillness for the music emote delay.
            if (!parado) _quietoDesde = -1f;
            else if (_quietoDesde < 0f) _quietoDesde = Time.time;

            // A requested emote wins. Copying the owner only happens with a valid owner away from
            // home.
            string emote = EmotePedido(parado) ?? (donoOk && !BotManager.EmCasa ? EmoteImitado(dono, parado) : null);
            if (emote != null)
            {
                PararEmoteDaMusica();
                Pose(emote);
                return true;
            }

            // Music emotes start after 1 s still and unseated, while MusicaBot plays something
            // other than TocandoUma. Otherwise the pose is the floor sit, or none.
            if (parado && _cadeira == null && MusicaBot.Tocando && !MusicaBot.TocandoUma && Time.time - _quietoDesde > 1f)
                Pose(EmoteDaMusica());
            else
            {
                PararEmoteDaMusica();
                Pose(_sentadoNoChao ? "sit" : null);
            }
            return true;
        }

        /// <summary>Isso aqui roda em todo frame da IA dele; então faz essa troca a cada 0,5 s.</summary>
        private void GarantirArmasNaMao()
        {
            if (!_h || Time.time < _proximaChecagemArmas) return;
            _proximaChecagemArmas = Time.time + 0.5f;

            if (_trabalhando && FerramentaNaMao) return;       // a ferramenta é dele
            if (_h.InAttack() || _h.InDodge()) return;          // soltar arma em golpe deixa o humanoide no ar

            // arma quebrada sai da mão
            foreach (ItemDrop.ItemData naMao in new[] { _h.m_rightItem, _h.m_leftItem })
                if (naMao != null && !BotEquipamento.FerramentasNaMao.Contains(naMao)
                    && naMao.m_shared.m_useDurability && naMao.m_durability <= 0f)
                {
                    // Items in BotEquipamento.FerramentasNaMao, where this class registers bow,
                    // torch and work tool, are exempt. Any other held item at zero durability is
                    // unequipped and flagged not equipped.
                    _h.UnequipItem(naMao, false);
                    naMao.m_equipped = false;
                }

            // When BotEquipamento reports a missing weapon in hand, it is asked to put the weapons
            // back.
            if (BotEquipamento.FaltaArmaNaMao(_h))
                BotEquipamento.VoltarArmas(_h);
        }

        // ----------------------------------------------------------- em casa

        public bool Sentado => _cadeira != null || _emPeNoBarco;

        /// <summary>
        /// Home routine; returns true when the bot is still. Music goes first. A seated bot stays
        /// until _sentadoAte, a bot over 12 m away walks back, and otherwise a walk starts every 8
        /// to 16 s toward a free chair or a chosen spot.
        /// </summary>
        private bool CuidarDaCasa(float dt, Vector3 casa)
        {
            float agora = Time.time;
            if (CuidarDaMusicaDeCasa(dt, casa)) return true;

            if (_cadeira != null)
            {
                if (agora > _sentadoAte)
                {
                    Levantar();
                    // Standing up sets the next walk 3 to 8 s later.
                    _proximoPasseio = agora + UnityEngine.Random.Range(3f, 8f);
                    return true;
                }
                // Grudar re-pins the body here, and LateUpdate pins it again after movement.
                Grudar();
                return true;
            }

            if (!_pontoPasseio.HasValue && _cadeiraAlvo == null && PrecisaDeAbrigo())
                _proximoPasseio = Mathf.Min(_proximoPasseio, agora);

            // Far from home, any pending walk or chair is dropped and he heads back to a home
            // point.
            if (Horizontal(transform.position, casa) > 12f)
            {
                _pontoPasseio = null;
                _cadeiraAlvo = null;
                if (agora >= _proximoPontoDaCasa)
                {
                    _proximoPontoDaCasa = agora + 3f;
                    _pontoDaCasa = PontoDaCasa(casa);
                }
                return VoltarPro(dt, _pontoDaCasa);
            }

            if (!_pontoPasseio.HasValue && _cadeiraAlvo == null && agora >= _proximoPasseio)
            {
                _proximoPasseio = agora + UnityEngine.Random.Range(8f, 16f);
                // Each walk has 12 s to arrive, and the stuck count restarts for it.
                _desistirEm = agora + 12f;
                _travadas = 0;
                bool abrigo = PrecisaDeAbrigo();
                // 45% chance of a chair when no shelter is needed. Otherwise, or when no chair is
                // free, a spot comes from EscolherLugarDaCasa, which may return null.
                _cadeiraAlvo = !abrigo && UnityEngine.Random.value < 0.45f ? CadeiraLivre(casa, 12f) : null;
                if (_cadeiraAlvo == null)
                    _pontoPasseio = EscolherLugarDaCasa(casa);
            }

            // Two stuck events on the way abandon the target and retry in 3 s.
            if ((_cadeiraAlvo != null || _pontoPasseio.HasValue) && _travadas >= 2)
            {
                _cadeiraAlvo = null;
                _pontoPasseio = null;
                _travadas = 0;
                _proximoPasseio = agora + 3f;
                StopMoving();
                LogCaminho("em casa: travou indo pro lugar; escolho outro");
                return true;
            }

            if (_cadeiraAlvo != null)
            {
                // A chair that was destroyed, lost its attach point, got taken, or ran out of time
                // is dropped.
                if (!_cadeiraAlvo || _cadeiraAlvo.m_attachPoint == null || AssentoOcupado(_cadeiraAlvo) || agora > _desistirEm)
                {
                    _cadeiraAlvo = null;
                    StopMoving();
                    return true;
                }
                Vector3 ponto = _cadeiraAlvo.m_attachPoint.position;
                // Within 1.3 m horizontally of the attach point he sits. Otherwise he walks toward
                // a 0.8 m stop radius and reports moving.
                if (Horizontal(transform.position, ponto) < 1.3f)
                {
                    Sentar(_cadeiraAlvo);
                    _cadeiraAlvo = null;
                    return true;
                }
                Andar(dt, ponto, 0.8f, false);
                return false;
            }

            if (_pontoPasseio.HasValue)
            {
                // The walk ends on arrival within 1.2 m, or after the 12 s deadline.
                if (Horizontal(transform.position, _pontoPasseio.Value) < 1.2f || agora > _desistirEm)
                {
                    _pontoPasseio = null;
                    StopMoving();
                    return true;
                }
                Andar(dt, _pontoPasseio.Value, 1f, false);
                return false;
            }

            // Nothing else to do, so he stands still.
            StopMoving();
            return true;
        }

        // ------------------------------------------------------------ assentos

        private static string IdDoAssento(Chair c)
        {
            // The id is the network object's uid plus the chair's index among all Chairs under
            // that object, so two seats on one piece differ. It is empty when there is no valid
            // ZNetView.
            if (c == null) return "";
            ZNetView nview = c.GetComponentInParent<ZNetView>();
            if (nview == null || !nview.IsValid()) return "";
            int idx = Array.IndexOf(nview.GetComponentsInChildren<Chair>(), c);
            return $"{nview.GetZDO().m_uid}:{idx}";
        }

        private static string AssentoDe(BotBody b)
        {
            // Reads another bot's claimed seat from its ZDO; empty when it has none or no valid
            // view.
            if (b == null || !b.NView || !b.NView.IsValid()) return "";
            return b.NView.GetZDO().GetString(ChaveAssento, "");
        }

        private bool AssentoOcupado(Chair c)
        {
            // A chair without an attach point counts as taken, and so does one already in use.
            if (c == null || c.m_attachPoint == null) return true;
            if (c.IsInUse()) return true;
            string id = IdDoAssento(c);
            // A chair that cannot be identified cannot be claimed by anyone, so it counts as free.
            if (id.Length == 0) return false;
            foreach (BotBody outro in BotBody.Todos)
                if (outro != null && outro != _corpo && AssentoDe(outro) == id)
                    return true;
            return false;
        }

        private void MarcarAssento(Chair c)
        {
            // Only the ZDO owner writes. A null chair writes an empty id, which is how Levantar
            // clears the claim.
            if (_corpo == null || !_corpo.NView || !_corpo.NView.IsValid() || !_corpo.NView.IsOwner()) return;
            _corpo.NView.GetZDO().Set(ChaveAssento, IdDoAssento(c));
        }

        /// <summary>Dois bots no mesmo assento: o de id maior troca.</summary>
        private void VerSeDividoOAssento()
        {
            // Runs once per second while seated, called from LateUpdate.
            if (_cadeira == null || Time.time < _proximaChecagemAssento) return;
            _proximaChecagemAssento = Time.time + 1f;
            if (_corpo == null || !_corpo.NView || !_corpo.NView.IsValid()) return;

            string meu = AssentoDe(_corpo);
            // No claim stored yet: write it now and compare on the next check.
            if (meu.Length == 0)
            {
                MarcarAssento(_cadeira);
                return;
            }
            ZDOID meuId = _corpo.NView.GetZDO().m_uid;
            foreach (BotBody outro in BotBody.Todos)
            {
                if (outro == null || outro == _corpo || AssentoDe(outro) != meu) continue;
                ZDOID outroId = outro.NView.GetZDO().m_uid;
                // Ties are settled by ZDOID: the larger UserID, then the larger ID, moves away.
                // Both bots run the same test, so only one of them yields.
                if (meuId.UserID > outroId.UserID || (meuId.UserID == outroId.UserID && meuId.ID > outroId.ID))
                {
                    TrocarDeAssento();
                    return;
                }
            }
        }

        private Vector3 LugarSemOutroBot(Vector3 lugar, Vector3 lado)
        {
            // Tries up to four spots along lado; a spot is free when no other bot is within 0.8 m.
            // Shifts of +0.9, -1.8 and +2.7 test 0, +0.9, -0.9 and +1.8. If all are taken, the
            // last shift gives -1.8, returned unchecked.
            for (int i = 0; i < 4; i++)
            {
                bool ocupado = false;
                foreach (BotBody outro in BotBody.Todos)
                    if (outro != null && outro != _corpo && Vector3.Distance(outro.transform.position, lugar) < 0.8f)
                    {
                        ocupado = true;
                        break;
                    }
                if (!ocupado) return lugar;
                lugar += lado * (i % 2 == 0 ? 0.9f : -0.9f) * (i + 1);
            }
            return lugar;
        }

        private void TrocarDeAssento()
        {
            // On a boat he looks for the free bench closest to the old one; anywhere else he just
            // stands up.
            Chair antiga = _cadeira;
            if (_barco != null)
            {
                Chair melhor = null;
                float melhorDist = float.MaxValue;
                foreach (Chair banco in _barco.GetComponentsInChildren<Chair>())
                {
                    if (banco == antiga || !banco.m_inShip || banco.m_attachPoint == null || AssentoOcupado(banco)) continue;
                    // If the old chair is gone, the bot's own position is used instead of its
                    // seat.
                    float d = Vector3.Distance(banco.m_attachPoint.position, antiga ? antiga.m_attachPoint.position : transform.position);
                    if (d < melhorDist)
                    {
                        melhorDist = d;
                        melhor = banco;
                    }
                }
                if (melhor != null)
                {
                    // The old bench's animation bool is cleared before the new one is set.
                    if (_h && _h.m_zanim != null && antiga && !string.IsNullOrEmpty(antiga.m_attachAnimation))
                        _h.m_zanim.SetBool(antiga.m_attachAnimation, false);
                    _cadeira = melhor;
                    MarcarAssento(melhor);
                    if (_h && _h.m_zanim != null)
                        _h.m_zanim.SetBool(melhor.m_attachAnimation, true);
                    Grudar();
                    Plugin.Log.LogInfo("Bot: outro bot pegou o mesmo banco do barco; troquei de banco.");
                    return;
                }

                // No free bench: stand up without the forward step and take a spot 0.9 m to the
                // boat's right of the old bench, stored in boat-local space.
                Levantar(false);
                Vector3 emPe = antiga && antiga.m_attachPoint
                    ? antiga.m_attachPoint.position + _barco.transform.right * 0.9f + Vector3.up * 0.2f
                    : _barco.transform.position + Vector3.up * 1f;
                _pontoNoBarco = _barco.transform.InverseTransformPoint(emPe);
                _emPeNoBarco = true;
                PrenderNoBarco();
                Plugin.Log.LogInfo("Bot: outro bot pegou o mesmo banco do barco; vou em pé.");
                return;
            }
            Levantar();
            Plugin.Log.LogInfo("Bot: outro bot pegou a mesma cadeira; levantei.");
        }

        // ------------------------------------------------------------ caminho

        private static int MascaraChao
        {
            get
            {
                // Mask of everything walkable or blocking, built on first read; 0 marks not built
                // yet.
                if (s_mascaraChao == 0)
                    s_mascaraChao = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain", "vehicle");
                return s_mascaraChao;
            }
        }

        private void RegistrarPegada(Player dono)
        {
            // Only footprints on solid ground count: the owner must not be swimming, attached,
            // teleporting or standing on a ship.
            if (dono == null || dono.IsDead() || dono.IsTeleporting() || !dono.IsOnGround() || dono.IsSwimming()
                || dono.IsAttached() || dono.GetStandingOnShip() != null)
                return;

            Vector3 pos = dono.transform.position;
            if (_pegadas.Count > 0)
            {
                // Distance to the newest footprint decides. Over 15 m breaks the trail, which is
                // cleared along with the target index. Under 0.7 m adds nothing.
                float d = Vector3.Distance(_pegadas[_pegadas.Count - 1], pos);
                if (d > 15f)
                {
                    _pegadas.Clear();
                    _pegadaAlvo = -1;
                }
                else if (d < EspacoEntrePegadas)
                    return;
            }
            _pegadas.Add(pos);
            // Each new footprint is also offered to AprenderLugar, which keeps it only when it is
            // near home.
            AprenderLugar(pos);
            // Over 90 entries the oldest one goes, and the target index shifts down with it.
            if (_pegadas.Count > MaxPegadas)
            {
                _pegadas.RemoveAt(0);
                if (_pegadaAlvo > 0) _pegadaAlvo--;
            }
        }

        private bool IrPelasPegadas(bool correr)
        {
            if (_pegadas.Count == 0) return false;
            Vector3 aqui = transform.position;

            // Re-picks every 0.25 s, or when the index is invalid. It scans back from the newest
            // footprint and takes the first one within 15 m that DaPraIrReto accepts.
            if (Time.time >= _proximaEscolhaPegada || _pegadaAlvo < 0 || _pegadaAlvo >= _pegadas.Count)
            {
                _proximaEscolhaPegada = Time.time + 0.25f;
                int escolhida = -1;
                for (int i = _pegadas.Count - 1; i >= 0; i--)
                {
                    if (Utils.DistanceXZ(_pegadas[i], aqui) > 15f || !DaPraIrReto(aqui, _pegadas[i])) continue;
                    escolhida = i;
                    break;
                }
                // If none qualifies, the current footprint is kept when it is within 4 m.
                // Otherwise the index becomes -1 and the caller falls back to something else.
                if (escolhida < 0 && _pegadaAlvo >= 0 && _pegadaAlvo < _pegadas.Count
                    && Utils.DistanceXZ(_pegadas[_pegadaAlvo], aqui) < 4f)
                    escolhida = _pegadaAlvo;
                _pegadaAlvo = escolhida;
            }
            if (_pegadaAlvo < 0) return false;

            Vector3 alvo = _pegadas[_pegadaAlvo];
            // Within 0.5 m of the target footprint, move on to the next newer one.
            if (Utils.DistanceXZ(alvo, aqui) < 0.5f && _pegadaAlvo < _pegadas.Count - 1)
            {
                _pegadaAlvo++;
                alvo = _pegadas[_pegadaAlvo];
            }
            Ir(alvo, correr);
            return true;
        }

        private bool DaPraIrReto(Vector3 de, Vector3 ate)
        {
            // Slope comes first: the allowed climb is 0.5 m plus 1.05 per metre of distance, so 2
            // m away allows up to 2.6 m. Drops of more than 2.5 m fail.
            float dist = Utils.DistanceXZ(de, ate);
            float subida = ate.y - de.y;
            if (subida > 0.5f + dist * 1.05f || subida < -2.5f) return false;

            int mascara = MascaraChao;
            Vector3 inicio = de + Vector3.up * 0.9f;
            Vector3 fim = ate + Vector3.up * 0.9f;
            // Two line casts, at 0.9 m and 1.5 m above the feet, catch low and head-height
            // obstacles.
            if (Physics.Linecast(inicio, fim, mascara, QueryTriggerInteraction.Ignore)) return false;
            if (Physics.Linecast(de + Vector3.up * 1.5f, ate + Vector3.up * 1.5f, mascara, QueryTriggerInteraction.Ignore)) return false;

            Vector3 rumo = fim - inicio;
            float tam = rumo.magnitude;
            // A 0.3 m sphere swept at 0.9 m height catches gaps too narrow for the body.
            if (tam > 0.05f && Physics.SphereCast(inicio, 0.3f, rumo / tam, out _, tam, mascara, QueryTriggerInteraction.Ignore))
                return false;

            // buraco no meio do caminho
            if (dist > 1.5f && !Physics.Raycast((de + ate) * 0.5f + Vector3.up * 1f, Vector3.down, 3.5f, mascara, QueryTriggerInteraction.Ignore))
                return false;
            return true;
        }

        private bool CalcularCaminho(Vector3 ponto)
        {
            float agora = Time.time;
            // Throttle: recompute after 0.25 s when the target moved over 1 m (squared distance
            // over 1), else after 0.5 s. In between, the cached result is returned.
            bool mudou = (ponto - _caminhoAlvo).sqrMagnitude > 1f;
            if (agora - _caminhoEm < (mudou ? 0.25f : 0.5f)) return _caminhoOk;

            _caminhoEm = agora;
            _caminhoAlvo = ponto;
            // The game pathfinder fills _caminho. On failure the list is emptied, so stale
            // waypoints are not followed.
            _caminhoOk = Pathfinding.instance != null
                && Pathfinding.instance.GetPath(transform.position, ponto, _caminho, m_pathAgentType, false, true, false);
            if (!_caminhoOk) _caminho.Clear();

            // A path counts as partial when it was found but is empty, or its end misses the
            // target by over 1.5 m sideways or 2 m vertically.
            _caminhoParcial = _caminhoOk && (_caminho.Count == 0
                || Utils.DistanceXZ(_caminho[_caminho.Count - 1], ponto) > 1.5f
                || Mathf.Abs(_caminho[_caminho.Count - 1].y - ponto.y) > 2f);

            // Drop the first waypoint if the bot is already standing on it.
            if (_caminho.Count > 1 && Utils.DistanceXZ(_caminho[0], transform.position) < 0.3f)
                _caminho.RemoveAt(0);
            return _caminhoOk;
        }

        private void EsquecerCaminho()
        {
            // -99 makes the elapsed time exceed any throttle, so the next CalcularCaminho queries
            // again.
            _caminhoEm = -99f;
        }

        private void SeguirCaminho(Vector3 ponto, bool correr)
        {
            Vector3 aqui = transform.position;
            float raioChegada = correr ? 0.6f : 0.4f;
            // Reached waypoints are popped: within 0.6 m when running, 0.4 m when walking, and
            // within 1.5 m of height.
            while (_caminho.Count > 0 && Utils.DistanceXZ(_caminho[0], aqui) < raioChegada && Mathf.Abs(_caminho[0].y - aqui.y) < 1.5f)
                _caminho.RemoveAt(0);

            // Every 0.2 s the first waypoint is skipped when the second one can be reached in a
            // straight line.
            if (_caminho.Count >= 2 && Time.time >= _proximoAtalho)
            {
                _proximoAtalho = Time.time + 0.2f;
                if (DaPraIrReto(aqui, _caminho[1]))
                    _caminho.RemoveAt(0);
            }

            // With no waypoints left, head straight for the target.
            Vector3 proximo = _caminho.Count > 0 ? _caminho[0] : ponto;

            // curva fechada: anda em vez de correr
            if (correr && _caminho.Count >= 2 && Utils.DistanceXZ(proximo, aqui) < 2f)
            {
                // The angle is taken between the flat leg to the next waypoint and the leg after
                // it. Over 60° while within 2 m turns running into walking.
                Vector3 ida = proximo - aqui;
                ida.y = 0f;
                Vector3 depois = _caminho[1] - proximo;
                depois.y = 0f;
                if (Vector3.Angle(ida, depois) > 60f) correr = false;
            }
            Ir(proximo, correr);
        }

        private void Ir(Vector3 alvo, bool correr)
        {
            Vector3 rumo = alvo - transform.position;
            rumo.y = 0f;
            // Already on the point: stop, rather than normalize a zero vector.
            if (rumo.sqrMagnitude < 0.0001f)
            {
                StopMoving();
                return;
            }
            MoveTowards(rumo.normalized, correr);
        }

        private void Desenroscar(Vector3 rumo, Vector3 alvo)
        {
            // Each call counts one more stuck event; callers give up after 2.
            _travadas++;
            LogCaminho($"travou ({_travadas}x); passo pro lado");

            Vector3 olho = transform.position + Vector3.up * 1f;
            Vector3 lado = Vector3.Cross(Vector3.up, rumo).normalized;
            int mascara = MascaraChao;
            // Free space is measured with 2 m rays to each side at 1 m height; no hit counts as 2
            // m.
            float livreDireita = Physics.Raycast(olho, lado, out RaycastHit hitDireita, 2f, mascara, QueryTriggerInteraction.Ignore)
                ? hitDireita.distance : 2f;
            float livreEsquerda = Physics.Raycast(olho, -lado, out RaycastHit hitEsquerda, 2f, mascara, QueryTriggerInteraction.Ignore)
                ? hitEsquerda.distance : 2f;
            // He goes to the side with more than 0.2 m of extra room; near-equal sides alternate
            // by the parity of the stuck count. E.g. right 2.0 m and left 1.0 m goes right.
            bool praDireita = livreDireita > livreEsquerda + 0.2f
                || (Mathf.Abs(livreDireita - livreEsquerda) <= 0.2f && _travadas % 2 == 0);
            // The direction is mostly sideways with a small backward part, normalized, and held
            // for 0.6 s.
            _desvio = ((praDireita ? lado : -lado) * 0.85f - rumo * 0.35f).normalized;
            _desviarAte = Time.time + 0.6f;

            // degrau baixo na frente, ou o alvo um pouco acima: pula
            bool degrau = Physics.Raycast(transform.position + Vector3.up * 0.4f, rumo, 1f, mascara, QueryTriggerInteraction.Ignore)
                && !Physics.Raycast(transform.position + Vector3.up * 1.4f, rumo, 1.2f, mascara, QueryTriggerInteraction.Ignore);
            // A low step blocks the ray at 0.4 m but not at 1.4 m. Such a step, or a target 0.4 to
            // 1.8 m higher, calls for a jump at most every 1.5 s, and the side-step then shrinks
            // to 0.25 s.
            float subida = alvo.y - transform.position.y;
            bool alvoAcima = subida > 0.4f && subida < 1.8f;
            if ((degrau || alvoAcima) && Time.time >= _proximoPulo)
            {
                _h.Jump();
                _proximoPulo = Time.time + 1.5f;
                _desviarAte = Time.time + 0.25f;
            }
            // The path is queried again after the side-step.
            EsquecerCaminho();
        }

        private void VerSePrecisaTeleportar(Player dono, float distancia, float parar)
        {
            float agora = Time.time;
            Vector3 aqui = transform.position;
            // The stuck clock restarts when close to the owner, after moving over 2 m from the
            // stuck spot, or after a pause in following of over 1 s.
            if (distancia <= parar + 1f || Vector3.Distance(aqui, _presoEm) > 2f || agora - _ultimoSeguir > 1f)
            {
                _presoEm = aqui;
                _presoDesde = agora;
            }
            _ultimoSeguir = agora;

            // Teleporting needs the config flag, 30 s stuck, and the owner at least 4 m beyond the
            // stop distance.
            if (!Plugin.TeleportarSePreso.Value || agora - _presoDesde < SegundosPreso || distancia < parar + 4f) return;
            // Never into water, into the air or onto a ship.
            if (dono.IsSwimming() || !dono.IsOnGround() || dono.GetStandingOnShip() != null) return;

            // After the teleport, the old trail and path no longer fit the new position, so both
            // are cleared.
            BotManager.TrazerProLadoDoDono();
            _presoEm = transform.position;
            _presoDesde = agora;
            _pegadas.Clear();
            _pegadaAlvo = -1;
            EsquecerCaminho();
            Plugin.Log.LogInfo($"Bot: ficou {SegundosPreso:0} s preso no mesmo lugar a {distancia:0} m do dono; apareceu do lado dele.");
        }

        private void LogCaminho(string texto)
        {
            // Path logs appear at most every 5 s; lines inside the window are dropped.
            if (Time.time < _proximoLogCaminho) return;
            _proximoLogCaminho = Time.time + 5f;
            Plugin.Log.LogInfo($"Bot andando: {texto} (pegadas guardadas: {_pegadas.Count}).");
        }

        // ------------------------------------------------------------ carroça

        public bool PuxandoCarroca => _carroca != null && !_indoPraCarroca;
        /// <summary>
        /// True while a cart reference exists, whether attached or still on the way to it.
        /// </summary>
        public bool TemCarroca => _carroca != null;

        public string PegarCarroca(Player dono)
        {
            // Called again with a cart engaged, it acts as a toggle and releases it.
            if (_carroca != null)
            {
                SoltarCarroca(true);
                return null;
            }

            Vagon melhor = null;
            float melhorDist = 25f;
            foreach (Vagon v in Vagon.m_instances)
            {
                if (v == null || v.m_nview == null || !v.m_nview.IsValid()) continue;
                float d = Vector3.Distance(v.transform.position, transform.position);
                // Distance is the smaller of bot-to-cart and owner-to-cart, so a cart near either
                // one counts, up to 25 m.
                if (dono) d = Mathf.Min(d, Vector3.Distance(v.transform.position, dono.transform.position));
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = v;
                }
            }

            // A null return means the request was accepted; a text return explains the refusal.
            if (melhor == null)
            {
                _corpo.Falar(Tr.T("Não vejo carroça aqui perto."), 6f, true);
                return Tr.T("Nenhuma carroça perto (até 25 m).");
            }
            // A cart attached to another character is refused.
            if (melhor.IsAttached() && !melhor.IsAttached(_h))
            {
                _corpo.Falar(Tr.T("Essa carroça já tá engatada em alguém."), 6f, true);
                return Tr.T("A carroça já está sendo puxada.");
            }

            // Only marked here. CuidarDaCarroca walks over and attaches over the following frames.
            _carroca = melhor;
            _indoPraCarroca = true;
            _carrocaDesistirEm = Time.time + 25f;
            _corpo.Falar(Tr.T("Deixa que eu puxo!"), 5f, true);
            return null;
        }

        public void SoltarCarroca(bool falar)
        {
            // State is cleared first so no later frame keeps trying. The cart is detached only
            // when attached to this humanoid, after claiming network ownership.
            Vagon v = _carroca;
            _carroca = null;
            _indoPraCarroca = false;
            if (v != null && v.m_nview != null && v.m_nview.IsValid() && v.IsAttached(_h))
            {
                if (!v.m_nview.IsOwner()) v.m_nview.ClaimOwnership();
                v.Detach();
            }
            if (falar && _corpo)
                _corpo.Falar(Tr.T("Soltei a carroça."), 5f, true);
        }

        private bool CuidarDaCarroca(float dt)
        {
            if (_carroca == null) return false;
            // A destroyed or invalid cart is forgotten without a word.
            if (!_carroca || _carroca.m_nview == null || !_carroca.m_nview.IsValid())
            {
                _carroca = null;
                _indoPraCarroca = false;
                return false;
            }

            // Already pulling: the hitch is still checked, but false is returned so following
            // keeps moving the bot.
            if (!_indoPraCarroca)
            {
                if (!_carroca.IsAttached(_h))
                {
                    _carroca = null;
                    if (_corpo) _corpo.Falar(Tr.T("Ih, soltou a carroça!"), 5f, true);
                }
                return false;
            }

            if (Time.time > _carrocaDesistirEm)
            {
                _carroca = null;
                _indoPraCarroca = false;
                if (_corpo) _corpo.Falar(Tr.T("Não consegui engatar a carroça."), 5f, true);
                return false;
            }

            // The hitch point is the attach point minus its offset.
            Vector3 engate = _carroca.m_attachPoint.position - _carroca.m_attachOffset;
            float dist = Horizontal(transform.position, engate);
            // Until CanAttach accepts, he walks to the hitch, running beyond 8 m, and stops within
            // 0.5 m.
            if (!_carroca.CanAttach(gameObject))
            {
                Pose(null);
                Andar(dt, engate, 0.3f, dist > 8f);
                if (dist < 0.5f) StopMoving();
                return true;
            }

            StopMoving();
            // When ownership is elsewhere it is claimed, and attaching waits for a later frame.
            if (!_carroca.m_nview.IsOwner())
            {
                _carroca.m_nview.ClaimOwnership();
                return true;
            }

            // The bot faces away from the cart before AttachTo.
            Vector3 costas = transform.position - _carroca.transform.position;
            costas.y = 0f;
            if (costas.sqrMagnitude > 0.01f)
                transform.rotation = Quaternion.LookRotation(costas.normalized);
            _carroca.AttachTo(gameObject);
            _indoPraCarroca = false;
            if (_corpo) _corpo.Falar(Tr.T("Engatei! Pode ir que eu levo."), 5f, true);
            Plugin.Log.LogInfo("Bot engatou a carroça.");
            return true;
        }

        // ------------------------------------------------------------ lugares da casa

        private static void CarregarLugares(Vector3 casa)
        {
            // Loading is skipped when the list was already loaded for a home within 0.5 m (squared
            // 0.25). The home is recorded before parsing, so a missing or mismatched entry leaves
            // the list empty until spots are learned again.
            if (s_lugaresDaCasa.HasValue && (s_lugaresDaCasa.Value - casa).sqrMagnitude < 0.25f) return;
            s_lugaresDaCasa = casa;
            s_lugares.Clear();

            BotState estado = BotManager.Estado;
            // The format is the home as x:y:z, a '|', then spots as x,y,z joined by ';'.
            if (estado == null || !estado.Extras.TryGetValue(ChaveLugares, out string texto) || string.IsNullOrEmpty(texto))
                return;
            string[] partes = texto.Split('|');
            // Saved data for a home more than 0.5 m away is ignored.
            if (partes.Length != 2 || !LerPonto(partes[0], ':', out Vector3 salvaEm) || (salvaEm - casa).sqrMagnitude > 0.25f)
                return;
            // Spots that fail to parse are skipped one by one.
            foreach (string p in partes[1].Split(';'))
                if (LerPonto(p, ',', out Vector3 lugar))
                    s_lugares.Add(lugar);
        }

        private static void SalvarLugares(Vector3 casa)
        {
            BotState estado = BotManager.Estado;
            if (estado == null) return;
            // The whole list is rewritten every time a spot is added.
            var sb = new StringBuilder();
            sb.Append(Ponto(casa, ':')).Append('|');
            for (int i = 0; i < s_lugares.Count; i++)
            {
                if (i > 0) sb.Append(';');
                sb.Append(Ponto(s_lugares[i], ','));
            }
            estado.Extras[ChaveLugares] = sb.ToString();
        }

        private static string Ponto(Vector3 v, char sep)
        {
            // One decimal in invariant culture; e.g. (12.34, 5, -3.06) with ':' becomes
            // 12.3:5.0:-3.1.
            return v.x.ToString("0.0", CultureInfo.InvariantCulture) + sep
                + v.y.ToString("0.0", CultureInfo.InvariantCulture) + sep
                + v.z.ToString("0.0", CultureInfo.InvariantCulture);
        }

        private static bool LerPonto(string s, char sep, out Vector3 v)
        {
            // Exactly three parts, each parsed in invariant culture; otherwise false with v left
            // at zero.
            v = Vector3.zero;
            string[] p = s.Split(sep);
            if (p.Length != 3) return false;
            if (!float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                || !float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)
                || !float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float z))
                return false;
            v = new Vector3(x, y, z);
            return true;
        }

        /// <summary>Guarda por onde o dono anda em casa; são os lugares bons pro bot passear.</summary>
        private static void AprenderLugar(Vector3 p)
        {
            Vector3? casa = BotManager.Casa;
            // Only spots within 14 m horizontally and 8 m vertically of the home point are
            // learned.
            if (!casa.HasValue || Horizontal(p, casa.Value) > RaioDaCasa || Mathf.Abs(p.y - casa.Value.y) > 8f) return;
            CarregarLugares(casa.Value);
            // A spot closer than 1.5 m (squared 2.25) to a known one is skipped.
            foreach (Vector3 l in s_lugares)
                if ((l - p).sqrMagnitude < 2.25f) return;
            s_lugares.Add(p);
            // Above 80 entries a random spot is removed, and then everything is saved.
            if (s_lugares.Count > MaxLugares)
                s_lugares.RemoveAt(UnityEngine.Random.Range(0, s_lugares.Count));
            SalvarLugares(casa.Value);
        }

        private static bool AcharChao(Vector3 p, float alturaRef, out Vector3 chao)
        {
            chao = p;
            // The ray starts 1.8 m above the reference height and goes 4 m down, spanning +1.8 to
            // -2.2 m. A hit more than 2.2 m from the reference fails.
            if (!Physics.Raycast(new Vector3(p.x, alturaRef + 1.8f, p.z), Vector3.down, out RaycastHit hit, 4f, MascaraChao, QueryTriggerInteraction.Ignore))
                return false;
            if (Mathf.Abs(hit.point.y - alturaRef) > 2.2f) return false;
            chao = hit.point;
            return true;
        }

        private static bool CabeOCorpo(Vector3 chao)
        {
            // A capsule from 0.55 m to 1.6 m above the ground, radius 0.35, is tested against
            // ground layers and characters.
            int mascara = MascaraChao | LayerMask.GetMask("character", "character_net", "character_ghost", "character_noenv");
            return !Physics.CheckCapsule(chao + Vector3.up * 0.55f, chao + Vector3.up * 1.6f, 0.35f, mascara, QueryTriggerInteraction.Ignore);
        }

        private bool ChegaLa(Vector3 destino)
        {
            if (Pathfinding.instance == null) return false;
            // Uses the shared scratch list. Success needs a path ending within 1 m sideways and
            // 1.5 m vertically of the destination.
            if (!Pathfinding.instance.GetPath(transform.position, destino, s_caminhoTeste, m_pathAgentType, true, true, false)) return false;
            if (s_caminhoTeste.Count == 0) return false;
            Vector3 fim = s_caminhoTeste[s_caminhoTeste.Count - 1];
            return Horizontal(fim, destino) < 1f && Mathf.Abs(fim.y - destino.y) < 1.5f;
        }

        private bool LugarBom(Vector3 p, float alturaRef, out Vector3 chao)
        {
            // Cheapest tests first; ChegaLa queries the pathfinder.
            return AcharChao(p, alturaRef, out chao) && CabeOCorpo(chao) && ChegaLa(chao);
        }

        private Vector3? EscolherLugarDaCasa(Vector3 casa)
        {
            CarregarLugares(casa);

            // In rain a covered spot is preferred. When none is found, the covered search is
            // skipped for 30 s.
            if (EnvMan.IsWet() && Time.time > _semAbrigoAte)
            {
                Vector3? coberto = LugarCoberto(casa);
                if (coberto.HasValue) return coberto;
                _semAbrigoAte = Time.time + 30f;
            }

            // de noite, perto do fogo
            if (EnvMan.IsNight())
            {
                // At night it tries up to 8 random spots on a 1.6 to 2.8 m ring around the nearest
                // burning fire within 15 m.
                Fireplace fogo = FogoAceso(casa, 15f);
                if (fogo != null)
                {
                    Vector3 centro = fogo.transform.position;
                    for (int i = 0; i < 8; i++)
                    {
                        Vector2 r = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(1.6f, 2.8f);
                        if (LugarBom(centro + new Vector3(r.x, 0f, r.y), centro.y, out Vector3 chao))
                            return chao;
                    }
                }
            }

            // Otherwise a learned spot, then a random one; both may fail, leaving null.
            return LugarConhecido(casa, null) ?? LugarSorteado(casa);
        }

        private Vector3? LugarConhecido(Vector3 casa, Func<Vector3, bool> filtro)
        {
            if (s_lugares.Count == 0) return null;
            Vector3 aqui = transform.position;
            // Ten random picks, skipping spots within 3 m of the bot or rejected by the filter.
            // Each one is tested at its own height.
            for (int i = 0; i < 10; i++)
            {
                Vector3 l = s_lugares[UnityEngine.Random.Range(0, s_lugares.Count)];
                if (Horizontal(l, aqui) < 3f) continue;
                if (filtro != null && !filtro(l)) continue;
                if (LugarBom(l, l.y, out Vector3 chao)) return chao;
            }
            return null;
        }

        private Vector3? LugarSorteado(Vector3 casa)
        {
            for (int i = 0; i < 10; i++)
            {
                // Ten random points within 8 m of home. The reference height alternates between
                // home height and the bot's height, so other floors can match.
                Vector2 r = UnityEngine.Random.insideUnitCircle * 8f;
                Vector3 p = casa + new Vector3(r.x, 0f, r.y);
                float altura = i % 2 == 0 ? casa.y : transform.position.y;
                if (Horizontal(p, transform.position) < 2.5f) continue;
                if (LugarBom(p, altura, out Vector3 chao)) return chao;
            }
            return null;
        }

        private static bool Coberto(Vector3 chao)
        {
            // Cover is sampled 1 m above the ground point.
            Cover.GetCoverForPoint(chao + Vector3.up * 1f, out _, out bool debaixo);
            return debaixo;
        }

        private Vector3? LugarCoberto(Vector3 casa)
        {
            // Learned covered spots first, then 14 random points within 10 m of home.
            Vector3? conhecido = LugarConhecido(casa, Coberto);
            if (conhecido.HasValue) return conhecido;
            for (int i = 0; i < 14; i++)
            {
                Vector2 r = UnityEngine.Random.insideUnitCircle * 10f;
                Vector3 p = casa + new Vector3(r.x, 0f, r.y);
                float altura = i % 2 == 0 ? casa.y : transform.position.y;
                if (AcharChao(p, altura, out Vector3 chao) && Coberto(chao) && CabeOCorpo(chao) && ChegaLa(chao))
                    return chao;
            }
            return null;
        }

        private Vector3 PontoDaCasa(Vector3 casa)
        {
            CarregarLugares(casa);
            Vector3? melhor = null;
            // Nearest learned spot within 5 m of the home point.
            float melhorDist = 5f;
            foreach (Vector3 l in s_lugares)
            {
                float d = Vector3.Distance(l, casa);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = l;
                }
            }
            if (melhor.HasValue) return melhor.Value;

            // Else eight directions 45° apart at 1.8 m, taking the first with ground and room;
            // else the home point itself.
            for (int i = 0; i < 8; i++)
            {
                float ang = i * 45f * Mathf.Deg2Rad;
                if (AcharChao(casa + new Vector3(Mathf.Cos(ang), 0f, Mathf.Sin(ang)) * 1.8f, casa.y, out Vector3 chao) && CabeOCorpo(chao))
                    return chao;
            }
            return casa;
        }

        private bool ChegaNaCadeira(Chair c)
        {
            // The stand point is 0.8 m in front of the seat, with forward flattened. It must have
            // ground under it and a full path to it.
            Transform ponto = c.m_attachPoint;
            Vector3 frente = Vector3.ProjectOnPlane(ponto.forward, Vector3.up).normalized;
            return AcharChao(ponto.position + frente * 0.8f, ponto.position.y, out Vector3 chao) && ChegaLa(chao);
        }

        // ------------------------------------------------------------ coleta

        private bool Coletar(float dt, Player dono, bool donoOk, Vector3? fixo)
        {
            // Forced pickup after a job runs even when collection is off in config.
            bool forcada = Time.time < _coletaForcadaAte;
            // Seated, or standing on a boat, he does not collect.
            if ((!Plugin.ColetaLigada.Value && !forcada) || _corpo == null || _corpo.MochilaInv == null || Sentado)
            {
                _itemAlvo = null;
                return false;
            }

            // Two radii apply: _raioBusca around the bot and raioCentro around an anchor. After
            // work it is 14 m around the work spot, at home 12 m around the fixed point, and while
            // following 10 m around the owner.
            _raioBusca = forcada ? RaioDaCasa : Plugin.ColetaRaio.Value;
            Vector3 centro;
            float raioCentro;
            if (forcada)
            {
                centro = _coletaForcadaCentro;
                raioCentro = RaioDaCasa;
            }
            else if (BotManager.EmCasa && fixo.HasValue)
            {
                centro = fixo.Value;
                raioCentro = 12f;
            }
            else if (!fixo.HasValue && donoOk)
            {
                centro = dono.transform.position;
                raioCentro = 10f;
            }
            else
            {
                // Fixed point away from home, or no owner: no pickup.
                _itemAlvo = null;
                return false;
            }

            // A target that stopped qualifying is dropped. A new search happens at most every 0.5
            // s.
            if (_itemAlvo != null && !ItemValido(_itemAlvo, centro, raioCentro))
                _itemAlvo = null;

            if (_itemAlvo == null)
            {
                if (Time.time < _proximaBuscaItem) return false;
                _proximaBuscaItem = Time.time + 0.5f;
                _itemAlvo = AcharItem(centro, raioCentro);
                if (_itemAlvo == null) return false;
                _itemDesistirEm = Time.time + 8f;
            }

            // After 8 s without picking it up, the item is ignored for 30 s.
            if (Time.time > _itemDesistirEm)
            {
                Ignorar(_itemAlvo, 30f);
                _itemAlvo = null;
                StopMoving();
                return false;
            }

            Vector3 pos = _itemAlvo.transform.position;
            float dist = Horizontal(transform.position, pos);
            // He walks until within 1.1 m horizontally, running beyond 6 m.
            if (dist > 1.1f)
            {
                Andar(dt, pos, 0.5f, dist > 6f);
                return true;
            }
            StopMoving();
            // Too far vertically: he stays here, still taking the frame, until it is reachable or
            // the 8 s deadline passes.
            if (Mathf.Abs(pos.y - transform.position.y) > 2f) return true;
            Pegar(_itemAlvo);
            return true;
        }

        private bool ItemValido(ItemDrop d, Vector3 centro, float raioCentro)
        {
            // Drops that are not auto-pickup, are pieces, are quest items, sit in tar, or are
            // being ignored are rejected.
            if (!d || !d.m_autoPickup || d.IsPiece()) return false;
            if (d.m_nview == null || !d.m_nview.IsValid()) return false;
            if (_itensIgnorados.TryGetValue(d, out float ate) && Time.time < ate) return false;
            Vector3 pos = d.transform.position;
            if (Horizontal(pos, centro) > raioCentro) return false;
            // A drop must be within raioCentro of the anchor horizontally and within the bot
            // radius plus 2 m in 3D.
            if (Vector3.Distance(pos, transform.position) > _raioBusca + 2f) return false;
            if (d.InTar()) return false;
            ItemDrop.ItemData item = d.m_itemData;
            return item != null && item.m_shared != null && !item.m_shared.m_questItem;
        }

        private ItemDrop AcharItem(Vector3 centro, float raioCentro)
        {
            ItemDrop melhor = null;
            // Picks the nearest valid drop within _raioBusca that fits. If a closer valid drop did
            // not fit and none fits at all, the bag-full line is spoken.
            float melhorDist = _raioBusca;
            bool naoCabe = false;
            float peso = PesoAtual();
            float pesoMax = PesoMaximo();
            foreach (ItemDrop d in ItemDrop.s_instances)
            {
                if (!ItemValido(d, centro, raioCentro)) continue;
                float dist = Vector3.Distance(d.transform.position, transform.position);
                if (dist >= melhorDist) continue;
                // The drop's data is loaded before it is measured.
                d.Load();
                if (!Cabe(d.m_itemData, peso, pesoMax))
                {
                    naoCabe = true;
                    continue;
                }
                melhor = d;
                melhorDist = dist;
            }
            if (melhor == null && naoCabe) AvisarCheio();
            return melhor;
        }

        private void Pegar(ItemDrop d)
        {
            // Without pickup rights the bot requests ownership and retries on a later frame.
            if (!d.CanPickup())
            {
                d.RequestOwn();
                return;
            }
            d.Load();
            ItemDrop.ItemData item = d.m_itemData;
            Inventory mochila = _corpo.MochilaInv;
            // Capacity is rechecked on contact; when full, the drop is ignored for 20 s and the
            // warning plays.
            if (!Cabe(item, PesoAtual(), PesoMaximo()))
            {
                Ignorar(d, 20f);
                _itemAlvo = null;
                AvisarCheio();
                return;
            }

            // Stack size is read before AddItem for the diary count.
            int qtd = item.m_stack;
            if (mochila.AddItem(item))
            {
                VidaBot.Contar(Diario.Coletados, qtd);
                VidaBot.AoPegar(item);
                if (_h && _h.m_pickupEffects != null)
                    _h.m_pickupEffects.Create(transform.position, Quaternion.identity);
                // On success the world drop is destroyed through ZNetScene. A failed add ignores
                // the drop for 20 s.
                ZNetScene.instance.Destroy(d.gameObject);
            }
            else
                Ignorar(d, 20f);
            _itemAlvo = null;
        }

        private bool Cabe(ItemDrop.ItemData item, float peso, float pesoMax)
        {
            // Needs room in the bag and total weight within the limit; e.g. 290 of 300 carried
            // plus a 15-weight item does not fit.
            return item != null && _corpo.MochilaInv.CanAddItem(item) && peso + item.GetWeight() <= pesoMax;
        }

        private float PesoAtual()
        {
            float peso = 0f;
            // Weight is the bag plus the bot's main inventory.
            if (_corpo.MochilaInv != null) peso += BotStatus.PesoDaMochila(_corpo.MochilaInv);
            if (_corpo.Inventario != null) peso += _corpo.Inventario.GetTotalWeight();
            return peso;
        }

        private float PesoMaximo()
        {
            // Falls back to 300 when there is no status object.
            return _corpo.Status != null ? _corpo.Status.PesoMax : 300f;
        }

        private void Ignorar(ItemDrop d, float segundos)
        {
            if (!d) return;
            _itensIgnorados[d] = Time.time + segundos;
            // Pruning happens only past 60 entries and removes destroyed and expired drops.
            if (_itensIgnorados.Count > 60)
            {
                var velhos = new List<ItemDrop>();
                foreach (var kv in _itensIgnorados)
                    if (!kv.Key || Time.time > kv.Value) velhos.Add(kv.Key);
                foreach (ItemDrop v in velhos) _itensIgnorados.Remove(v);
            }
        }

        private void AvisarCheio()
        {
            // At most one warning every 90 s.
            if (Time.time - _avisouCheioEm < 90f || _corpo == null) return;
            _avisouCheioEm = Time.time;
            _corpo.Falar(Tr.T("Tô cheio! Não cabe mais nada comigo."), 8f, true);
        }

        // ------------------------------------------------------------ guardar no baú

        public string ComecarAGuardar(bool avisar)
        {
            // Returns null when the run starts, or a message for the caller; avisar decides
            // whether the bot talks.
            Inventory mochila = _corpo ? _corpo.MochilaInv : null;
            if (mochila == null) return Tr.T("Seu bot não está aqui perto.");

            // Only the bag is stored, not the equipped panel items.
            if (mochila.NrOfItems() == 0)
            {
                if (avisar) _corpo.Falar(Tr.T("Não tenho nada pra guardar."), 6f, true);
                return Tr.T("A mochila do bot está vazia (o que está no painel ele não guarda).");
            }
            if (BausPerto().Count == 0)
            {
                if (avisar) _corpo.Falar(Tr.T("Não vejo baú meu aqui perto."), 6f, true);
                return Tr.T("Nenhum baú do bot perto (até {0:0} m dele). Chega perto da base.", DistanciaBaus);
            }

            // A new run clears the chest sets and the count, gets 60 s, and drops the pickup
            // target.
            _guardando = true;
            _guardarAvisar = avisar;
            _bauAlvo = null;
            _bausCheios.Clear();
            _bausJaIguais.Clear();
            _guardados = 0;
            _guardarDesistirEm = Time.time + 60f;
            _itemAlvo = null;
            if (avisar) _corpo.Falar(Tr.T("Vou guardar as coisas no baú!"), 5f, true);
            return null;
        }

        private void GuardarSozinhoEmCasa()
        {
            // Silent storing at home is tried every 60 s, when the bag has items and a chest is
            // near.
            if (Time.time < _proximoGuardarSozinho) return;
            _proximoGuardarSozinho = Time.time + 60f;
            Inventory mochila = _corpo ? _corpo.MochilaInv : null;
            if (mochila == null || mochila.NrOfItems() == 0 || BausPerto().Count == 0) return;
            ComecarAGuardar(false);
        }

        private List<Container> BausPerto()
        {
            var baus = new List<Container>();
            // The bot's own loaded chests within 50 m.
            foreach (Container c in BotManager.BausCarregados)
                if (c && Vector3.Distance(c.transform.position, transform.position) <= DistanciaBaus)
                    baus.Add(c);

            // In BausComItem mode, any player-built container within 50 m that the local player
            // may open is added too, except those on ships, carts or tombstones.
            if (Plugin.GuardarEm.Value != Plugin.OndeGuardar.BausComItem) return baus;

            Player local = Player.m_localPlayer;
            long idLocal = local ? local.GetPlayerID() : 0L;
            foreach (Container c in UnityEngine.Object.FindObjectsByType<Container>(FindObjectsSortMode.None))
            {
                if (!c || baus.Contains(c) || c.m_nview == null || !c.m_nview.IsValid()) continue;
                if (Vector3.Distance(c.transform.position, transform.position) > DistanciaBaus) continue;
                if (c.GetComponentInParent<Ship>() || c.GetComponentInParent<Vagon>() || c.GetComponent<TombStone>()) continue;
                Piece peca = c.GetComponentInParent<Piece>();
                if (peca == null || !peca.IsPlacedByPlayer() || !c.CheckAccess(idLocal)) continue;
                baus.Add(c);
            }
            return baus;
        }

        private void TerminarDeGuardar(string fala, bool bausCheios = false)
        {
            _guardando = false;
            _bauAlvo = null;
            StopMoving();
            // Requested runs always speak. Silent runs only speak about full chests, at most every
            // 300 s.
            if (fala != null && _corpo != null)
            {
                if (_guardarAvisar)
                    _corpo.Falar(fala, 7f, true);
                else if (bausCheios && Time.time - _avisouBausCheiosEm > 300f)
                {
                    _avisouBausCheiosEm = Time.time;
                    _corpo.Falar(fala, 7f, true);
                }
            }
            Plugin.Log.LogInfo($"Bot guardou {_guardados} item(ns) nos baús{(fala != null ? ": " + fala : ".")}");
        }

        private bool CuidarDeGuardar(float dt)
        {
            Inventory mochila = _corpo ? _corpo.MochilaInv : null;
            if (mochila == null)
            {
                _guardando = false;
                return false;
            }
            // An empty bag ends the run, speaking only when something was stored.
            if (mochila.NrOfItems() == 0)
            {
                TerminarDeGuardar(_guardados > 0 ? Tr.T("Guardei tudo no baú!") : null);
                return false;
            }
            if (Time.time > _guardarDesistirEm)
            {
                TerminarDeGuardar(Tr.T("Não consegui chegar no baú."));
                return false;
            }

            // A chest is chosen when none is set or the current one was marked full.
            if (_bauAlvo == null || _bausCheios.Contains(_bauAlvo))
            {
                _bauAlvo = EscolherBau(mochila);
                if (_bauAlvo == null)
                {
                    // No usable chest left: the full-chest line, which silent runs may also speak.
                    TerminarDeGuardar(_guardados > 0 ? Tr.T("Guardei o que deu, os baús encheram!") : Tr.T("Os baús estão cheios!"), true);
                    return false;
                }
            }

            Vector3 pos = _bauAlvo.transform.position;
            float dist = Horizontal(transform.position, pos);
            // He walks to 1.9 m of the chest, running beyond 8 m.
            if (dist > 1.9f)
            {
                Andar(dt, pos, 1.3f, dist > 8f);
                return true;
            }

            StopMoving();
            LookAt(pos + Vector3.up * 0.5f);
            ZNetView nview = _bauAlvo.m_nview;
            // An invalid chest is marked full, so it is not chosen again.
            if (nview == null || !nview.IsValid())
            {
                _bausCheios.Add(_bauAlvo);
                return true;
            }
            // Depositing needs ownership. A chest in use waits; otherwise ownership is claimed and
            // the deposit happens on a later frame.
            if (!nview.IsOwner())
            {
                if (_bauAlvo.IsInUse()) return true;
                nview.ClaimOwnership();
                return true;
            }

            // Items move, and the open effect plays only when something moved.
            int movidos = Depositar(mochila, _bauAlvo.GetInventory(), _bauSoIguais);
            _guardados += movidos;
            if (movidos > 0)
                _bauAlvo.m_openEffects.Create(pos, _bauAlvo.transform.rotation);

            // Leftovers mark the chest, as visited in same-only mode or else as full, and a new
            // chest is chosen next frame.
            if (mochila.NrOfItems() > 0)
            {
                if (_bauSoIguais) _bausJaIguais.Add(_bauAlvo);
                else _bausCheios.Add(_bauAlvo);
                _bauAlvo = null;
            }
            return true;
        }

        /// <summary>Prefere o baú mais perto que já tem algo igual ao da mochila.</summary>
        private Container EscolherBau(Inventory mochila)
        {
            // Chests with no room for a single unit of any bag item are skipped.
            Container comIgual = null;
            Container maisPerto = null;
            float distIgual = float.MaxValue;
            float distPerto = float.MaxValue;
            List<ItemDrop.ItemData> itens = mochila.GetAllItems();
            foreach (Container c in BausPerto())
            {
                if (_bausCheios.Contains(c)) continue;
                Inventory inv = c.GetInventory();
                if (inv == null) continue;

                bool cabeAlgo = false;
                bool temIgual = false;
                foreach (ItemDrop.ItemData item in itens)
                {
                    if (!inv.CanAddItem(item, 1)) continue;
                    cabeAlgo = true;
                    if (inv.ContainsItemByName(item.m_shared.m_name))
                    {
                        temIgual = true;
                        break;
                    }
                }
                if (!cabeAlgo) continue;
                // A chest already used in same-only mode competes only as the nearest, so
                // leftovers can go elsewhere.
                if (_bausJaIguais.Contains(c)) temIgual = false;

                float d = Vector3.Distance(c.transform.position, transform.position);
                if (temIgual && d < distIgual)
                {
                    distIgual = d;
                    comIgual = c;
                }
                if (d < distPerto)
                {
                    distPerto = d;
                    maisPerto = c;
                }
            }
            // Same-only deposits happen only in BausComItem mode with a matching chest; otherwise
            // everything that fits goes.
            _bauSoIguais = comIgual != null && Plugin.GuardarEm.Value == Plugin.OndeGuardar.BausComItem;
            return comIgual ?? maisPerto;
        }

        private static int Depositar(Inventory mochila, Inventory bau, bool soIguais = false)
        {
            int movidos = 0;
            // A copy is iterated because items leave the bag during the loop.
            var itens = new List<ItemDrop.ItemData>(mochila.GetAllItems());
            if (soIguais)
                itens.RemoveAll(it => !bau.ContainsItemByName(it.m_shared.m_name));
            // Items the chest already holds come first, so they use the space before new kinds.
            itens.Sort((a, b) => (bau.ContainsItemByName(b.m_shared.m_name) ? 1 : 0) - (bau.ContainsItemByName(a.m_shared.m_name) ? 1 : 0));
            foreach (ItemDrop.ItemData item in itens)
            {
                if (!bau.CanAddItem(item, 1)) continue;
                int antes = item.m_stack;
                bau.MoveItemToThis(mochila, item);
                // The count is the full stack when the item left the bag, else the drop in stack
                // size. E.g. a stack of 50 with 20 remaining counts 30.
                movidos += mochila.ContainsItem(item) ? antes - item.m_stack : antes;
            }
            return movidos;
        }

        // ------------------------------------------------------------ conserto

        /// <summary>Gasta a durabilidade da arma uma vez por golpe.</summary>
        public void GastarArma()
        {
            if (_h == null) return;
            Attack ataque = _h.m_currentAttack;
            // Charged once per Attack object; the same swing across several frames is ignored.
            if (ataque == null || ataque == _ataqueGasto) return;
            _ataqueGasto = ataque;
            ItemDrop.ItemData arma = _h.GetCurrentWeapon();
            if (arma == null || !arma.m_shared.m_useDurability) return;
            // The drain is scaled by the game's durability rate and floored at zero.
            arma.m_durability = Mathf.Max(0f, arma.m_durability - arma.m_shared.m_useDurabilityDrain * Game.m_durabilityRate);
        }

        public string ComecarConserto()
        {
            if (_corpo == null || _h == null) return Tr.T("Seu bot não está aqui perto.");
            // Refused while on a boat.
            if (_barco != null) return Tr.T("No barco ele não sai pra consertar. /bot sair primeiro.");

            List<ItemDrop.ItemData> gastos = ItensGastos();
            if (gastos.Count == 0)
            {
                _corpo.Falar(Tr.T("Tá tudo inteiro, não precisa consertar!"), 6f, true);
                return Tr.T("Nada do bot precisa de conserto.");
            }

            var porEstacao = new Dictionary<CraftingStation, List<ItemDrop.ItemData>>();
            _semEstacao.Clear();
            // Items are grouped by their nearest suitable station; items without one are listed by
            // localized name.
            foreach (ItemDrop.ItemData item in gastos)
            {
                CraftingStation estacao = EstacaoPara(item);
                if (estacao == null)
                {
                    string nome = Localization.instance.Localize(item.m_shared.m_name);
                    if (!_semEstacao.Contains(nome)) _semEstacao.Add(nome);
                    continue;
                }
                if (!porEstacao.TryGetValue(estacao, out var lista))
                    porEstacao[estacao] = lista = new List<ItemDrop.ItemData>();
                lista.Add(item);
            }

            // No station found for anything: nothing to do.
            if (porEstacao.Count == 0)
            {
                string fala = Tr.T("Não achei bancada nem forja perto que conserte minhas coisas.");
                _corpo.Falar(fala, 8f, true);
                return fala + Tr.T(" (precisa estar a até 100 m, com o nível certo)");
            }

            _filaConserto.Clear();
            foreach (var kv in porEstacao) _filaConserto.Add(kv);
            // Stations are visited nearest first, ordered by distance at the time of the request.
            _filaConserto.Sort((a, b) =>
                Vector3.Distance(a.Key.transform.position, transform.position)
                    .CompareTo(Vector3.Distance(b.Key.transform.position, transform.position)));

            _consertoIdx = 0;
            _consertados = 0;
            _chegouNaEstacaoEm = -1f;
            // Each station gets 60 s, and storing and pickup are cancelled.
            _consertoDesistirEm = Time.time + 60f;
            _consertando = true;
            _guardando = false;
            _itemAlvo = null;
            _corpo.Falar(Tr.T("Já volto, vou consertar minhas coisas!"), 6f, true);
            return null;
        }

        private List<ItemDrop.ItemData> ItensGastos()
        {
            var gastos = new List<ItemDrop.ItemData>();
            // Both the humanoid inventory and the bag are checked. An item counts when repairable
            // and more than 0.01 below its maximum durability.
            foreach (Inventory inv in new[] { _h.m_inventory, _corpo.MochilaInv })
            {
                if (inv == null) continue;
                foreach (ItemDrop.ItemData item in inv.GetAllItems())
                {
                    var s = item.m_shared;
                    if (s.m_useDurability && s.m_canBeReparied && item.m_durability < item.GetMaxDurability() - 0.01f)
                        gastos.Add(item);
                }
            }
            return gastos;
        }

        private CraftingStation EstacaoPara(ItemDrop.ItemData item)
        {
            Recipe receita = ObjectDB.instance ? ObjectDB.instance.GetRecipe(item) : null;
            if (receita == null) return null;
            // Either the recipe's repair station or its crafting station may do the repair.
            string conserto = receita.m_repairStation ? receita.m_repairStation.m_name : null;
            string feitaEm = receita.m_craftingStation ? receita.m_craftingStation.m_name : null;
            if (conserto == null && feitaEm == null) return null;

            CraftingStation melhor = null;
            // Only stations within DistanciaEstacao (100 m) of the bot; the nearest wins.
            float melhorDist = DistanciaEstacao;
            foreach (CraftingStation e in CraftingStation.m_allStations)
            {
                if (!e) continue;
                if (e.m_name != conserto && e.m_name != feitaEm) continue;
                // Station level is capped at 4 before comparing with the recipe minimum; e.g.
                // level 5 counts as 4.
                if (Mathf.Min(e.GetLevel(), 4) < receita.m_minStationLevel) continue;
                float d = Vector3.Distance(e.transform.position, transform.position);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = e;
                }
            }
            return melhor;
        }

        private bool CuidarDoConserto(float dt)
        {
            // Queue finished: report and hand the frame back.
            if (_consertoIdx >= _filaConserto.Count)
            {
                TerminarConserto();
                return false;
            }
            // A timed-out station is skipped.
            if (Time.time > _consertoDesistirEm)
            {
                _consertoIdx++;
                _chegouNaEstacaoEm = -1f;
                _consertoDesistirEm = Time.time + 60f;
                return true;
            }

            CraftingStation estacao = _filaConserto[_consertoIdx].Key;
            if (!estacao)
            {
                _consertoIdx++;
                return true;
            }

            Vector3 pos = estacao.transform.position;
            float dist = Horizontal(transform.position, pos);
            // He walks to 2.3 m, running beyond 8 m; leaving resets the arrival time.
            if (dist > 2.3f)
            {
                _chegouNaEstacaoEm = -1f;
                Andar(dt, pos, 1.6f, dist > 8f);
                return true;
            }

            StopMoving();
            LookAt(pos + Vector3.up * 0.8f);
            if (_chegouNaEstacaoEm < 0f) _chegouNaEstacaoEm = Time.time;
            // He waits 1.5 s at the bench before repairing.
            if (Time.time - _chegouNaEstacaoEm < 1.5f) return true;

            foreach (ItemDrop.ItemData item in _filaConserto[_consertoIdx].Value)
            {
                // Only items still carried are repaired. Durability goes to maximum and the
                // warning key is removed.
                bool comEle = _h.m_inventory.ContainsItem(item) || (_corpo.MochilaInv != null && _corpo.MochilaInv.ContainsItem(item));
                if (!comEle) continue;
                item.m_durability = item.GetMaxDurability();
                item.m_customData.Remove(BotStatus.ChaveAvisoDurabilidade);
                _consertados++;
                // An item flagged broken that sits in the bag is then offered back to be worn.
                if (item.m_customData.Remove(BotStatus.ChaveQuebrado) && _corpo.MochilaInv != null && _corpo.MochilaInv.ContainsItem(item))
                    BotEquipamento.TentarVestirDaMochila(_h, _corpo.MochilaInv, item);
            }
            estacao.m_repairItemDoneEffects.Create(pos, Quaternion.identity);
            _consertoIdx++;
            _chegouNaEstacaoEm = -1f;
            _consertoDesistirEm = Time.time + 60f;
            return true;
        }

        private void TerminarConserto()
        {
            _consertando = false;
            StopMoving();
            string fala;
            // Zero repaired reports not reaching a bench; items without a station are named.
            if (_consertados == 0)
                fala = Tr.T("Não consegui chegar na bancada pra consertar.");
            else if (_semEstacao.Count > 0)
                fala = Tr.T("Consertei o que deu! Pra {0} não achei a estação certa perto.", string.Join(", ", _semEstacao));
            else
                fala = Tr.T("Tudo consertado!");
            if (_corpo) _corpo.Falar(fala, 8f, true);
            Plugin.Log.LogInfo($"Bot consertou {_consertados} peça(s). {fala}");
        }

        // ------------------------------------------------------------ barco

        private bool CuidarDoBarco(Player dono, bool donoOk)
        {
            // Request withdrawn: disembark if aboard.
            if (!BotManager.QuerBarco)
            {
                if (_barco != null) Desembarcar(dono, donoOk);
                return false;
            }

            // Boarding happens on the first frame of the request. No boat nearby cancels the
            // request.
            if (_barco == null)
            {
                Ship barco = AcharBarco(dono, donoOk);
                if (barco == null)
                {
                    if (_corpo) _corpo.Falar(Tr.T("Cadê o barco? Chega perto de um e me chama."), 8f, true);
                    BotManager.CancelarBarco();
                    return false;
                }
                Embarcar(barco, dono, donoOk);
                return true;
            }

            // Boat destroyed or invalid: free the body and cancel.
            if (!_barco || _barco.m_nview == null || !_barco.m_nview.IsValid())
            {
                SoltarDoBarco();
                BotManager.CancelarBarco();
                return false;
            }

            // The owner being aboard arms the disembark rule. Until he has boarded, his absence is
            // tolerated.
            if (donoOk && _barco.IsPlayerInBoat(dono))
            {
                _donoJaEmbarcou = true;
                _donoForaDesde = -1f;
            }
            else if (_donoJaEmbarcou && donoOk)
            {
                // Owner off the boat for over 2.5 s after boarding: disembark and cancel.
                if (_donoForaDesde < 0f)
                    _donoForaDesde = Time.time;
                else if (Time.time - _donoForaDesde > 2.5f)
                {
                    Desembarcar(dono, donoOk);
                    BotManager.CancelarBarco();
                    return false;
                }
            }

            // Aboard: no target, no pose, no walking, body pinned.
            Largar();
            Pose(null);
            StopMoving();
            PrenderNoBarco();
            return true;
        }

        private Ship AcharBarco(Player dono, bool donoOk)
        {
            // The owner's boat first, then the nearest boat within 25 m of the bot.
            Ship local = Ship.GetLocalShip();
            if (donoOk && local != null && local.IsPlayerInBoat(dono)) return local;

            Ship melhor = null;
            float melhorDist = 25f;
            foreach (IMonoUpdater u in Ship.Instances)
            {
                Ship s = u as Ship;
                if (s == null || s.m_nview == null || !s.m_nview.IsValid()) continue;
                float d = Vector3.Distance(s.transform.position, transform.position);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = s;
                }
            }
            return melhor;
        }

        private void Embarcar(Ship barco, Player dono, bool donoOk)
        {
            // The cart is released and the seat left before boarding.
            SoltarCarroca(false);
            Levantar();
            _barco = barco;
            _donoJaEmbarcou = donoOk && barco.IsPlayerInBoat(dono);
            _donoForaDesde = -1f;

            Chair banco = null;
            float melhorDist = float.MaxValue;
            // Nearest free in-ship bench to the bot.
            foreach (Chair c in barco.GetComponentsInChildren<Chair>())
            {
                if (!c.m_inShip || c.m_attachPoint == null || AssentoOcupado(c)) continue;
                float d = Vector3.Distance(c.m_attachPoint.position, transform.position);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    banco = c;
                }
            }

            if (banco != null)
            {
                _cadeira = banco;
                MarcarAssento(banco);
                _emPeNoBarco = false;
                // The seat timer never expires on a boat.
                _sentadoAte = float.MaxValue;
                if (_h && _h.m_zanim != null)
                    _h.m_zanim.SetBool(banco.m_attachAnimation, true);
            }
            else
            {
                // No bench: stand 1 m to the owner's right if he is aboard, else 1 m above the
                // boat origin. The spot is moved off other bots and stored in boat-local space so
                // it moves with the boat.
                Vector3 lugar = donoOk && _donoJaEmbarcou
                    ? dono.transform.position + dono.transform.right * 1f
                    : barco.transform.position + Vector3.up * 1f;
                lugar = LugarSemOutroBot(lugar, barco.transform.right);
                _pontoNoBarco = barco.transform.InverseTransformPoint(lugar);
                _emPeNoBarco = true;
                _cadeira = null;
            }

            PrenderNoBarco();
            if (_corpo)
                _corpo.Falar(banco != null ? Tr.T("Bora navegar!") : Tr.T("Sem banco, vou em pé mesmo!"), 6f, true);
            Plugin.Log.LogInfo("Bot embarcou (" + (banco != null ? "sentado num banco" : "em pé") + ").");
        }

        private void PrenderNoBarco()
        {
            // A seated bot is pinned to its bench. A standing one is placed at its boat-local
            // spot, faces the boat's forward direction flattened, and is made kinematic.
            if (_barco == null) return;
            if (_cadeira != null)
            {
                Grudar();
                return;
            }
            if (!_emPeNoBarco) return;
            transform.position = _barco.transform.TransformPoint(_pontoNoBarco);
            Vector3 frente = Vector3.ProjectOnPlane(_barco.transform.forward, Vector3.up);
            if (frente.sqrMagnitude > 0.01f)
                transform.rotation = Quaternion.LookRotation(frente.normalized);
            TravarCorpo();
        }

        private void TravarCorpo()
        {
            // Velocity is zeroed before switching to kinematic; a body that is already kinematic
            // is left alone.
            Rigidbody corpo = _h ? _h.m_body : null;
            if (corpo == null || corpo.isKinematic) return;
            corpo.linearVelocity = Vector3.zero;
            corpo.angularVelocity = Vector3.zero;
            corpo.isKinematic = true;
        }

        private void Desembarcar(Player dono, bool donoOk)
        {
            bool trouxe = false;
            // Owner ashore: the bot is brought to his side, and the step forward off the bench is
            // skipped.
            if (donoOk && !_barco.IsPlayerInBoat(dono))
            {
                BotManager.TrazerProLadoDoDono();
                trouxe = true;
            }
            SoltarDoBarco(!trouxe);
            if (_corpo) _corpo.Falar(Tr.T("Terra firme!"), 5f, true);
            Plugin.Log.LogInfo("Bot desembarcou.");
        }

        private void SoltarDoBarco(bool moverPraFrenteDoBanco = true)
        {
            // 'is null' checks the C# reference, not Unity's destroyed-object test, so cleanup
            // still runs after the boat or chair was destroyed.
            if (_barco is null && !_emPeNoBarco && _cadeira is null) return;
            if (!(_cadeira is null)) Levantar(moverPraFrenteDoBanco);
            _emPeNoBarco = false;
            _barco = null;
            // Physics is restored: non-kinematic, with gravity.
            Rigidbody corpo = _h ? _h.m_body : null;
            if (corpo)
            {
                corpo.isKinematic = false;
                corpo.useGravity = true;
            }
        }

        private void LateUpdate()
        {
            // LateUpdate runs after all Update calls of the frame, so the pin below overrides
            // movement applied earlier.
            SoltarSeSumiu();
            VerSeDividoOAssento();
            if (_barco != null)
            {
                PrenderNoBarco();
                return;
            }
            if (_cadeira != null) Grudar();
        }

        /// <summary>Barco ou banco descarregado: destrava o corpo.</summary>
        private void SoltarSeSumiu()
        {
            // A stored reference whose Unity object was destroyed is not null by 'is null', yet
            // converts to false.
            bool barcoSumiu = !(_barco is null) && !_barco;
            bool bancoSumiu = !(_cadeira is null) && !_cadeira;
            if (!barcoSumiu && !bancoSumiu) return;
            if (barcoSumiu) SoltarDoBarco(false);
            else Levantar(false);
            Plugin.Log.LogInfo(barcoSumiu
                ? "Bot: o barco sumiu (área descarregada); corpo destravado."
                : "Bot: o banco sumiu; corpo destravado.");
        }

        // ------------------------------------------------------------ cadeiras

        private void GuardarArmas(bool guardar)
        {
            // Hiding records each visible weapon model. A second call finds them inactive and adds
            // nothing.
            if (guardar)
            {
                if (_vis == null) _vis = GetComponent<VisEquipment>();
                if (_vis == null) return;
                foreach (GameObject arma in new[] { _vis.m_rightItemInstance, _vis.m_leftItemInstance })
                {
                    if (arma && arma.activeSelf)
                    {
                        arma.SetActive(false);
                        _armasEscondidas.Add(arma);
                    }
                }
                return;
            }
            // Showing restores only what was hidden here.
            if (_armasEscondidas.Count > 0)
            {
                foreach (GameObject arma in _armasEscondidas)
                    if (arma) arma.SetActive(true);
                _armasEscondidas.Clear();
            }
        }

        private Chair CadeiraLivre(Vector3 casa, float raio)
        {
            // Chairs within the radius, trigger colliders included, off ships, within 3 m of home
            // height, and free. They are tried in random order and the first reachable one is
            // returned.
            if (s_mascaraCadeira == 0)
                s_mascaraCadeira = LayerMask.GetMask("piece", "piece_nonsolid", "Default");

            var livres = new List<Chair>();
            foreach (Collider col in Physics.OverlapSphere(casa, raio, s_mascaraCadeira, QueryTriggerInteraction.Collide))
            {
                Chair c = col.GetComponentInParent<Chair>();
                if (c == null || c.m_inShip || c.m_attachPoint == null || livres.Contains(c)) continue;
                if (Mathf.Abs(c.m_attachPoint.position.y - casa.y) > 3f || AssentoOcupado(c)) continue;
                livres.Add(c);
            }
            while (livres.Count > 0)
            {
                int i = UnityEngine.Random.Range(0, livres.Count);
                if (ChegaNaCadeira(livres[i])) return livres[i];
                livres.RemoveAt(i);
            }
            return null;
        }

        private void Sentar(Chair c)
        {
            // Seat time is 25 to 60 s, and the animation bool comes from the chair.
            Pose(null);
            StopMoving();
            _cadeira = c;
            MarcarAssento(c);
            _sentadoAte = Time.time + UnityEngine.Random.Range(25f, 60f);
            if (_h && _h.m_zanim != null)
                _h.m_zanim.SetBool(c.m_attachAnimation, true);
            Grudar();
        }

        private void Grudar()
        {
            // A chair that lost its attach point stands the bot up.
            if (_cadeira == null || _cadeira.m_attachPoint == null)
            {
                Levantar();
                return;
            }
            Transform ponto = _cadeira.m_attachPoint;
            // Position and rotation copy the attach point, and the body is made kinematic.
            transform.position = ponto.position;
            transform.rotation = ponto.rotation;
            TravarCorpo();
        }

        private void Levantar(bool moverPraFrente = true)
        {
            // 'is null' so that a destroyed chair still clears the state.
            if (_cadeira is null) return;
            Chair antiga = _cadeira;
            _cadeira = null;
            // Clears the ZDO claim.
            MarcarAssento(null);
            if (_h && _h.m_zanim != null && !string.IsNullOrEmpty(antiga.m_attachAnimation))
                _h.m_zanim.SetBool(antiga.m_attachAnimation, false);

            // Steps 0.7 m forward and 0.2 m up from the seat unless told not to.
            if (moverPraFrente && antiga && antiga.m_attachPoint)
            {
                Transform ponto = antiga.m_attachPoint;
                Vector3 frente = Vector3.ProjectOnPlane(ponto.forward, Vector3.up).normalized;
                transform.position = ponto.position + frente * 0.7f + Vector3.up * 0.2f;
            }

            Rigidbody corpo = _h ? _h.m_body : null;
            if (corpo)
            {
                corpo.isKinematic = false;
                corpo.useGravity = true;
            }
        }

        // ------------------------------------------------------------ pose / emote

        private void Pose(string nome, bool deNovo = false)
        {
            // The same name is ignored unless deNovo forces a restart.
            if (_pose == nome && !deNovo) return;
            string antes = _pose;
            _pose = nome;

            // Hands-free emotes hide weapons; away from home, any other pose shows them again.
            if (EmoteDeMaoLivre) GuardarArmas(true);
            else if (!BotManager.EmCasa) GuardarArmas(false);

            ZSyncAnimation anim = _h ? _h.m_zanim : null;
            if (anim == null) return;

            // The bool-driven sit is turned off before anything else.
            if (_poseBool != null)
            {
                anim.SetBool("emote_" + _poseBool, false);
                _poseBool = null;
            }

            // No pose: the old trigger is reset on every client and emote_stop fires.
            if (nome == null)
            {
                if (antes != null) ApagarGatilho("emote_" + antes);
                anim.SetTrigger("emote_stop");
                return;
            }

            // A pending emote_stop is reset so it does not cancel the new emote. Sit is a bool
            // held on; all other emotes are triggers.
            ApagarGatilho("emote_stop");
            if (nome == "sit")
            {
                anim.SetBool("emote_" + nome, true);
                _poseBool = nome;
                return;
            }
            anim.SetTrigger("emote_" + nome);
        }

        private void ApagarGatilho(string nome)
        {
            // Sent to everybody, so every client resets the trigger on its own animator.
            if (m_nview != null && m_nview.IsValid())
                m_nview.InvokeRPC(ZNetView.Everybody, RpcApagarGatilho, nome);
        }

        private void RPC_ApagarGatilho(long quem, string nome)
        {
            // The trigger is reset directly on the Animator.
            Animator animator = _h && _h.m_zanim ? _h.m_zanim.m_animator : null;
            if (animator) animator.ResetTrigger(nome);
        }

        // ------------------------------------------------------------ andar

        private bool VoltarPro(float dt, Vector3 ponto)
        {
            // Within 1.5 m counts as arrived and still; he runs beyond the configured run
            // distance.
            float dist = Horizontal(transform.position, ponto);
            if (dist < 1.5f)
            {
                StopMoving();
                return true;
            }
            Andar(dt, ponto, 1f, dist > Plugin.DistanciaCorrer.Value);
            return false;
        }

        private bool Seguir(float dt, Player dono)
        {
            // Stops within the follow distance, running beyond the larger of the run setting and
            // follow distance plus 5. E.g. 'longe' gives 8, so he runs past max(DistanciaCorrer,
            // 13). Andar aims at two thirds of it, with footprints allowed.
            float parar = DistanciaDeSeguir();
            float dist = Vector3.Distance(dono.transform.position, transform.position);
            if (dist < parar)
            {
                StopMoving();
                return true;
            }
            bool correr = dist > Mathf.Max(Plugin.DistanciaCorrer.Value, parar + 5f);
            Andar(dt, dono.transform.position, parar * 0.66f, correr, true);
            // The teleport check runs only while following.
            VerSePrecisaTeleportar(dono, dist, parar);
            return false;
        }

        private void Andar(float dt, Vector3 ponto, float dist, bool correr, bool pegadas = false)
        {
            float agora = Time.time;
            // A gap over 0.3 s since the last call starts a new walk, so time spent on other
            // activities is not taken as being stuck.
            if (agora - _ultimoAndar > 0.3f)
            {
                _ultimaPos = transform.position;
                _paradoDesde = agora;
                _travadas = 0;
            }
            _ultimoAndar = agora;

            Vector3 rumo = ponto - transform.position;
            rumo.y = 0f;
            // Arrived within max(dist, 0.6 m): stop and clear the stuck state.
            if (rumo.magnitude <= Mathf.Max(dist, 0.6f))
            {
                StopMoving();
                _paradoDesde = agora;
                _travadas = 0;
                return;
            }

            // Doors straight ahead are opened in passing.
            AbrirPortaNoCaminho(rumo.normalized);
            bool temCaminho = CalcularCaminho(ponto);

            // sem caminho: talvez uma porta fechada esteja no meio
            if (_portaAlvo == null && agora >= _proximaBuscaPorta && !temCaminho && (!pegadas || _pegadas.Count <= 0))
            {
                // No path at all, and no footprints to fall back on: look for a closed door within
                // 12 m of the bot.
                _proximaBuscaPorta = agora + 1f;
                _portaAlvo = PortaFechadaPerto(transform.position, 12f);
                if (_portaAlvo != null) _portaAlvoAte = agora + 10f;
            }
            // The path ends short of the target: look for a closed door within 3 m of its end.
            if (_portaAlvo == null && agora >= _proximaBuscaPorta && temCaminho && _caminhoParcial && _caminho.Count > 0)
            {
                _proximaBuscaPorta = agora + 1f;
                _portaAlvo = PortaFechadaPerto(_caminho[_caminho.Count - 1], 3f);
                if (_portaAlvo != null) _portaAlvoAte = agora + 10f;
            }
            // A door trip takes over the walk while it returns true.
            if (_portaAlvo != null && IrAbrirPorta(dt, correr)) return;

            // Order of choice: side-step, then footprints while their window is open, then a full
            // path, then footprints as fallback (opening a 4 s window), then a partial path, then
            // straight at the target.
            if (agora < _desviarAte)
                MoveTowards(_desvio, false);
            else if (!pegadas || agora >= _pegadasAte || !IrPelasPegadas(correr))
            {
                if (temCaminho && !_caminhoParcial)
                    SeguirCaminho(ponto, correr);
                else if (pegadas && IrPelasPegadas(correr))
                {
                    _pegadasAte = agora + 4f;
                    LogCaminho("o caminho do jogo não chega no dono; indo pelas pegadas");
                }
                else if (temCaminho)
                    SeguirCaminho(ponto, correr);
                else
                    Ir(ponto, correr);
            }

            // Moving over 0.2 m since the last mark counts as progress. The stuck count resets
            // only 2 s after the last side-step, so the side-step's own movement does not erase
            // it.
            if ((transform.position - _ultimaPos).sqrMagnitude > 0.04f)
            {
                _ultimaPos = transform.position;
                _paradoDesde = agora;
                if (agora - _desviarAte > 2f) _travadas = 0;
            }
            else if (agora - _paradoDesde > 1f && rumo.magnitude > dist + 1f && !_h.InAttack())
            {
                // Stuck for 1 s while still over dist + 1 m away and not attacking: first try
                // footprints for 5 s, else side-step toward the next waypoint, footprint or
                // target.
                if (pegadas && agora >= _pegadasAte && _pegadas.Count > 0)
                {
                    _pegadasAte = agora + 5f;
                    _proximaEscolhaPegada = 0f;
                    LogCaminho("travou; indo pelas pegadas do dono");
                }
                else
                {
                    Vector3 mira = _caminho.Count > 0 && (!pegadas || agora >= _pegadasAte) ? _caminho[0]
                        : pegadas && _pegadaAlvo >= 0 && _pegadaAlvo < _pegadas.Count ? _pegadas[_pegadaAlvo]
                        : ponto;
                    Vector3 rumoMira = mira - transform.position;
                    rumoMira.y = 0f;
                    Desenroscar(rumoMira.sqrMagnitude > 0.01f ? rumoMira.normalized : transform.forward, mira);
                }
                _paradoDesde = agora;
            }
        }

        private bool IrAbrirPorta(float dt, bool correr)
        {
            Door porta = _portaAlvo;
            // Dropped when destroyed, invalid, already open (state not 0) or after 10 s.
            if (porta == null || porta.m_nview == null || !porta.m_nview.IsValid()
                || porta.m_nview.GetZDO().GetInt(ZDOVars.s_state) != 0 || Time.time > _portaAlvoAte)
            {
                _portaAlvo = null;
                return false;
            }
            Vector3 pos = porta.transform.position;
            Vector3 rumo = pos - transform.position;
            rumo.y = 0f;
            // Within 2 m: face it and interact once, then wait 1.5 s before searching again.
            // Otherwise MoveTo it.
            if (rumo.magnitude < 2f)
            {
                StopMoving();
                LookAt(pos + Vector3.up);
                porta.Interact(_h, false, false);
                _portaAlvo = null;
                _proximaBuscaPorta = Time.time + 1.5f;
                return false;
            }
            MoveTo(dt, pos, 1.5f, correr);
            return true;
        }

        private Door PortaFechadaPerto(Vector3 centro, float raio)
        {
            if (s_mascaraPorta == 0)
                s_mascaraPorta = LayerMask.GetMask("piece", "piece_nonsolid", "Default", "static_solid");

            Door melhor = null;
            float melhorDist = float.MaxValue;
            foreach (Collider col in Physics.OverlapSphere(centro, raio, s_mascaraPorta, QueryTriggerInteraction.Collide))
            {
                Door porta = col.GetComponentInParent<Door>();
                // Closed, keyless doors within the radius and within 3 m of the bot's height; the
                // one nearest the centre wins.
                if (porta == null || porta.m_keyItem != null || porta.m_nview == null || !porta.m_nview.IsValid()) continue;
                if (porta.m_nview.GetZDO().GetInt(ZDOVars.s_state) != 0) continue;
                if (Mathf.Abs(porta.transform.position.y - transform.position.y) > 3f) continue;
                float d = Vector3.Distance(porta.transform.position, centro);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = porta;
                }
            }
            return melhor;
        }

        private void AbrirPortaNoCaminho(Vector3 rumo)
        {
            // Checked every 0.25 s, with a sphere of radius 1.3 m centred 1.2 m ahead and 1 m up.
            if (Time.time < _proximaPorta) return;
            _proximaPorta = Time.time + 0.25f;
            if (s_mascaraPorta == 0)
                s_mascaraPorta = LayerMask.GetMask("piece", "piece_nonsolid", "Default", "static_solid");

            foreach (Collider col in Physics.OverlapSphere(transform.position + Vector3.up * 1f + rumo * 1.2f, 1.3f, s_mascaraPorta, QueryTriggerInteraction.Collide))
            {
                Door porta = col.GetComponentInParent<Door>();
                if (porta == null || porta.m_keyItem != null || porta.m_nview == null || !porta.m_nview.IsValid()) continue;
                if (porta.m_nview.GetZDO().GetInt(ZDOVars.s_state) != 0) continue;
                Vector3 praPorta = porta.transform.position - transform.position;
                praPorta.y = 0f;
                // The door must lie within about 72° of the walking direction (dot at least 0.3).
                // Only the first match is opened.
                if (Vector3.Dot(praPorta.normalized, rumo) < 0.3f) continue;
                porta.Interact(_h, false, false);
                return;
            }
        }

        // ------------------------------------------------------------ luta

        private void Limpar()
        {
            // Aggressors expire 20 s after their last hit or on death, and ignores at their stored
            // time. Keys are collected first because a Dictionary cannot change while it is
            // enumerated.
            if (_agressores.Count > 0)
            {
                var velhos = new List<Character>();
                foreach (var kv in _agressores)
                    if (kv.Key == null || kv.Key.IsDead() || Time.time - kv.Value > TempoAgressor)
                        velhos.Add(kv.Key);
                foreach (Character c in velhos) _agressores.Remove(c);
            }
            if (_ignorados.Count > 0)
            {
                var velhos = new List<Character>();
                foreach (var kv in _ignorados)
                    if (kv.Key == null || Time.time > kv.Value)
                        velhos.Add(kv.Key);
                foreach (Character c in velhos) _ignorados.Remove(c);
            }
        }

        private bool EhAgressor(Character c, Player dono)
        {
            // Any recorded hit makes an aggressor. Outside Tranquilo, so does a monster targeting
            // the owner or the bot from within 12 m of that target.
            if (_agressores.ContainsKey(c)) return true;
            if (BotManager.ModoAgora == ModoLuta.Tranquilo) return false;
            MonsterAI ia = c.GetBaseAI() as MonsterAI;
            if (ia == null) return false;
            Character alvoDele = ia.m_targetCreature;
            if (alvoDele == null || (alvoDele != dono && alvoDele != _h)) return false;
            return Vector3.Distance(c.transform.position, alvoDele.transform.position) < 12f;
        }

        private Character EscolherAlvo(Player dono, Vector3 ancora)
        {
            ModoLuta modo = BotManager.ModoAgora;
            Character melhor = null;
            float melhorNota = float.MaxValue;
            // Bow readiness is refreshed on each search without voicing the arrows line, and
            // Valido uses it for flyers. A target being shot keeps priority while seen in the last
            // 3 s within 65 m.
            _temArco = ArcoPronto(false) != null;

            // continua no alvo do arco enquanto ainda o vê
            if (_usandoArco && _arcoAlvo != null && _arcoAlvo == _alvo && Valido(_arcoAlvo)
                && Vector3.Distance(_arcoAlvo.transform.position, transform.position) < 65f
                && Time.time - _arcoViuEm < 3f)
                return _arcoAlvo;

            Vector3 aqui = transform.position;
            // Quiet crouch: only aggressors are picked. Defending the base: any non-animal within
            // 40 m of the anchor is an invader.
            bool quieto = Plugin.AgacharJunto.Value && AgachadoQuieto(dono);
            bool defendendo = DefendendoBase(ancora);

            foreach (Character c in Character.GetAllCharacters())
            {
                if (!Valido(c)) continue;
                Vector3 pos = c.transform.position;
                float distAncora = Vector3.Distance(pos, ancora);
                bool voandoPraArco = _temArco && c.IsFlying();
                // Candidates must be within 45 m of the anchor, or 50 m for flyers when a bow is
                // ready.
                if (distAncora > (voandoPraArco ? ArcoMaximoVoando : 45f)) continue;

                bool agressor = EhAgressor(c, dono);
                bool animal = c.GetBaseAI() is AnimalAI;
                bool voandoAgressor = voandoPraArco && agressor && distAncora <= ArcoMaximoVoando;
                if (quieto && !agressor) continue;

                bool invasor = defendendo && !animal && distAncora <= ArcoMaximo;
                // Invaders, and flying aggressors the bow can reach, skip the fight-mode rule in
                // Luta.EhAlvo.
                if (!voandoAgressor && !invasor && !Luta.EhAlvo(modo, distAncora, animal, agressor)) continue;

                bool ve = Enxerga(c);
                // An unseen candidate beyond 3 m is skipped unless it is an invader.
                if (!ve && Vector3.Distance(pos, aqui) > 3f && !invasor) continue;

                // Score is distance, plus 8 if unseen, minus 4 for an aggressor, minus 3 for the
                // current target. E.g. the current unseen aggressor at 10 m scores 11 and beats a
                // visible newcomer at 12 m.
                float nota = Vector3.Distance(pos, aqui);
                if (!ve) nota += 8f;
                if (agressor) nota -= 4f;
                if (c == _alvo) nota -= 3f;
                if (nota < melhorNota)
                {
                    melhorNota = nota;
                    melhor = c;
                }
            }
            return melhor;
        }

        private bool Valido(Character c)
        {
            // Players, bots, tamed, dead, self, invalid, ignored and non-enemies are ruled out.
            if (c == null || c == _h || c.IsDead() || c.IsPlayer() || BotBody.EhBot(c) || c.IsTamed()) return false;
            if (!c.m_nview || !c.m_nview.IsValid()) return false;
            if (_ignorados.ContainsKey(c)) return false;
            if (!BaseAI.IsEnemy(_h, c)) return false;

            // A height gap over 4 m, or over 2.5 m for flyers, rules out non-bosses, unless a bow
            // can reach the flyer.
            float altura = Mathf.Abs(c.transform.position.y - transform.position.y);
            bool voandoPraArco = _temArco && c.IsFlying();
            if (!c.IsBoss() && !voandoPraArco && (altura > 4f || (c.IsFlying() && altura > 2.5f)))
                return false;
            return true;
        }

        private bool Enxerga(Character c)
        {
            // The line runs from the eye (or 1.6 m above the feet) to the target's centre, blocked
            // by BaseAI's view mask.
            Vector3 olho = _h.m_eye ? _h.m_eye.position : transform.position + Vector3.up * 1.6f;
            return !Physics.Linecast(olho, c.GetCenterPoint(), BaseAI.m_viewBlockMask);
        }

        private void TrocarAlvo(Character novo)
        {
            _alvo = novo;
            _alvoAtacava = false;
            _rolouBloqueio = false;
            _vaiBloquear = false;
            // The enemy's last swing is set to now, so the 4 s idle opening does not fire at once.
            _ultimoGolpeInimigo = Time.time;
            _melhorDistancia = float.MaxValue;
            _semChegarDesde = Time.time;
        }

        private void Largar()
        {
            if (_alvo != null) TrocarAlvo(null);
            Bloquear(false);
        }

        private void Bloquear(bool sim)
        {
            if (_h && _h.m_blocking != sim)
                _h.m_blocking = sim;
        }

        private bool Lutar(float dt, Player dono, Vector3 ancora)
        {
            var inimigo = _alvo;
            // Melee takes the frame unless the target is invalid, beyond the leash, or has stayed
            // unreachable too long.
            if (inimigo == null || !Valido(inimigo)) return false;

            ModoLuta modo = BotManager.ModoAgora;
            bool eraCauteloso = Cauteloso;
            // The cautious state is updated first, because it changes the fighting style used this
            // frame.
            Cauteloso = Luta.Cauteloso(Cauteloso, _h.GetHealthPercentage());
            if (Cauteloso && !eraCauteloso && _corpo)
                _corpo.Falar(Tr.T("Tô machucado, vou no escudo!"), 6f, true);

            JeitoDeLutar jeito = Luta.JeitoAgora(BotManager.Estilo, Cauteloso);
            float longeDaAncora = Vector3.Distance(transform.position, ancora);
            bool defendendo = DefendendoBase(ancora);
            // Beyond the leash (50 m when defending): ignore this target for 6 s.
            if (longeDaAncora > (defendendo ? 50f : Luta.Coleira(modo)))
            {
                _ignorados[inimigo] = Time.time + 6f;
                return false;
            }

            ItemDrop.ItemData arma = _h.GetCurrentWeapon();
            // Reach is the primary attack's range, at least 1.2 m, or 1.5 m without attack data.
            // Distance is measured to the target's edge.
            float alcance = Mathf.Max(1.2f, arma?.m_shared?.m_attack != null ? arma.m_shared.m_attack.m_attackRange : 1.5f);
            Vector3 posAlvo = inimigo.transform.position;
            float dist = Mathf.Max(0f, Horizontal(transform.position, posAlvo) - inimigo.GetRadius());

            // Edge detection on both sides' attack state records swing start and end times.
            bool alvoAtaca = inimigo.InAttack();
            if (alvoAtaca && !_alvoAtacava) _ultimoGolpeInimigo = Time.time;
            if (!alvoAtaca && _alvoAtacava) _fimGolpeInimigo = Time.time;
            _alvoAtacava = alvoAtaca;

            bool euAtaco = _h.InAttack();
            if (!euAtaco && _euAtacava) _fimMeuGolpe = Time.time;
            _euAtacava = euAtaco;

            bool pertoDoGolpe = dist < alcance + 2f;
            bool temDefesa = TemComQueDefender();
            // One block roll per enemy swing while within reach plus 2 m, and it can succeed only
            // with a shield or a blocking weapon.
            if (alvoAtaca && pertoDoGolpe)
            {
                if (!_rolouBloqueio)
                {
                    _rolouBloqueio = true;
                    _vaiBloquear = temDefesa && UnityEngine.Random.value < jeito.ChanceBloquear;
                }
            }
            else
            {
                _rolouBloqueio = false;
                _vaiBloquear = false;
            }

            // pouca vida: recua pra âncora
            if (jeito.VidaPraRecuar > 0f && _h.GetHealthPercentage() < jeito.VidaPraRecuar)
            {
                // Below the style's health threshold: block incoming swings when possible.
                // Otherwise walk back to the anchor, and within 2.5 m of it stand facing the
                // enemy.
                if (temDefesa && pertoDoGolpe && alvoAtaca && !euAtaco)
                {
                    StopMoving();
                    LookAt(inimigo.GetCenterPoint());
                    Bloquear(true);
                    return true;
                }
                Bloquear(false);
                if (longeDaAncora > 2.5f)
                    Andar(dt, ancora, 2f, true);
                else
                {
                    StopMoving();
                    LookAt(inimigo.GetCenterPoint());
                }
                return true;
            }

            // Reachable means a height gap under 1.8 m and in sight. Progress means being in
            // reach, or 0.5 m better than the best distance so far.
            float altura = Mathf.Abs(posAlvo.y - transform.position.y);
            bool alcancavel = altura < 1.8f && Enxerga(inimigo);
            float distTotal = dist + altura;
            bool noAlcance = alcancavel && dist <= alcance + 1.5f;
            if (distTotal < _melhorDistancia - 0.5f || noAlcance)
            {
                _melhorDistancia = Mathf.Min(_melhorDistancia, distTotal);
                _semChegarDesde = Time.time;
            }
            else if (dist > alcance || !alcancavel)
            {
                // No progress while out of reach for 6 s (20 s when defending): ignore for 15 s.
                if (Time.time - _semChegarDesde > (defendendo ? 20f : 6f))
                {
                    _ignorados[inimigo] = Time.time + 15f;
                    return false;
                }
            }

            float stamina = _h.GetStaminaPercentage();
            // Opening: within 1.2 s after the enemy's swing ended, or when he has not swung for 4
            // s.
            bool brecha = Time.time - _fimGolpeInimigo < 1.2f || Time.time - _ultimoGolpeInimigo > 4f;
            // Counter-attack styles with a defence hold block when close and there is no opening.
            bool esperarBrecha = jeito.SoContraAtaca && temDefesa && pertoDoGolpe && !brecha;

            // Outside 85% of reach, or not reachable: approach to radius plus 70% of reach,
            // blocking when rolled or waiting, running beyond 5 m, and facing him within reach
            // plus 1 m.
            if (dist > alcance * 0.85f || !alcancavel)
            {
                Bloquear(!euAtaco && (_vaiBloquear || esperarBrecha));
                Andar(dt, posAlvo, inimigo.GetRadius() + alcance * 0.7f, dist > 5f);
                if (dist <= alcance + 1f) LookAt(inimigo.GetCenterPoint());
                return true;
            }

            StopMoving();
            LookAt(inimigo.GetCenterPoint());
            // Attacking needs the style's pause since his own last swing, and stamina above the
            // reserve, unless the enemy is under 15% health. It also needs no pending block and
            // facing within 25°.
            bool pausaOk = jeito.PausaEntreGolpes <= 0f || (!euAtaco && Time.time - _fimMeuGolpe >= jeito.PausaEntreGolpes);
            bool staminaOk = stamina > jeito.ReservaStamina || inimigo.GetHealthPercentage() < 0.15f;
            if (!_vaiBloquear && !esperarBrecha && pausaOk && staminaOk && (!jeito.SoContraAtaca || brecha)
                && IsLookingAt(posAlvo, 25f))
            {
                Bloquear(false);
                // The heavy attack is tried first when chosen; if it cannot start, the normal one
                // is.
                if (!GolpeForte(inimigo, arma, jeito, alvoAtaca, stamina) || !_h.StartAttack(inimigo, true))
                    _h.StartAttack(inimigo, false);
                return true;
            }
            // Otherwise block when rolled or waiting, but not during his own swing.
            Bloquear(!euAtaco && (_vaiBloquear || esperarBrecha));
            return true;
        }

        private bool GolpeForte(Character alvo, ItemDrop.ItemData arma, JeitoDeLutar jeito, bool alvoAtacando, float stamina)
        {
            // Needs a secondary attack, a target that is not attacking, and stamina at least 0.3
            // above the reserve.
            if (arma == null || !arma.HaveSecondaryAttack() || alvoAtacando) return false;
            if (stamina < jeito.ReservaStamina + 0.3f) return false;

            bool forte;
            // Staggering target: yes. Within 1 s after his swing ends: one roll per swing end.
            // Never with another non-animal enemy within 4 m.
            if (alvo.IsStaggering())
                forte = true;
            else if (Time.time - _fimGolpeInimigo < 1f)
            {
                if (_brechaSorteada != _fimGolpeInimigo)
                {
                    _brechaSorteada = _fimGolpeInimigo;
                    _golpeForteNaBrecha = UnityEngine.Random.value < jeito.ChanceGolpeForte;
                }
                forte = _golpeForteNaBrecha;
            }
            else
                forte = false;
            return forte && !OutroInimigoPerto(alvo, 4f);
        }

        private bool OutroInimigoPerto(Character alvo, float raio)
        {
            Vector3 aqui = transform.position;
            foreach (Character c in Character.GetAllCharacters())
            {
                // Animals and the target itself are not counted.
                if (c == alvo || !Valido(c) || c.GetBaseAI() is AnimalAI) continue;
                if (Vector3.Distance(c.transform.position, aqui) < raio) return true;
            }
            return false;
        }

        private bool TemComQueDefender()
        {
            ItemDrop.ItemData esquerda = _h.m_leftItem;
            // A shield in the left hand, or a current weapon with block power.
            if (esquerda != null && esquerda.m_shared.m_itemType == ItemDrop.ItemData.ItemType.Shield) return true;
            ItemDrop.ItemData arma = _h.GetCurrentWeapon();
            return arma != null && arma.m_shared.m_blockPower > 0f;
        }

        private static float Horizontal(Vector3 a, Vector3 b)
        {
            // Distance on the ground plane only.
            a.y = 0f;
            b.y = 0f;
            return Vector3.Distance(a, b);
        }

        // ------------------------------------------------------------ arco

        private const float ArcoDe = 10f;
        /// <summary>
        /// Bow distances in metres. ArcoDe is the minimum distance to start on a ground target in
        /// hunt mode, and ArcoAte the too-close limit. ArcoMaximo and ArcoMaximoVoando are the
        /// ranges for ground and flying targets.
        /// </summary>
        private const float ArcoAte = 5f;
        private const float ArcoMaximo = 40f;
        private const float ArcoMaximoVoando = 50f;
        /// <summary>
        /// Bow ready with arrows, refreshed in EscolherAlvo.
        /// </summary>
        private bool _temArco;
        private bool _usandoArco;
        private ItemDrop.ItemData _arcoNaMao;
        private Character _arcoAlvo;
        /// <summary>
        /// Whether the bow target was flying when picked, kept for the whole engagement.
        /// </summary>
        private bool _arcoAlvoVoava;
        /// <summary>
        /// Last time the bow target was seen; 3 s without seeing it ends the engagement.
        /// </summary>
        private float _arcoViuEm;

        private ItemDrop.ItemData ArcoPronto(bool avisar = true)
        {
            if (_h == null || _h.m_inventory == null) return null;
            // Only the item in the panel's first bow slot counts; broken or arrowless bows do not.
            var (coluna, linha) = PainelLayout.Posicoes(Espaco.Arco)[0];
            var slot = _h.m_inventory.GetItemAt(coluna, linha);
            if (slot == null || !BotEquipamento.EhArco(slot)) return null;
            if (slot.m_shared.m_useDurability && slot.m_durability <= 0f) return null;

            if (_h.m_inventory.GetAmmoItem(slot.m_shared.m_ammoType, null) == null)
            {
                // The out-of-arrows line plays at most every 120 s, and only when avisar is set.
                if (avisar && _corpo && Time.time - _avisouSemFlechaEm > 120f)
                {
                    _avisouSemFlechaEm = Time.time;
                    _corpo.Falar(Tr.T("Acabaram minhas flechas!"), 6f, true);
                }
                return null;
            }
            return slot;
        }

        /// <summary>
        /// When the target got too close, -1 when it is not.
        /// </summary>
        private float _arcoPertoDesde = -1f;
        private float _arcoLogEm = -999f;
        private float _avisouSemFlechaEm = -999f;

        private void LogArco(string texto)
        {
            // Bow logs appear at most every 3 s.
            if (Time.time - _arcoLogEm < 3f) return;
            _arcoLogEm = Time.time;
            Plugin.Log.LogInfo("Arco: " + texto);
        }

        private bool LutarDeLonge(float dt, Vector3 ancora)
        {
            var inimigo = _alvo;
            // Any refusal puts the bow away and lets melee run.
            if (inimigo == null || !Valido(inimigo)) { SoltarArco(); return false; }

            var arco = ArcoPronto();
            if (arco == null) { SoltarArco(); return false; }

            float dist = Vector3.Distance(transform.position, inimigo.transform.position);
            bool voando = inimigo.IsFlying();
            bool caca = BotManager.ModoAgora == ModoLuta.Cacar;

            // Continuing on the same target keeps the flying state it had when picked.
            bool jaNoMesmoAlvo = _usandoArco && inimigo == _arcoAlvo;
            bool alvoVoando = jaNoMesmoAlvo ? _arcoAlvoVoava : voando;
            float teto = alvoVoando ? ArcoMaximoVoando : ArcoMaximo;
            // Sight check in all directions, up to the ceiling plus 10 m.
            bool viu = BaseAI.CanSeeTarget(transform, _h.m_eye.position, teto + ArcoDe, 360f,
                true, false, inimigo);
            if (viu) _arcoViuEm = Time.time;

            if (jaNoMesmoAlvo)
            {
                // Too close is under 5 m on the ground, or a flyer that landed within 3 m; 0.6 s
                // of that ends it. It also ends after 3 s unseen, beyond the ceiling plus 15 m, or
                // on a ground target outside hunt mode.
                bool pertoDemais = alvoVoando ? (dist < 3f && !voando) : dist < ArcoAte;
                if (pertoDemais)
                {
                    if (_arcoPertoDesde < 0f) _arcoPertoDesde = Time.time;
                }
                else _arcoPertoDesde = -1f;

                bool desistiu = Time.time - _arcoViuEm > 3f || dist > teto + 15f
                    || (_arcoPertoDesde > 0f && Time.time - _arcoPertoDesde > 0.6f)
                    || (!alvoVoando && !caca);
                if (desistiu)
                {
                    LogArco($"guardou o arco (perto={pertoDemais}, vendo={viu}, dist={dist:0})");
                    SoltarArco();
                    return false;
                }
            }
            else if (!viu || dist > teto || (!voando && (!caca || dist < ArcoDe)))
            {
                // A new engagement needs sight and range, plus a flyer, or in hunt mode a ground
                // target at least 10 m away.
                if (_usandoArco) SoltarArco();
                return false;
            }
            else
            {
                // The engagement starts: remember the target and its flying state.
                _arcoAlvo = inimigo;
                _arcoAlvoVoava = voando;
                _arcoPertoDesde = -1f;
                LogArco($"pegou o arco pra {inimigo.m_name} (voando={voando}, dist={dist:0})");
            }

            // Leash from the anchor for the current fight mode.
            if (Vector3.Distance(transform.position, ancora) > Luta.Coleira(BotManager.ModoAgora))
            { SoltarArco(); return false; }

            _usandoArco = true;
            _arcoNaMao = arco;

            Bloquear(false);
            StopMoving();

            // Equipping takes this frame. The bow joins FerramentasNaMao so the weapon check
            // leaves it in hand.
            if (!_h.IsItemEquiped(arco))
            {
                BotEquipamento.FerramentasNaMao.Add(arco);
                if (!_h.InAttack()) _h.EquipItem(arco, true);
                return true;
            }

            // mira pra onde o alvo vai estar quando a flecha chegar, um pouco acima pela queda
            Vector3 alvoTiro = inimigo.GetCenterPoint()
                + inimigo.GetVelocity() * (dist / 55f)
                + Vector3.up * (dist * dist * 0.0012f);

            // The lead uses dist/55 as flight time and dist² × 0.0012 as drop; e.g. at 30 m it
            // aims 0.55 s of velocity ahead and 1.08 m higher.
            LookAt(alvoTiro);
            // No drawing mid-attack or without sight.
            if (_h.InAttack() || !viu) return true;

            Attack a = arco.m_shared.m_attack;
            if (!string.IsNullOrEmpty(a.m_drawAnimationState))
                _h.m_zanim.SetBool(a.m_drawAnimationState, true);
            // Draw time is accumulated here. He shoots when fully drawn and aimed within 10°, then
            // clears the draw bool and timer.
            _h.m_attackDrawTime += dt;

            if (_h.GetAttackDrawPercentage() >= 1f && IsLookingAt(alvoTiro, 10f))
            {
                if (_h.StartAttack(inimigo, false))
                {
                    if (!string.IsNullOrEmpty(a.m_drawAnimationState))
                        _h.m_zanim.SetBool(a.m_drawAnimationState, false);
                    _h.m_attackDrawTime = 0f;
                    LogArco($"atirou em {inimigo.m_name} (dist={dist:0})");
                }
                else
                    LogArco($"não conseguiu atirar (temStamina={_h.HaveStamina(5f)}, "
                        + $"podeMexer={_h.CanMove()}, flecha={_h.m_inventory.GetAmmoItem(arco.m_shared.m_ammoType, null) != null})");
            }
            return true;
        }

        /// <summary>Guarda o arco: solta a corda, tira da mão e volta o visual.</summary>
        private void SoltarArco()
        {
            // Nothing to do when neither the flag nor the item is set.
            if (!_usandoArco && _arcoNaMao == null) return;
            _usandoArco = false;
            _arcoAlvo = null;
            var arco = _arcoNaMao;
            _arcoNaMao = null;
            if (_h == null) return;
            _h.m_attackDrawTime = 0f;
            if (arco == null) return;

            // Removed from FerramentasNaMao, draw bool cleared, unequipped, then equipment
            // resynced.
            BotEquipamento.FerramentasNaMao.Remove(arco);
            string estado = arco.m_shared.m_attack.m_drawAnimationState;
            if (!string.IsNullOrEmpty(estado)) _h.m_zanim.SetBool(estado, false);
            if (_h.IsItemEquiped(arco)) _h.UnequipItem(arco, false);
            arco.m_equipped = false;
            BotEquipamento.Sincronizar(_h);
        }

        // ------------------------------------------------------------ imitar emote

        private void LerEmoteDoDono(Player dono)
        {
            ZDO zdo = dono && dono.m_nview ? dono.m_nview.GetZDO() : null;
            if (zdo == null) return;
            // Reacts only to a change of the emote id.
            int id = zdo.GetInt(ZDOVars.s_emoteID);
            if (id == _emoteDonoId) return;

            bool primeiraLeitura = _emoteDonoId == int.MinValue;
            _emoteDonoId = id;
            string emote = zdo.GetString(ZDOVars.s_emote, "");
            // The first read ignores whatever emote was running. The oneshot flag defaults to
            // true.
            _emoteDono = primeiraLeitura || string.IsNullOrEmpty(emote) ? null : emote;
            _emoteDonoUmaVez = zdo.GetBool(ZDOVars.s_emoteOneshot, true);
            _emoteDonoDesde = Time.time;
            _imitou = false;
        }

        private string EmoteImitado(Player dono, bool parado)
        {
            if (!Plugin.ImitarEmotes.Value || dono == null) return null;
            LerEmoteDoDono(dono);

            // 0.6 s after the change, if the owner is no longer emoting, the copy ends; a copied
            // emote is held 0.5 s more.
            if (_emoteDono != null && Time.time - _emoteDonoDesde > 0.6f && !dono.InEmote())
            {
                _emoteDono = null;
                if (_imitou) _segurarImitadoAte = Time.time + 0.5f;
            }

            if (_emoteDono == null)
                return parado && Time.time < _segurarImitadoAte ? _ultimoImitado : null;

            // Moving or seated: nothing is copied, and an already copied oneshot is forgotten.
            if (!parado || _cadeira != null)
            {
                if (_emoteDonoUmaVez && _imitou) _emoteDono = null;
                return null;
            }

            float desde = Time.time - _emoteDonoDesde;
            // He waits 0.4 s and must be within 15 m. A oneshot older than 3 s is not started
            // late.
            if (desde < 0.4f) return null;
            if (Vector3.Distance(dono.transform.position, transform.position) > 15f) return null;

            if (!_imitou)
            {
                if (_emoteDonoUmaVez && desde > 3f)
                {
                    _emoteDono = null;
                    return null;
                }
                _imitou = true;
                _ultimoImitado = _emoteDono;
                // Started once with deNovo, so a repeat of the same emote restarts it.
                Pose(_emoteDono, true);
            }
            return _emoteDono;
        }

        /// <summary>
        /// True for any emote except rest; no pose is false.
        /// </summary>
        private bool EmoteDeMaoLivre => _pose != null && _pose != "rest";

        private string EmoteDaMusica()
        {
            // A new emote is picked when there is none or its time is up, never the same one twice
            // in a row. dance, headbang and vibe last 9 to 14 s, the rest 4 to 6 s.
            if (_emoteMusica == null || Time.time >= _trocarMusicaEm)
            {
                string novo;
                do
                {
                    novo = s_emotesMusica[UnityEngine.Random.Range(0, s_emotesMusica.Length)];
                } while (novo == _emoteMusica);
                _emoteMusica = novo;
                bool longo = novo == "dance" || novo == "headbang" || novo == "vibe";
                _trocarMusicaEm = Time.time + (longo ? UnityEngine.Random.Range(9f, 14f) : UnityEngine.Random.Range(4f, 6f));
                Pose(novo, true);
            }
            return _emoteMusica;
        }

        private void PararEmoteDaMusica()
        {
            // Only forgets the choice; the caller changes the pose.
            _emoteMusica = null;
        }

        private void AtualizarAgachado()
        {
            if (_h == null) return;
            Player dono = _corpo ? Player.GetPlayer(_corpo.DonoId) : null;
            // Crouches only when the option is on and the owner is alive and crouching. The bot
            // must be up and free of target, bow, work, repair, storing, seat, boat and fixed
            // point, and not swimming, posing or running.
            bool agachar = Plugin.AgacharJunto.Value
                && dono != null && !dono.IsDead() && dono.IsCrouching()
                && (!_corpo || !_corpo.Caido)
                && !_corpo.InventarioAberto && _alvo == null && !_usandoArco && !_trabalhando && !_consertando && !_guardando
                && _cadeira is null && _barco is null
                && !BotManager.PontoFixo.HasValue && !_h.IsSwimming() && _pose == null
                && !_h.m_running;

            // Only changes are applied: membership in the shared set and the crouching animation
            // bool.
            if (agachar == _agachado) return;
            _agachado = agachar;
            if (agachar) Agachados.Add(_h);
            else Agachados.Remove(_h);
            if (_h.m_zanim != null)
                _h.m_zanim.SetBool("crouching", agachar);
        }

        // ------------------------------------------------------------ música em casa

        private bool MusicaDeCasaAtiva => _musicaFase != FaseMusicaCasa.Nada;

        private void AtualizarMusicaDeCasa()
        {
            float agora = Time.time;
            bool emCasa = BotManager.EmCasa;
            // Entering home schedules the first music 3 to 6 minutes later.
            if (emCasa && !_estavaEmCasa)
                _proximaMusicaCasa = agora + UnityEngine.Random.Range(180f, 360f);
            _estavaEmCasa = emCasa;
            if (!MusicaDeCasaAtiva) return;

            // A session ends on leaving home, on a target, a base attack or a fall, or when the
            // song stops. Interruptions wait 3 to 6 minutes before the next one.
            bool interrompida = _alvo != null || VidaBot.Ataque.HasValue || (_corpo && _corpo.Caido);
            bool acabou = _musicaFase == FaseMusicaCasa.Tocando && !MusicaBot.TocandoUma;
            if (!emCasa || interrompida || acabou)
            {
                if (MusicaBot.TocandoUma) MusicaBot.Parar();
                TerminarMusicaDeCasa(interrompida ? UnityEngine.Random.Range(180f, 360f) : (float?)null);
            }
        }

        private void TerminarMusicaDeCasa(float? esperar = null)
        {
            _musicaFase = FaseMusicaCasa.Nada;
            // Floor sitting is cleared, and a bot in a chair gets up 2 to 5 s later.
            if (_sentadoNoChao)
            {
                _sentadoNoChao = false;
                Pose(null);
            }
            if (_cadeira != null)
                _sentadoAte = Time.time + UnityEngine.Random.Range(2f, 5f);
            // The default wait is the configured minutes, at least 1; e.g. 0.5 gives 60 s.
            _proximaMusicaCasa = Time.time + (esperar ?? Mathf.Max(1f, Plugin.MusicaEmCasaMinutos.Value) * 60f);
        }

        private bool AlguemPerto()
        {
            // Any living player within 40 m.
            foreach (Player p in Player.GetAllPlayers())
                if (p != null && !p.IsDead() && Vector3.Distance(p.transform.position, transform.position) < 40f)
                    return true;
            return false;
        }

        private bool PodeComecarMusicaDeCasa()
        {
            float agora = Time.time;
            // Due, and checked at most every 3 s. Not while music plays, fighting, during a base
            // attack, storing, or heading to a chair.
            if (!Plugin.MusicaEmCasa.Value || agora < _proximaMusicaCasa || agora < _proximaChecagemMusica) return false;
            _proximaChecagemMusica = agora + 3f;
            if (MusicaBot.Tocando || _alvo != null || VidaBot.Ataque.HasValue || _guardando || _cadeiraAlvo != null)
                return false;
            return AlguemPerto();
        }

        private bool CuidarDaMusicaDeCasa(float dt, Vector3 casa)
        {
            float agora = Time.time;
            // Returns true when it holds the bot sitting on the floor. False lets CuidarDaCasa
            // carry on, e.g. walking to the chair chosen here.
            switch (_musicaFase)
            {
                case FaseMusicaCasa.Nada:
                {
                    if (!PodeComecarMusicaDeCasa()) return false;
                    FalasBot.Falar(_corpo, "musica_casa", 4f);
                    _pontoPasseio = null;
                    // Already seated: stay with no time limit and play in 3 s.
                    if (_cadeira != null)
                    {
                        _sentadoAte = float.MaxValue;
                        _musicaFase = FaseMusicaCasa.Esperando;
                        _musicaComecaEm = agora + 3f;
                        return false;
                    }
                    // Else a free chair within 10 m becomes the walk target. With none, he sits on
                    // the floor and plays in 3 s.
                    Chair cadeira = CadeiraLivre(casa, 10f);
                    if (cadeira != null)
                    {
                        _cadeiraAlvo = cadeira;
                        _desistirEm = agora + 12f;
                        _travadas = 0;
                        _musicaFase = FaseMusicaCasa.IndoSentar;
                        return false;
                    }
                    return SentarNoChaoPraTocar(3f);
                }
                case FaseMusicaCasa.IndoSentar:
                    // Seated after the walk: play in 1.5 s. If the chair walk was dropped, he sits
                    // on the floor instead.
                    if (_cadeira != null)
                    {
                        _sentadoAte = float.MaxValue;
                        _musicaFase = FaseMusicaCasa.Esperando;
                        _musicaComecaEm = agora + 1.5f;
                        return false;
                    }
                    return _cadeiraAlvo == null && SentarNoChaoPraTocar(1.5f);
                case FaseMusicaCasa.Esperando:
                    // Start time reached: play one song. Failure ends the session and waits 600 s.
                    if (agora >= _musicaComecaEm)
                    {
                        string erro = MusicaBot.TocarUma(_corpo);
                        if (erro != null)
                        {
                            Plugin.Log.LogInfo("Música em casa: não deu pra tocar: " + erro);
                            TerminarMusicaDeCasa(600f);
                        }
                        else
                            _musicaFase = FaseMusicaCasa.Tocando;
                    }
                    break;
                case FaseMusicaCasa.Tocando:
                    if (!MusicaBot.TocandoUma)
                    {
                        TerminarMusicaDeCasa();
                        return false;
                    }
                    break;
            }

            // Chair sessions keep the seat timer open and let CuidarDaCasa pin the body; floor
            // sessions stop and sit here.
            if (_cadeira != null)
            {
                _sentadoAte = float.MaxValue;
                return false;
            }
            StopMoving();
            Pose("sit");
            return true;
        }

        private bool SentarNoChaoPraTocar(float espera)
        {
            _cadeiraAlvo = null;
            StopMoving();
            _sentadoNoChao = true;
            Pose("sit");
            _musicaFase = FaseMusicaCasa.Esperando;
            _musicaComecaEm = Time.time + espera;
            return true;
        }

        // ------------------------------------------------------------ sentar com o dono

        private bool SentarJuntoComODono(float dt, Player dono)
        {
            // The owner counts as seated when attached to something that is not a ship or a bed
            // and he is not on a boat deck. Otherwise a bot seated for him stands up.
            bool donoSentado = dono.IsAttached() && !dono.IsAttachedToShip() && !dono.InBed() && dono.GetStandingOnShip() == null;
            if (!donoSentado)
            {
                if (_sentadoComDono)
                {
                    _sentadoComDono = false;
                    Levantar();
                }
                return false;
            }

            // Already seated beside him: just chat.
            if (_sentadoComDono && _cadeira != null)
            {
                PuxarAssunto();
                return true;
            }

            // Chair search once per second; each trip gets 10 s.
            if (_cadeiraAlvo == null && Time.time >= _proximaBuscaCadeiraDono)
            {
                _proximaBuscaCadeiraDono = Time.time + 1f;
                _cadeiraAlvo = CadeiraPertoDoDono(dono);
                if (_cadeiraAlvo != null)
                {
                    _desistirEm = Time.time + 10f;
                    _travadas = 0;
                }
            }
            if (_cadeiraAlvo == null) return false;

            // Chair lost, taken, late, or two stuck events: drop it and wait 5 s before searching
            // again.
            if (!_cadeiraAlvo || _cadeiraAlvo.m_attachPoint == null || AssentoOcupado(_cadeiraAlvo)
                || Time.time > _desistirEm || _travadas >= 2)
            {
                _cadeiraAlvo = null;
                _proximaBuscaCadeiraDono = Time.time + 5f;
                return false;
            }

            Vector3 ponto = _cadeiraAlvo.m_attachPoint.position;
            // Within 1.3 m he sits with no time limit, and the first chat is scheduled 5 to 10 s
            // later.
            if (Horizontal(transform.position, ponto) < 1.3f)
            {
                Sentar(_cadeiraAlvo);
                _sentadoAte = float.MaxValue;
                _sentadoComDono = true;
                _proximoAssunto = Time.time + UnityEngine.Random.Range(5f, 10f);
                _cadeiraAlvo = null;
                return true;
            }
            Andar(dt, ponto, 0.8f, false);
            return true;
        }

        private void PuxarAssunto()
        {
            // Chat every 30 to 60 s, passing today's kill and tree counts from the diary in
            // BotManager.Estado extras.
            if (Time.time < _proximoAssunto) return;
            _proximoAssunto = Time.time + UnityEngine.Random.Range(30f, 60f);
            Dictionary<string, string> extras = BotManager.Estado?.Extras;
            string mortes = extras != null ? Diario.Hoje(extras, Diario.Mortes).ToString() : "0";
            string arvores = extras != null ? Diario.Hoje(extras, Diario.Arvores).ToString() : "0";
            FalasBot.Falar(_corpo, "papo_sentado", 7f, ("mortes", mortes), ("arvores", arvores));
        }

        private Chair CadeiraPertoDoDono(Player dono)
        {
            if (s_mascaraCadeira == 0)
                s_mascaraCadeira = LayerMask.GetMask("piece", "piece_nonsolid", "Default");

            Vector3 posDono = dono.transform.position;
            Chair melhor = null;
            // Chairs within 4 m of the owner, not his own (within 0.6 m of him), within 1.5 m of
            // height, free and reachable; the nearest wins.
            float melhorDist = 4f;
            foreach (Collider col in Physics.OverlapSphere(posDono, 4f, s_mascaraCadeira, QueryTriggerInteraction.Collide))
            {
                Chair c = col.GetComponentInParent<Chair>();
                if (c == null || c.m_inShip || c.m_attachPoint == null) continue;
                if (Vector3.Distance(c.m_attachPoint.position, posDono) < 0.6f) continue;   // a do próprio dono
                if (Mathf.Abs(c.m_attachPoint.position.y - posDono.y) > 1.5f || AssentoOcupado(c)) continue;
                float d = Vector3.Distance(c.m_attachPoint.position, posDono);
                if (d < melhorDist && ChegaNaCadeira(c))
                {
                    melhorDist = d;
                    melhor = c;
                }
            }
            return melhor;
        }

        // ------------------------------------------------------------ tocha

        private ItemDrop.ItemData TochaDoPainel()
        {
            if (_h == null || _h.m_inventory == null) return null;
            // The torch must sit in the panel's first torch slot and not be broken.
            var (coluna, linha) = PainelLayout.Posicoes(Espaco.Tocha)[0];
            ItemDrop.ItemData tocha = _h.m_inventory.GetItemAt(coluna, linha);
            if (tocha == null || tocha.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Torch) return null;
            if (tocha.m_shared.m_useDurability && tocha.m_durability <= 0f) return null;
            return tocha;
        }

        private bool LugarEscuro()
        {
            // Dark means indoors, or night away from home.
            return _h.InInterior() || (EnvMan.IsNight() && !BotManager.EmCasa);
        }

        private void CuidarDaTocha()
        {
            if (_h == null) return;
            // Fighting, working, shooting or training puts the torch away at once.
            if (_alvo != null || _trabalhando || _usandoArco || TreinoBot.Ativo)
            {
                SoltarTocha();
                return;
            }
            if (Time.time < _proximaChecagemTocha) return;
            _proximaChecagemTocha = Time.time + 0.5f;

            // Checked every 0.5 s; no darkness or no torch puts it away.
            ItemDrop.ItemData tocha = LugarEscuro() ? TochaDoPainel() : null;
            if (tocha == null)
            {
                SoltarTocha();
                return;
            }
            // A different torch in hand is swapped for this one.
            if (_tochaNaMao != null && _tochaNaMao != tocha) SoltarTocha();
            if (_h.IsItemEquiped(tocha) || _h.InAttack()) return;

            // Registered in FerramentasNaMao so GarantirArmasNaMao leaves it in hand.
            BotEquipamento.FerramentasNaMao.Add(tocha);
            _h.EquipItem(tocha, true);
            _tochaNaMao = tocha;
        }

        private void SoltarTocha()
        {
            // Forgets the torch, unregisters it, unequips it and resyncs equipment.
            ItemDrop.ItemData tocha = _tochaNaMao;
            if (tocha == null || _h == null) return;
            _tochaNaMao = null;
            BotEquipamento.FerramentasNaMao.Remove(tocha);
            if (_h.IsItemEquiped(tocha)) _h.UnequipItem(tocha, false);
            tocha.m_equipped = false;
            BotEquipamento.Sincronizar(_h);
        }

        // ------------------------------------------------------------ trabalho

        public bool Trabalhando => _trabalhando;

        /// <summary>
        /// Ends a running job, with the pickup afterwards.
        /// </summary>
        public void PararTrabalho(string fala)
        {
            if (_trabalhando) TerminarTrabalho(fala, true);
        }

        public void AoAcertarObra()
        {
            // A landed hit clears the misses and gives 25 s more.
            _ultimoAcerto = Time.time;
            _golpesSemAcertar = 0;
            _obraDesistirEm = Time.time + 25f;
        }

        /// <summary>
        /// The tool counts as in hand only in the right hand.
        /// </summary>
        private bool FerramentaNaMao => _ferramentaDaObra != null && _h && _h.m_rightItem == _ferramentaDaObra;

        public static MonoBehaviour AcharObra(Collider col)
        {
            // Component types are tried in a fixed order and the first found wins, so a TreeBase
            // is preferred over a Destructible on the same parent chain.
            if (col == null) return null;
            MonoBehaviour obra = col.GetComponentInParent<TreeBase>();
            if (obra == null) obra = col.GetComponentInParent<TreeLog>();
            if (obra == null) obra = col.GetComponentInParent<MineRock5>();
            if (obra == null) obra = col.GetComponentInParent<MineRock>();
            if (obra == null) obra = col.GetComponentInParent<Destructible>();
            return obra;
        }

        private static bool Serve(HitData.DamageModifier m)
        {
            // Immune and Ignore mean the tool does nothing.
            return m != HitData.DamageModifier.Immune && m != HitData.DamageModifier.Ignore;
        }

        public static bool InfoObra(MonoBehaviour obra, out Espaco ferramenta, out int tier)
        {
            ferramenta = Espaco.Nenhum;
            tier = 0;
            // Each type gives the tool kind and minimum tier, and returns whether that tool
            // affects it. Destructibles of tree type prefer the axe, otherwise the pickaxe, then
            // the axe.
            switch (obra)
            {
                case TreeBase arvore:
                    ferramenta = Espaco.Machado;
                    tier = arvore.m_minToolTier;
                    return Serve(arvore.m_damageModifiers.m_chop);
                case TreeLog tronco:
                    ferramenta = Espaco.Machado;
                    tier = tronco.m_minToolTier;
                    return Serve(tronco.m_damages.m_chop);
                case MineRock5 rocha5:
                    ferramenta = Espaco.Picareta;
                    tier = rocha5.m_minToolTier;
                    return Serve(rocha5.m_damageModifiers.m_pickaxe);
                case MineRock rocha:
                    ferramenta = Espaco.Picareta;
                    tier = rocha.m_minToolTier;
                    return Serve(rocha.m_damageModifiers.m_pickaxe);
                case Destructible d:
                    tier = d.m_minToolTier;
                    if (d.m_destructibleType == DestructibleType.Tree && Serve(d.m_damages.m_chop))
                        ferramenta = Espaco.Machado;
                    else if (Serve(d.m_damages.m_pickaxe))
                        ferramenta = Espaco.Picareta;
                    else if (Serve(d.m_damages.m_chop))
                        ferramenta = Espaco.Machado;
                    return ferramenta != Espaco.Nenhum;
                default:
                    return false;
            }
        }

        public string ComecarTrabalho(MonoBehaviour obra)
        {
            // Returns null when the job starts, otherwise the reason.
            if (_corpo == null || _h == null) return Tr.T("Seu bot não está pronto.");
            if (_barco != null) return Tr.T("No barco ele não sai pra trabalhar. /bot sair primeiro.");
            if (_corpo.Caido) return Tr.T("Seu bot está caído.");

            if (!InfoObra(obra, out Espaco tipo, out int tier))
            {
                _corpo.Falar(Tr.T("Isso aí eu não consigo quebrar."), 6f, true);
                return Tr.T("Isso o bot não consegue quebrar.");
            }

            // The best tool of the needed tier; temFraca tells whether only weaker ones exist.
            ItemDrop.ItemData ferramenta = EscolherFerramenta(tipo, tier, out bool temFraca);
            if (ferramenta == null)
            {
                string fala = tipo == Espaco.Machado
                    ? (temFraca ? Tr.T("Meu machado é fraco pra isso!") : Tr.T("Não tenho machado!"))
                    : (temFraca ? Tr.T("Minha picareta é fraca pra isso!") : Tr.T("Não tenho picareta!"));
                _corpo.Falar(fala, 8f, true);
                return fala;
            }

            // The tool is moved into the panel; null means it could not be.
            ferramenta = BotEquipamento.PorFerramentaNoPainel(_h, _corpo.MochilaInv, ferramenta, tipo);
            if (ferramenta == null) return Tr.T("Não consegui pegar a ferramenta da mochila dele.");

            // Switching tools mid-job puts the old one away.
            if (_trabalhando && _ferramentaDaObra != ferramenta) SoltarFerramenta();

            _ferramentaDaObra = ferramenta;
            _obra = obra;
            _obraFerramenta = tipo;
            _obraTier = tier;
            _obraLugar = obra.transform.position;
            _ultimaObraPos = _obraLugar;
            _procurandoDesde = -1f;
            // 25 s to land a hit and 300 s overall; storing and pickup are cancelled.
            _obraDesistirEm = Time.time + 25f;
            _trabalhoFimEm = Time.time + 300f;
            _golpesSemAcertar = 0;
            _esperandoGolpe = false;
            _trabalhando = true;
            _guardando = false;
            _itemAlvo = null;
            Levantar();

            _corpo.Falar(tipo == Espaco.Machado ? Tr.T("Deixa comigo, vou cortar!") : Tr.T("Deixa comigo, vou minerar!"), 5f, true);
            Plugin.Log.LogInfo($"Bot vai {(tipo == Espaco.Machado ? "cortar" : "minerar")} {obra.name} com {ferramenta.m_shared.m_name} (nível {ferramenta.m_shared.m_toolTier}, precisa {tier}).");
            return null;
        }

        private ItemDrop.ItemData EscolherFerramenta(Espaco tipo, int tier, out bool temFraca)
        {
            temFraca = false;
            ItemDrop.ItemData melhor = null;
            var itens = new List<ItemDrop.ItemData>();
            // Both inventories are searched; broken tools are skipped, lower tiers only flagged.
            if (_h.m_inventory != null) itens.AddRange(_h.m_inventory.GetAllItems());
            if (_corpo.MochilaInv != null) itens.AddRange(_corpo.MochilaInv.GetAllItems());

            foreach (ItemDrop.ItemData item in itens)
            {
                if (!BotEquipamento.EhFerramenta(item, tipo)) continue;
                if (item.m_shared.m_useDurability && item.m_durability <= 0f) continue;
                if (item.m_shared.m_toolTier < tier)
                    temFraca = true;
                else if (melhor == null || BotEquipamento.FerramentaMelhor(item, melhor, tipo))
                    melhor = item;
            }
            return melhor;
        }

        private bool CuidarDoTrabalho(float dt, Player dono, bool donoOk)
        {
            // The job stops when the tool breaks, after 300 s, or when the owner is over 45 m away
            // (no pickup in that case).
            if (_ferramentaDaObra != null && _ferramentaDaObra.m_shared.m_useDurability && _ferramentaDaObra.m_durability <= 0f)
            {
                TerminarTrabalho(_obraFerramenta == Espaco.Machado ? Tr.T("Meu machado quebrou!") : Tr.T("Minha picareta quebrou!"), true);
                return false;
            }
            if (Time.time > _trabalhoFimEm)
            {
                TerminarTrabalho(Tr.T("Cansei, vou parar por aqui."), true);
                return false;
            }
            if (donoOk && Horizontal(dono.transform.position, transform.position) > 45f)
            {
                TerminarTrabalho(Tr.T("Espera, tô indo!"), false);
                return false;
            }

            // Work object gone: look for the next log. He waits 2.5 s before declaring the job
            // done.
            if (!_obra)
            {
                MonoBehaviour proxima = ProximaObra();
                if (proxima == null)
                {
                    if (_procurandoDesde < 0f) _procurandoDesde = Time.time;
                    if (Time.time - _procurandoDesde < 2.5f)
                    {
                        StopMoving();
                        return true;
                    }
                    _procurandoDesde = -1f;
                    TerminarTrabalho(_obraFerramenta == Espaco.Machado ? Tr.T("Pronto, cortei tudo!") : Tr.T("Pronto, minerei tudo!"), true);
                    return false;
                }
                _procurandoDesde = -1f;
                _obra = proxima;
                _obraDesistirEm = Time.time + 25f;
                _golpesSemAcertar = 0;
            }
            // The last known position feeds the next-log search.
            _ultimaObraPos = _obra.transform.position;

            // A tool no longer in the inventory ends the job without the pickup.
            if (!_h.m_inventory.ContainsItem(_ferramentaDaObra))
            {
                TerminarTrabalho(_obraFerramenta == Espaco.Machado ? Tr.T("Cadê meu machado?") : Tr.T("Cadê minha picareta?"), false);
                return false;
            }
            if (Time.time > _obraDesistirEm)
            {
                TerminarTrabalho(Tr.T("Não tô conseguindo quebrar isso."), true);
                return false;
            }

            // When the watched swing ends with no hit since it started, a miss is counted. Two
            // misses on MineRock5, or 4 on others, apply a direct hit.
            if (_esperandoGolpe && !_h.InAttack())
            {
                _esperandoGolpe = false;
                if (_ultimoAcerto < _golpeComecou)
                {
                    _golpesSemAcertar++;
                    if (_golpesSemAcertar >= (_obra is MineRock5 ? 2 : 4))
                        GolpeGarantido();
                }
            }

            // Approach to 1.1 m of the closest surface point, 0.7 m after two misses, running
            // beyond 6 m.
            Vector3 ponto = PontoMaisPerto(_obra);
            float dist = Horizontal(transform.position, ponto);
            float chegar = _golpesSemAcertar >= 2 ? 0.7f : 1.1f;
            if (dist > chegar)
            {
                Andar(dt, ponto, chegar * 0.5f, dist > 6f);
                return true;
            }

            StopMoving();
            // Equipping the tool takes a frame, and the torch goes away first.
            if (!FerramentaNaMao)
            {
                SoltarTocha();
                BotEquipamento.FerramentasNaMao.Add(_ferramentaDaObra);
                if (!_h.InAttack()) _h.EquipItem(_ferramentaDaObra, true);
                return true;
            }

            // Aim level, 1 m above the feet, toward the point.
            Vector3 mira = new Vector3(ponto.x, transform.position.y + 1f, ponto.z);
            LookAt(mira);
            // An axe on a log or on a point below 0.6 m tries the secondary swing first.
            bool golpeBaixo = _obraFerramenta == Espaco.Machado && (_obra is TreeLog || ponto.y < transform.position.y + 0.6f);
            if (!_h.InAttack() && IsLookingAt(mira, 25f))
            {
                if ((golpeBaixo && _h.StartAttack(null, true)) || _h.StartAttack(null, false))
                {
                    _esperandoGolpe = true;
                    _golpeComecou = Time.time;
                }
            }
            return true;
        }

        private Vector3 PontoMaisPerto(MonoBehaviour obra)
        {
            // A ray to the object is tried first. Otherwise the closest point over all active
            // solid colliders: exact on primitive or convex mesh colliders, since ClosestPoint
            // supports only those, and on bounds otherwise.
            if (PontoPorRaio(obra, out Vector3 pontoRaio)) return pontoRaio;

            Vector3 aqui = transform.position;
            Vector3 melhor = obra.transform.position;
            float melhorDist = float.MaxValue;
            _colisorPerto = null;
            foreach (Collider col in obra.GetComponentsInChildren<Collider>())
            {
                if (!col.enabled || !col.gameObject.activeInHierarchy || col.isTrigger) continue;
                bool exato = col is BoxCollider || col is SphereCollider || col is CapsuleCollider
                    || (col is MeshCollider mesh && mesh.convex);
                Vector3 p = exato ? col.ClosestPoint(aqui) : col.bounds.ClosestPoint(aqui);
                float d = Horizontal(p, aqui);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = p;
                    _colisorPerto = col;
                }
            }
            return melhor;
        }

        private bool PontoPorRaio(MonoBehaviour obra, out Vector3 ponto)
        {
            ponto = Vector3.zero;
            // Trees are aimed at level, toward the trunk from 1 m height; other objects toward the
            // centre of the nearest collider's bounds from 0.7 m.
            bool arvore = obra is TreeBase;
            Vector3 centro;
            if (arvore)
                centro = obra.transform.position + Vector3.up * 1f;
            else
            {
                Collider maisPerto = null;
                float melhorDist = float.MaxValue;
                foreach (Collider col in obra.GetComponentsInChildren<Collider>())
                {
                    if (!col.enabled || !col.gameObject.activeInHierarchy || col.isTrigger) continue;
                    float d = Vector3.Distance(col.bounds.ClosestPoint(transform.position), transform.position);
                    if (d < melhorDist)
                    {
                        melhorDist = d;
                        maisPerto = col;
                    }
                }
                if (maisPerto == null) return false;
                centro = maisPerto.bounds.center;
            }

            Vector3 origem = transform.position + Vector3.up * (arvore ? 1f : 0.7f);
            Vector3 rumo = (arvore ? new Vector3(centro.x, origem.y, centro.z) : centro) - origem;
            float tam = rumo.magnitude;
            if (tam < 0.01f) return false;

            // RaycastAll returns hits unordered, so they are sorted. The first hit belonging to
            // the object gives the point and collider. The ray reaches 3 m past the centre.
            RaycastHit[] hits = Physics.RaycastAll(origem, rumo / tam, tam + 3f, -1, QueryTriggerInteraction.Ignore);
            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.transform.IsChildOf(obra.transform))
                {
                    ponto = hit.point;
                    _colisorPerto = hit.collider;
                    return true;
                }
            }
            return false;
        }

        /// <summary>Golpes seguidos sem encostar: aplica o dano direto na obra.</summary>
        private void GolpeGarantido()
        {
            // Needs a valid object, tool and collider, and the bot within 1.6 m of the surface
            // point.
            if (!_obra || _ferramentaDaObra == null || _colisorPerto == null) return;
            Vector3 ponto = PontoMaisPerto(_obra);
            if (Horizontal(transform.position, ponto) > 1.6f) return;

            ItemDrop.ItemData ferramenta = _ferramentaDaObra;
            var hit = new HitData();
            // Damage is the tool's damage scaled by a random skill factor, with tool tier, point,
            // direction and collider. MineRock5 gets the configured mining radius.
            hit.m_damage = ferramenta.GetDamage();
            hit.m_damage.Modify(_h.GetRandomSkillFactor(ferramenta.m_shared.m_skillType));
            hit.m_toolTier = (short)ferramenta.m_shared.m_toolTier;
            hit.m_point = ponto;
            hit.m_dir = (ponto - transform.position).normalized;
            hit.m_hitCollider = _colisorPerto;
            if (_obra is MineRock5) hit.m_radius = Plugin.RaioMineracao.Value;
            hit.m_skill = ferramenta.m_shared.m_skillType;
            hit.SetAttacker(_h);

            // Applied through IDestructible, raising the tool skill by 1.
            if (_obra is IDestructible destrutivel)
            {
                destrutivel.Damage(hit);
                _h.RaiseSkill(ferramenta.m_shared.m_skillType, 1f);
            }
        }

        /// <summary>Árvore cortada vira tronco: continua no tronco mais perto.</summary>
        private MonoBehaviour ProximaObra()
        {
            // Only axe jobs continue: logs within 20 m of the last position or the first spot,
            // cuttable at the tool's tier, nearest to the bot.
            if (_obraFerramenta != Espaco.Machado) return null;
            MonoBehaviour melhor = null;
            float melhorDist = float.MaxValue;
            var cols = new List<Collider>(Physics.OverlapSphere(_ultimaObraPos, 20f, -1, QueryTriggerInteraction.Ignore));
            cols.AddRange(Physics.OverlapSphere(_obraLugar, 20f, -1, QueryTriggerInteraction.Ignore));
            foreach (Collider col in cols)
            {
                TreeLog tronco = col.GetComponentInParent<TreeLog>();
                if (tronco == null || tronco.m_minToolTier > _ferramentaDaObra.m_shared.m_toolTier) continue;
                float d = Vector3.Distance(tronco.transform.position, transform.position);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = tronco;
                }
            }
            return melhor;
        }

        private void TerminarTrabalho(string fala, bool coletar)
        {
            _trabalhando = false;
            _obra = null;
            SoltarFerramenta();
            _ferramentaDaObra = null;
            StopMoving();
            // Pickup afterwards: 15 s around the first work spot.
            if (coletar)
            {
                _coletaForcadaAte = Time.time + 15f;
                _coletaForcadaCentro = _obraLugar;
            }
            if (fala != null && _corpo) _corpo.Falar(fala, 6f, true);
            Plugin.Log.LogInfo("Bot terminou o trabalho" + (fala != null ? ": " + fala : "."));
        }

        private void SoltarFerramenta()
        {
            ItemDrop.ItemData ferramenta = _ferramentaDaObra;
            if (ferramenta == null || _h == null) return;
            // Equipment is resynced only if the tool was registered or in hand.
            bool mudou = BotEquipamento.FerramentasNaMao.Remove(ferramenta) || _h.m_rightItem == ferramenta;
            if (_h.m_rightItem == ferramenta) _h.UnequipItem(ferramenta, false);
            ferramenta.m_equipped = false;
            if (mudou) BotEquipamento.Sincronizar(_h);
        }

        // ------------------------------------------------------------ emote pedido

        public void PedirEmote(string nome, float segundos)
        {
            _pedido = nome;
            // The request stays open 4 s longer than the emote, while waiting for the bot to be
            // still.
            _pedidoAte = Time.time + segundos + 4f;
            _pedidoDuracao = segundos;
            _pedidoFeito = false;
        }

        private string EmotePedido(bool parado)
        {
            if (_pedido == null || Time.time > _pedidoAte)
            {
                _pedido = null;
                return null;
            }
            // Only when still and not seated.
            if (!parado || _cadeira != null) return null;
            // Started once; the window then becomes the requested duration.
            if (!_pedidoFeito)
            {
                _pedidoFeito = true;
                _pedidoAte = Time.time + _pedidoDuracao;
                Pose(_pedido, true);
            }
            return _pedido;
        }

        private float DistanciaDeSeguir()
        {
            switch (BotManager.Distancia)
            {
                // perto is 1.7 m and longe 8 m; anything else uses the configured stop distance.
                case "perto": return 1.7f;
                case "longe": return 8f;
                default: return Plugin.DistanciaParar.Value;
            }
        }

        private bool AgachadoQuieto(Player dono)
        {
            if (dono == null || BotManager.PontoFixo.HasValue || !dono.IsCrouching()) return false;
            // Any attack by the crouching owner restarts the 8 s quiet delay.
            if (dono.InAttack()) DonoAtacouEm = Time.time;
            return Time.time - DonoAtacouEm > 8f;
        }

        private bool DefendendoBase(Vector3 ancora)
        {
            // At home, with an attack position recorded by VidaBot within 100 m of the anchor.
            return BotManager.EmCasa && VidaBot.Ataque.HasValue
                && Vector3.Distance(VidaBot.Ataque.Value, ancora) < 100f;
        }

        private bool PrecisaDeAbrigo()
        {
            // Shelter is wanted in rain, outside the 30 s pause after failing to find cover, when
            // not seated and not already covered.
            if (!EnvMan.IsWet() || Time.time < _semAbrigoAte || _cadeira != null) return false;
            Cover.GetCoverForPoint(_h.GetCenterPoint(), out _, out bool debaixo);
            return !debaixo;
        }

        private static Fireplace FogoAceso(Vector3 casa, float raio)
        {
            Fireplace melhor = null;
            float melhorDist = raio;
            // Nearest burning fireplace within the radius of home.
            foreach (Collider col in Physics.OverlapSphere(casa, raio, LayerMask.GetMask("piece", "piece_nonsolid", "Default"), QueryTriggerInteraction.Collide))
            {
                Fireplace fogo = col.GetComponentInParent<Fireplace>();
                if (fogo == null || !fogo.IsBurning()) continue;
                float d = Vector3.Distance(fogo.transform.position, casa);
                if (d < melhorDist)
                {
                    melhorDist = d;
                    melhor = fogo;
                }
            }
            return melhor;
        }

        // ------------------------------------------------------------ pose pra foto

        public void ComecarPose()
        {
            // Any leftover freeze is cleared; 20 s window, and petting is aborted.
            Descongelar();
            _poseAte = Time.time + 20f;
            _poseEmote = null;
            _carinhoEm = null;
            FalasBot.Falar(_corpo, "pose", 6f);
        }

        private void Congelar(float segundos)
        {
            // The freeze goes through CharacterAnimEvent.FreezeFrame; without that component
            // nothing freezes.
            if (_animEvento == null) _animEvento = GetComponentInChildren<CharacterAnimEvent>();
            if (_animEvento == null) return;
            _congelado = true;
            EmPose.Add(_h);
            _animEvento.FreezeFrame(segundos);
        }

        private void Descongelar()
        {
            if (!_congelado) return;
            _congelado = false;
            EmPose.Remove(_h);
            // Pause timer zeroed and animator speed back to 1.
            if (_animEvento != null) _animEvento.m_pauseTimer = 0f;
            if (_h && _h.m_zanim != null) _h.m_zanim.SetSpeed(1f);
        }

        private void GarantirDescongelado()
        {
            // FazerPose stamps the frame. A frozen bot whose pose logic did not run this frame is
            // unfrozen.
            if (_congelado && _poseQuadro != Time.frameCount)
                Descongelar();
        }

        private bool FazendoCoisaDeVida(float dt, Player dono, bool donoOk)
        {
            // Training first, then the pose window, then petting.
            if (TreinoBot.Ativo) return Treinar(dt, dono, donoOk);
            if (!donoOk) return false;
            if (Time.time < _poseAte) return FazerPose(dt, dono);
            return FazerCarinho(dt, dono);
        }

        private bool FazerPose(float dt, Player dono)
        {
            _poseQuadro = Time.frameCount;
            // The camera's position, or 4 m behind the owner when there is no camera.
            Vector3 camera = GameCamera.instance
                ? GameCamera.instance.transform.position
                : dono.transform.position - dono.transform.forward * 4f;

            if (_poseEmote == null)
            {
                // First phase: walk to 1.3 m right of the owner, then face the camera and start a
                // random pose.
                Vector3 lugar = dono.transform.position + dono.transform.right * 1.3f;
                float dist = Horizontal(transform.position, lugar);
                if (dist > 0.7f)
                {
                    Pose(null);
                    Andar(dt, lugar, 0.4f, dist > 6f);
                    return true;
                }
                StopMoving();
                LookAt(new Vector3(camera.x, transform.position.y + 1.5f, camera.z));
                var (emote, congelarDepois) = s_poses[UnityEngine.Random.Range(0, s_poses.Length)];
                _poseEmote = emote;
                // E.g. flex freezes 1.1 s after starting and ends 5 s later.
                _congelarEm = Time.time + congelarDepois;
                _poseFimEm = _congelarEm + PoseSegundos;
                Pose(emote, true);
                return true;
            }

            StopMoving();
            if (!_congelado)
                LookAt(new Vector3(camera.x, transform.position.y + 1.5f, camera.z));
            // The freeze lasts 0.5 s longer than the pose window, and turning toward the camera
            // stops once frozen.
            if (!_congelado && Time.time >= _congelarEm)
                Congelar(PoseSegundos + 0.5f);
            // End: unfreeze, clear the pose and window, and return false.
            if (Time.time >= _poseFimEm)
            {
                Descongelar();
                Pose(null);
                _poseAte = 0f;
                _poseEmote = null;
                return false;
            }
            return true;
        }

        // ------------------------------------------------------------ carinho

        private bool FazerCarinho(float dt, Player dono)
        {
            // Off in config, or a fixed point away from home: no petting.
            if (!Plugin.Carinho.Value || (BotManager.PontoFixo.HasValue && !BotManager.EmCasa)) return false;

            if (_carinhoEm == null)
            {
                // A new attempt every 60 to 150 s, not while music plays. It picks a random tamed
                // animal within 12 m, with 15 s to finish.
                if (Time.time < _proximoCarinho || MusicaBot.Tocando) return false;
                _proximoCarinho = Time.time + UnityEngine.Random.Range(60f, 150f);
                _carinhoEm = BichoDomadoPerto(12f);
                if (_carinhoEm == null) return false;
                _carinhoAte = Time.time + 15f;
                _carinhoFeitoEm = -1f;
            }

            // Ends when the animal is gone, time is up, or the owner is over 25 m away.
            if (!_carinhoEm || Time.time > _carinhoAte || Vector3.Distance(dono.transform.position, transform.position) > 25f)
            {
                _carinhoEm = null;
                return false;
            }

            Vector3 pos = _carinhoEm.transform.position;
            float dist = Horizontal(transform.position, pos);
            if (_carinhoFeitoEm < 0f)
            {
                // Walk to 1.8 m, then play the interact trigger, the pet effect and one line.
                if (dist > 1.8f)
                {
                    Pose(null);
                    Andar(dt, pos, 1.4f, false);
                    return true;
                }
                StopMoving();
                LookAt(pos + Vector3.up * 0.5f);
                _carinhoFeitoEm = Time.time;
                if (_h.m_zanim != null) _h.m_zanim.SetTrigger("interact");
                _carinhoEm.m_petEffect.Create(pos, _carinhoEm.transform.rotation);
                FalasBot.Falar(_corpo, "carinho", 5f);
                return true;
            }

            // Then hold still facing the animal for 2.5 s.
            if (Time.time - _carinhoFeitoEm < 2.5f)
            {
                StopMoving();
                LookAt(pos + Vector3.up * 0.5f);
                return true;
            }
            _carinhoEm = null;
            return false;
        }

        private Tameable BichoDomadoPerto(float raio)
        {
            var bichos = new List<Tameable>();
            foreach (Character c in Character.GetAllCharacters())
            {
                if (c == null || c.IsDead() || !c.IsTamed() || c.IsPlayer() || BotBody.EhBot(c)) continue;
                if (Vector3.Distance(c.transform.position, transform.position) > raio) continue;
                Tameable t = c.GetComponent<Tameable>();
                if (t != null) bichos.Add(t);
            }
            // Random pick among living tamed characters within the radius that are neither players
            // nor bots and have a Tameable.
            return bichos.Count != 0 ? bichos[UnityEngine.Random.Range(0, bichos.Count)] : null;
        }

        // ------------------------------------------------------------ treino

        private bool Treinar(float dt, Player dono, bool donoOk)
        {
            // Training ends when the owner is invalid, a real target appears, or the owner is over
            // 30 m away.
            if (!donoOk || _alvo != null || Vector3.Distance(dono.transform.position, transform.position) > 30f)
            {
                TreinoBot.Terminar(_corpo, "treino_acabou");
                return false;
            }

            Pose(null);
            SoltarTocha();
            Vector3 pos = dono.transform.position;
            float dist = Horizontal(transform.position, pos);
            LookAt(dono.GetCenterPoint());
            // Approach to 2.2 m, running beyond 6 m, then swing at him every 1.3 to 2.4 s.
            if (dist > 2.2f && !_h.InAttack())
            {
                Andar(dt, pos, 1.6f, dist > 6f);
                return true;
            }

            StopMoving();
            if (Time.time >= _proximoGolpeTreino && !_h.InAttack())
            {
                _proximoGolpeTreino = Time.time + UnityEngine.Random.Range(1.3f, 2.4f);
                _h.StartAttack(dono, false);
            }
            return true;
        }
    }
}
