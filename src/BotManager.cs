/*
 * Runs the local player's companion bot: it loads and saves the bot's state, spawns or recreates
 * its body, and dispatches the `/bot` console commands. AoNascer binds the state to one network
 * session and player ID, and the other entry points refuse to act or reload when that pair no
 * longer matches. Commands from the console or the AI go through Executar into the Comando
 * methods. Those methods change the shared anchors (tombstone, stay point, home, boat) and the
 * BotState. Each Tick call finishes pending door or portal moves, flushes inventory changes and,
 * every 0.5 s, spawns the body. AoSalvar writes inventories and status into the state and then to
 * the character data and a backup file, unless loading failed.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion;

/// <summary>
/// Quem decide quando o bot nasce, onde fica guardado e desaparece, ligado a quem esta jogando.
/// So roda no computador de quem joga: nos outros ele nem liga.
/// </summary>
internal static class BotManager
{
    /// <summary>
    /// Set by BotState.LerDe or by Carregar when an inventory fails to load. While it is non-null,
    /// AoSalvar still refreshes the in-memory state but skips writing the character data and the
    /// backup file. It is replaced only when AoNascer starts a new session.
    /// </summary>
    private static string _erroAoCarregar;
    /// <summary>
    /// Together with _sessaoJogadorId this identifies the session the state belongs to. AoNascer
    /// does nothing for a repeated call with the same pair, and AoSalvar and Tick refuse to act
    /// when either value differs.
    /// </summary>
    private static ZNet _sessaoRede;
    private static long _sessaoJogadorId;
    /// <summary>
    /// The body currently in the scene, or null. AoDestruirCorpo clears it, and CriarCorpo sets it.
    /// </summary>
    private static BotBody _corpo;
    /// <summary>
    /// Where the body was left when it was destroyed, or the home when a session starts. Tick
    /// recreates the body only here, and only once the owner is close and the zone is loaded.
    /// CriarCorpo clears it.
    /// </summary>
    private static Vector3? _estacionadoEm;
    /// <summary>
    /// Stay point set by `/bot ficar` from the body's position. Seguir, Chamar, Casa, boarding and
    /// the owner's death clear it.
    /// </summary>
    private static Vector3? _ficarEm;
    /// <summary>
    /// Position where the owner died. It outranks every other anchor in PontoFixo, and it is
    /// released when the owner comes back within 8 m.
    /// </summary>
    private static Vector3? _lapide;
    /// <summary>
    /// Workbench position marked as home for the current world. It is reloaded from BotState.Casas
    /// by CarregarCasa.
    /// </summary>
    private static Vector3? _casa;
    private static bool _querBarco;
    /// <summary>
    /// Earliest Time.time at which Tick may spawn the body. AoNascer puts it 3 s ahead, and Chamar
    /// and a finished portal trip reset it to 0 so spawning can happen at once.
    /// </summary>
    private static float _naoAntesDe;

    /// <summary>Quando varrer/criar o corpo de novo, em segundos.</summary>
    private static float _proximoTick;

    /// <summary>Lista dos bauzinhos do bot carregados aqui (atualizada de tempos em tempos).</summary>
    private static readonly List<Container> _bausCarregados = new List<Container>();

    /// <summary>Quando vasculha de novo os bauzinhos perto.</summary>
    private static float _proximaBuscaBaus;

    /// <summary>Camadas onde um baú pode estar (para achar com o raio na mira).</summary>
    private static int _mascaraBau;

    /// <summary>
    /// Built lazily; 0 means the mask has not been created yet. The same pattern holds for the
    /// other layer masks in this class.
    /// </summary>
    private static int _mascaraObra;
    /// <summary>
    /// Set when the owner enters a portal with the bot alongside. _portalAte gives it a 60 s limit,
    /// so a trip that never finishes cannot leave it set forever.
    /// </summary>
    private static bool _vaiPeloPortal;
    private static float _portalAte;
    /// <summary>
    /// Shared radius in metres for following through portals and doors, and for how far a work
    /// target may be from the bot.
    /// </summary>
    private const float DistanciaPraPassarPelaPorta = 40f;
    /// <summary>
    /// Dirty flag raised by the inventories' m_onChanged. GravarInventarioSePrecisar flushes it
    /// into the state at most once every 2 s.
    /// </summary>
    private static bool _inventarioMudou;
    private static float _proximaGravacaoInventario;

    /// <summary>Quantas buscas seguidas cada baú marcado não apareceu (chave = coordenadas).</summary>
    private static readonly Dictionary<string, int> _bausSumidos = new Dictionary<string, int>();

    /// <summary>Camadas de chão e obstáculo onde o bot pode aparecer.</summary>
    private static int _mascaraSolido;
    /// <summary>Camadas sólidas mais personagens: lugar já ocupado.</summary>
    private static int _mascaraOcupado;
    private static int _mascaraPeca;
    /// <summary>
    /// Horizontal clearance kept between a spawn point and any nearby portal.
    /// </summary>
    private const float DistanciaDoPortal = 2.6f;

    /// <summary>
    /// Replaced as a whole by AoNascer. Every other method reads and writes this one instance.
    /// </summary>
    private static BotState _estado = new BotState();
    /// <summary>
    /// Deadline for a pending door transit. A negative value means none is pending.
    /// </summary>
    private static float _passarPelaPortaAte = -1f;

    /// <summary>
    /// Spawn offsets around an origin, tried in this order. X runs along the facing direction and Y
    /// to the right, so (-2, 0.7) is 2 m behind and 0.7 m to the right. Most entries are beside or
    /// behind; the points in front come last.
    /// </summary>
    private static readonly Vector2[] LugaresEmVolta = new Vector2[]
    {
        new Vector2(-2f, 0.7f), new Vector2(-2f, -0.7f),
        new Vector2(-1.5f, 1.5f), new Vector2(-1.5f, -1.5f),
        new Vector2(0f, 2f), new Vector2(0f, -2f),
        new Vector2(-1f, 0.6f), new Vector2(-1f, -0.6f),
        new Vector2(-1f, 3f), new Vector2(-1f, -3f),
        new Vector2(0f, 3f), new Vector2(0f, -3f),
        new Vector2(1.5f, 1.5f), new Vector2(1.5f, -1.5f),
    };

    public static BotBody Corpo => _corpo;

    public static ModoLuta Modo => _estado.Modo;

    public static EstiloLuta Estilo => _estado.Estilo;

    /// <summary>
    /// Anchor priority: tombstone first, then stay point, then home. Null means the bot is
    /// following.
    /// </summary>
    public static Vector3? PontoFixo => _lapide ?? _ficarEm ?? _casa;

    /// <summary>
    /// True only when home is the anchor in effect, meaning no tombstone or stay point overrides
    /// it.
    /// </summary>
    public static bool EmCasa => _casa.HasValue && !_lapide.HasValue && !_ficarEm.HasValue;

    public static ModoLuta ModoAgora
    {
        get
        {
            // While the bot guards the tombstone or the home, Tranquilo is raised to Proteger; any
            // other mode passes through. For example, at home with Tranquilo this returns
            // Proteger, while at home with Cacar it returns Cacar.
            if ((!_lapide.HasValue && !EmCasa) || _estado.Modo != ModoLuta.Tranquilo)
            {
                return _estado.Modo;
            }
            return ModoLuta.Proteger;
        }
    }

    public static Vector3? Casa => _casa;

    public static bool QuerBarco => _querBarco;

    public static void CancelarBarco()
    {
        _querBarco = false;
    }

    public static Vector3? EstacionadoEm => _estacionadoEm;

    /// <summary>
    /// Null while no local character is in the game.
    /// </summary>
    private static Player Jogador => Player.m_localPlayer;

    internal static BotState Estado => _estado;

    internal static string Distancia
    {
        get
        {
            // Value stored by ComandoDistancia as "perto", "longe" or "normal". A missing key
            // reads as "normal".
            if (!_estado.Extras.TryGetValue("distancia", out string valor))
            {
                return "normal";
            }
            return valor;
        }
    }

    /// <summary>
    /// Binds the saved state to the local player when the character appears. Remote players are
    /// ignored.
    /// </summary>
    public static void AoNascer(Player p)
    {
        if (p == null || p != Jogador)
        {
            return;
        }
        // A repeat call within the same ZNet instance and player ID returns here, so the anchors
        // and the body reference survive it.
        if (_sessaoRede == ZNet.instance && _sessaoJogadorId == p.GetPlayerID())
        {
            return;
        }
        _sessaoRede = ZNet.instance;
        _sessaoJogadorId = p.GetPlayerID();
        // Per-session runtime state starts empty. The home comes back from the saved state through
        // CarregarCasa below.
        _corpo = null;
        _estacionadoEm = null;
        _ficarEm = null;
        _lapide = null;
        _vaiPeloPortal = false;
        _querBarco = false;
        // The out parameter carries the read error. Keeping it in _erroAoCarregar stops later
        // saves from overwriting data that could not be read.
        _estado = BotState.LerDe(p.m_customData, out _erroAoCarregar);
        if (_erroAoCarregar != null)
        {
            Plugin.Log.LogWarning("Bot de " + p.GetPlayerName() + ": " + _erroAoCarregar
                                  + ". A cópia de backup continua em " + CaminhoBackup(p));
        }
        CarregarCasa();
        // With a home in this world, the bot counts as parked at home. Tick then recreates it near
        // the workbench only when the owner gets within range, not beside the owner.
        if (_casa.HasValue)
        {
            _estacionadoEm = _casa;
        }
        VidaBot.AoEntrar();
        // Gives the world 3 s before Tick is allowed to spawn the body.
        _naoAntesDe = Time.time + 3f;
        Plugin.Log.LogInfo(string.Format("Personagem {0} entrou. Bot ativo: {1}.", p.GetPlayerName(), _estado.Ativo));
    }

    public static void AoSalvar(Player p)
    {
        // Saves only for the local player of the live session, so a stale or foreign state is
        // never written.
        if (p == null || p != Jogador || _sessaoJogadorId != p.GetPlayerID() || _sessaoRede != ZNet.instance)
        {
            return;
        }
        try
        {
            // Inventories and status are copied into the state first, so what gets written
            // includes the latest items and skills.
            AtualizarInventarioDoEstado();
            if (_corpo != null && _corpo.Status != null)
            {
                _corpo.Status.Salvar(_estado);
            }
            VidaBot.AoSalvar();
            // Saved data that could not be read or loaded is not written over, in the character's
            // data nor in the backup file.
            if (_erroAoCarregar != null)
            {
                return;
            }
            // The same state goes into the character's custom data and, as text, into the
            // per-character backup file.
            _estado.EscreverEm(p.m_customData);
            BackupFile.Gravar(CaminhoBackup(p), _estado.ParaTexto());
        }
        catch (Exception e)
        {
            // A failed save is only logged and does not propagate to the caller.
            Plugin.Log.LogError("Erro ao salvar o bot: " + e);
        }
    }

    /// <summary>
    /// Called when a body is destroyed. Bodies other than the current one are ignored.
    /// </summary>
    public static void AoDestruirCorpo(BotBody corpo)
    {
        if (corpo == null || corpo != _corpo)
        {
            return;
        }
        // The body's inventories and status are captured before the reference is dropped, because
        // they cannot be reached afterwards.
        AtualizarInventarioDoEstado();
        if (corpo.Status != null)
        {
            corpo.Status.Salvar(_estado);
        }
        _corpo = null;
        // During a portal trip, no parked position is recorded, so TerminarPortalSePrecisar can
        // respawn the bot beside the owner.
        if (_vaiPeloPortal)
        {
            Plugin.Log.LogInfo("Bot vai junto pelo portal.");
            return;
        }
        // The place the body vanished is remembered only while the same session is alive. On
        // logout or disconnect nothing is recorded.
        if (Jogador != null && ZNet.instance != null && ZNet.instance == _sessaoRede)
        {
            _estacionadoEm = corpo.transform.position;
            Plugin.Log.LogInfo(string.Format("Bot ficou para trás em {0}.", _estacionadoEm.Value));
        }
    }

    public static void Comando(Terminal.ConsoleEventArgs args)
    {
        Executar(args.Args, args.Context);
    }

    internal static bool ExecutarAcaoDaIA(string id, Terminal ctx)
    {
        // An unknown action id returns false, so the caller can treat it as not handled.
        if (!AcoesIA.Lista.TryGetValue(id, out (string, string) acao))
        {
            return false;
        }
        // ComandoColetar toggles, so an explicit on or off request is skipped when collection is
        // already in that state. It still reports success.
        if (id == "coletar_ligar" && Plugin.ColetaLigada.Value)
        {
            return true;
        }
        if (id == "coletar_desligar" && !Plugin.ColetaLigada.Value)
        {
            return true;
        }
        // Builds the same shape as console arguments: index 0 is the command word and index 1 is
        // the subcommand.
        Executar(("bot " + acao.Item1).Split(' ', StringSplitOptions.None), ctx);
        return true;
    }

    internal static void Executar(string[] bruto, Terminal ctx)
    {
        // Normalized words drive the matching, while the raw words are kept for the AI question at
        // the end.
        string[] partes = ComandosIngles.Normalizar(bruto);
        string sub = partes.Length >= 2 ? partes[1].ToLowerInvariant() : "";
        // Movement, boat, storage and repair commands first silently stop any work in progress.
        if (sub == "seguir" || sub == "segue" || sub == "ficar" || sub == "fica" || sub == "casa"
            || sub == "barco" || sub == "embarca" || sub == "entra" || sub == "guardar" || sub == "guarda"
            || sub == "consertar" || sub == "conserta" || sub == "reparar" || sub == "repara")
        {
            PararTrabalhoSeTiver(null);
        }
        if (sub == "paratrabalho")
        {
            bool parou = PararTrabalhoSeTiver(Tr.T("Beleza, parei."));
            ctx?.AddString(parou ? Tr.T("Bot parou de trabalhar.") : Tr.T("Ele não está trabalhando."));
            if (!parou && _corpo != null)
            {
                _corpo.Falar(Tr.T("Mas eu nem tô trabalhando!"), 5f, true);
            }
            return;
        }
        // A bare "para" stops work when the bot is working. Otherwise it falls through to the
        // music stop further down. "/bot para musica" has three parts, so it skips the work check
        // and stops the music.
        if (sub == "para" || sub == "parar")
        {
            if (partes.Length < 3 && PararTrabalhoSeTiver(Tr.T("Beleza, parei.")))
            {
                ctx?.AddString(Tr.T("Bot parou de trabalhar."));
                return;
            }
        }
        if (sub == "help" || sub == "ajuda" || sub == "comandos" || sub == "?")
        {
            ComandoAjuda(ctx, partes.Length >= 3 ? partes[2] : null);
            return;
        }
        if (sub == "ia" || sub == "ai")
        {
            IABot.Comando(ctx, partes);
            return;
        }
        if (sub == "modo")
        {
            ComandoModo(ctx, partes.Length >= 3 ? partes[2] : null);
            return;
        }
        if (sub == "estilo")
        {
            ComandoEstilo(ctx, partes.Length >= 3 ? partes[2] : null);
            return;
        }
        if (sub == "habilidades" || sub == "habilidade")
        {
            ComandoHabilidades(ctx);
            return;
        }
        if (sub == "ficar" || sub == "fica")
        {
            ComandoFicar(ctx);
            return;
        }
        if (sub == "casa")
        {
            ComandoCasa(ctx);
            return;
        }
        if (sub == "coletar" || sub == "coleta" || sub == "pegar")
        {
            ComandoColetar(ctx);
            return;
        }
        if (sub == "bau" || sub == "baú")
        {
            ComandoBau(ctx);
            return;
        }
        if (sub == "guardar" || sub == "guarda")
        {
            ComandoGuardar(ctx);
            return;
        }
        if (sub == "consertar" || sub == "conserta" || sub == "reparar" || sub == "repara")
        {
            ComandoConsertar(ctx);
            return;
        }
        if (sub == "barco" || sub == "embarca" || sub == "entra")
        {
            ComandoBarco(ctx, true);
            return;
        }
        if (sub == "sair" || sub == "sai" || sub == "desce" || sub == "desembarca")
        {
            ComandoBarco(ctx, false);
            return;
        }
        // The optional third word, lowercased. It decides between the music commands and other
        // uses of "toca" and "para".
        string arg = partes.Length >= 3 ? partes[2].ToLowerInvariant() : "";
        bool falaDeMusica = arg == "musica" || arg == "música" || arg == "musicas" || arg == "músicas";
        // "toca" counts as a music command only when it stands alone or is followed by a music
        // word. Anything else goes on to the AI question.
        if (sub == "musica" || sub == "música" || ((sub == "toca" || sub == "tocar") && (falaDeMusica || arg == "")))
        {
            ComandoMusica(ctx);
            return;
        }
        if (sub == "proxima" || sub == "próxima" || sub == "pula")
        {
            ComandoProxima(ctx);
            return;
        }
        if (sub == "para" || sub == "parar")
        {
            if (falaDeMusica || arg == "")
            {
                ComandoPararMusica(ctx);
                return;
            }
        }
        if (sub == "seguir" || sub == "segue")
        {
            ComandoSeguir(ctx);
            return;
        }
        if (sub == "status")
        {
            ComandoStatus(ctx);
            return;
        }
        if (sub == "diario" || sub == "diário")
        {
            ComandoDiario(ctx);
            return;
        }
        if (sub == "pose" || sub == "foto")
        {
            ComandoPose(ctx);
            return;
        }
        if (sub == "perto" || sub == "longe" || sub == "normal")
        {
            ComandoDistancia(ctx, sub);
            return;
        }
        if (sub == "treinar" || sub == "treino")
        {
            ComandoTreinar(ctx);
            return;
        }
        if (sub == "carroca" || sub == "carroça" || sub == "carro" || sub == "puxar" || sub == "solta")
        {
            ComandoCarroca(ctx, sub == "solta");
            return;
        }
        // Any unmatched input with at least one word after the command is sent to the AI as a
        // question, built from the raw words.
        if (bruto.Length >= 2)
        {
            IABot.Perguntar(ctx, string.Join(" ", bruto, 1, bruto.Length - 1));
            return;
        }
        // A bare "/bot" summons the bot.
        Chamar(ctx);
    }

    /// <summary>
    /// Returns the body's AI component, or null after telling the user. Commands that need the body
    /// nearby go through this.
    /// </summary>
    private static CompanionAI IaDoBot(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return null;
        }
        CompanionAI ia = _corpo ? _corpo.GetComponent<CompanionAI>() : null;
        if (ia == null)
        {
            terminal?.AddString(Tr.T("Seu bot não está aqui perto."));
        }
        return ia;
    }

    private static void ComandoStatus(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        Dictionary<string, string> extras = _estado.Extras;
        string nl = Environment.NewLine;
        string comida = VidaBot.NomeComidaFavorita();
        terminal?.AddString(
            Tr.T("Status do bot:") + nl
            + Tr.T("  Bichos derrotados: {0} (chefes: {1})", Diario.Total(extras, Diario.Mortes), Diario.Total(extras, Diario.Chefes)) + nl
            + Tr.T("  Árvores derrubadas: {0}", Diario.Total(extras, Diario.Arvores)) + nl
            + Tr.T("  Pedras e minérios quebrados: {0}", Diario.Total(extras, Diario.Pedras)) + nl
            + Tr.T("  Coisas pegas do chão: {0}", Diario.Total(extras, Diario.Coletados)) + nl
            + Tr.T("  Vezes que caiu: {0}", Diario.Total(extras, Diario.Quedas)) + nl
            + Tr.T("  Dias com você: {0}", Mathf.Max(1, Diario.Total(extras, Diario.Dias))) + nl
            + (comida != null ? Tr.T("  Comida favorita: {0}", comida) + nl : "")
            + Tr.T("  (habilidades: /bot habilidades)"));
        if (_corpo != null)
        {
            _corpo.Falar(Tr.T("Já derrubei {0} bichos e {1} árvores!", Diario.Total(extras, Diario.Mortes), Diario.Total(extras, Diario.Arvores)), 6f, true);
        }
    }

    private static void ComandoDiario(Terminal terminal)
    {
        // Local formatter shared by the today and yesterday lines. The delegate decides which
        // day's counter is read for each key.
        string Linha(string titulo, Func<string, int> ler)
        {
            return Tr.T("{0}: {1} bichos, {2} árvores, {3} pedras/minérios, ", titulo, ler(Diario.Mortes), ler(Diario.Arvores), ler(Diario.Pedras))
                   + Tr.T("{0} coisas pegas, caiu {1} vez(es)", ler(Diario.Coletados), ler(Diario.Quedas));
        }

        if (!PodeMudar(terminal))
        {
            return;
        }
        Dictionary<string, string> extras = _estado.Extras;
        string nl = Environment.NewLine;
        // Shows day 0 when the environment manager is not present.
        int dia = EnvMan.instance ? EnvMan.instance.GetDay() : 0;
        terminal?.AddString(
            Tr.T("Diário do bot (dia {0}):", dia) + nl
            + "  " + Linha(Tr.T("Hoje"), k => Diario.Hoje(extras, k)) + nl
            + "  " + Linha(Tr.T("Ontem"), k => Diario.Ontem(extras, k)));
        if (_corpo != null)
        {
            int mortes = Diario.Hoje(extras, Diario.Mortes);
            int arvores = Diario.Hoje(extras, Diario.Arvores);
            int pedras = Diario.Hoje(extras, Diario.Pedras);
            // With no kills, trees or stones today, the bot says the day was quiet instead of
            // listing zeros.
            _corpo.Falar(mortes + arvores + pedras == 0
                ? Tr.T("Hoje foi tranquilo. Nada pra contar ainda!")
                : Tr.T("Hoje: {0} bichos, {1} árvores e {2} pedras. Dia bom!", mortes, arvores, pedras), 7f, true);
        }
    }

    private static void ComandoPose(Terminal terminal)
    {
        CompanionAI ia = IaDoBot(terminal);
        if (ia == null)
        {
            return;
        }
        ia.ComecarPose();
        terminal?.AddString(Tr.T("O bot vai posar do seu lado uns segundos. Tira o print!"));
    }

    private static void ComandoDistancia(Terminal terminal, string qual)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        // The same word is what Distancia returns, and it is also the key FalasBot uses for the
        // bot's spoken reply.
        _estado.Extras["distancia"] = qual;
        terminal?.AddString(qual == "perto"
            ? Tr.T("O bot vai ficar colado em você (bom pra caverna e cripta). /bot normal volta.")
            : qual == "longe"
                ? Tr.T("O bot vai ficar uns 8 m atrás (não entra na frente do arco). /bot normal volta.")
                : Tr.T("O bot voltou pra distância normal."));
        if (_corpo != null)
        {
            FalasBot.Falar(_corpo, qual, 5f);
        }
    }

    private static void ComandoTreinar(Terminal terminal)
    {
        if (IaDoBot(terminal) == null)
        {
            return;
        }
        // Works as a toggle: a second call ends the running session instead of starting one.
        if (TreinoBot.Ativo)
        {
            TreinoBot.Terminar(_corpo, "treino_acabou");
            terminal?.AddString(Tr.T("Treino encerrado."));
            return;
        }
        // Work is stopped before a sparring session begins.
        PararTrabalhoSeTiver(null);
        TreinoBot.Comecar(_corpo);
        terminal?.AddString(Tr.T("Treino! Luta de mentira, ninguém perde vida. Primeiro a acertar {0} golpes ganha. /bot treinar de novo para.", TreinoBot.Pontos));
    }

    private static void ComandoCarroca(Terminal terminal, bool soltar)
    {
        CompanionAI ia = IaDoBot(terminal);
        if (ia == null)
        {
            return;
        }
        if (soltar)
        {
            ia.SoltarCarroca(true);
            terminal?.AddString(Tr.T("O bot soltou a carroça."));
            return;
        }
        // Sampled before PegarCarroca. A bot that already had a cart gets the "released" reply.
        bool tinha = ia.TemCarroca;
        string erro = ia.PegarCarroca(Jogador);
        terminal?.AddString(erro ?? (tinha
            ? Tr.T("O bot soltou a carroça.")
            : Tr.T("O bot vai engatar a carroça mais perto. /bot solta (ou /bot carroca de novo) solta.")));
    }

    private static void ComandoAjuda(Terminal terminal, string pagina)
    {
        if (terminal == null)
        {
            return;
        }
        // The page number is clamped to 1 through 3, and a missing or non-numeric page means page
        // 1. For example, "help 7" shows page 3.
        int atual = int.TryParse(pagina, out int lida) ? Mathf.Clamp(lida, 1, 3) : 1;
        string teclaRoda = Plugin.TeclaRoda.Value.ToString();
        string teclaTrabalho = Plugin.TeclaTrabalho.Value.ToString();
        List<string> linhas = new List<string>
        {
            Tr.T("<color=yellow>==== Comandos do bot ({0}/{1}) ====</color>", atual, 3)
        };
        if (atual == 1)
        {
            linhas.Add(Tr.T("<color=orange>Básico</color>"));
            linhas.Add(Tr.T("  /bot — chama o bot (ele aparece do seu lado)"));
            linhas.Add(Tr.T("  /bot seguir · /bot ficar · /bot casa (cuida da base)"));
            linhas.Add(Tr.T("  /bot perto · /bot longe · /bot normal — distância de seguir"));
            linhas.Add(Tr.T("  /bot barco · /bot sair — sobe e desce do barco"));
            linhas.Add(Tr.T("  Tecla {0} — roda de comandos   ·   E no bot — mochila e equipamento", teclaRoda));
            linhas.Add(Tr.T("<color=orange>Luta</color>"));
            linhas.Add(Tr.T("  /bot modo tranquilo | proteger | caçar"));
            linhas.Add(Tr.T("  /bot estilo agressivo | equilibrado | defensivo"));
            linhas.Add(Tr.T("  /bot habilidades · /bot treinar (luta de mentira, até 10 pontos)"));
        }
        else if (atual == 2)
        {
            linhas.Add(Tr.T("<color=orange>Trabalho</color>"));
            linhas.Add(Tr.T("  Tecla {0} olhando pra árvore/pedra/minério — corta ou minera ({1} no nada ou /bot para: para)", teclaTrabalho, teclaTrabalho));
            linhas.Add(Tr.T("  /bot coletar — liga/desliga pegar coisas do chão"));
            linhas.Add(Tr.T("  /bot bau (olhando pro baú) — marca/desmarca baú dele · /bot guardar — guarda a mochila"));
            linhas.Add(Tr.T("  /bot consertar — conserta tudo na bancada/forja"));
            linhas.Add(Tr.T("  /bot carroca — engata/solta a carroça · /bot solta"));
            linhas.Add(Tr.T("<color=orange>Diversão</color>"));
            linhas.Add(Tr.T("  /bot toca musica · /bot proxima · /bot para musica"));
            linhas.Add(Tr.T("  /bot pose — pose pra print · /bot status · /bot diario"));
        }
        else
        {
            linhas.Add(Tr.T("<color=orange>Conversa (IA, opcional)</color>"));
            linhas.Add(Tr.T("  /bot ia — liga a IA (grátis, com a sua conta Google)"));
            linhas.Add(Tr.T("  /bot ia help — passo a passo pra ligar a IA"));
            linhas.Add(Tr.T("  /bot <pergunta> — conversa e tira dúvidas do Valheim (ex.: /bot como pego prata?)"));
            linhas.Add(Tr.T("  /bot ia status · /bot ia esquecer · /bot ia desligar"));
        }
        linhas.Add(atual < 3
            ? Tr.T("<color=#aaaaaa>/bot help {0} — próxima página</color>", atual + 1)
            : Tr.T("<color=#aaaaaa>/bot help — volta pra primeira página</color>"));
        foreach (string linha in linhas)
        {
            terminal.AddString(linha);
        }
    }

    /// <summary>
    /// Gate used by most commands. It needs a local player, and for a character that is not yet
    /// bound it runs AoNascer first. It returns true even when no body exists.
    /// </summary>
    private static bool PodeMudar(Terminal terminal)
    {
        Player p = Jogador;
        if (p == null)
        {
            terminal?.AddString(Tr.T("Você precisa estar dentro do jogo."));
            return false;
        }
        if (_sessaoJogadorId != p.GetPlayerID())
        {
            // Loads the right character's state before any command changes it.
            AoNascer(p);
        }
        return true;
    }

    private static void ComandoModo(Terminal terminal, string texto)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        if (string.IsNullOrEmpty(texto))
        {
            terminal?.AddString(Tr.T("Modo do bot: {0}. Opções: tranquilo (só revida), proteger (monstros até 10 m de você), caçar (até 30 m, bichos também).", Luta.NaTela(_estado.Modo)));
            return;
        }
        if (!Luta.LerModo(texto, out ModoLuta modo))
        {
            terminal?.AddString(Tr.T("Não conheço o modo \"{0}\". Use: tranquilo, proteger ou caçar.", texto));
            return;
        }
        _estado.Modo = modo;
        terminal?.AddString(Tr.T("Modo do bot: {0}.", Luta.NaTela(modo)));
        if (_corpo != null)
        {
            // Proteger has no case here and falls through to the line after the switch.
            switch (modo)
            {
                case ModoLuta.Tranquilo:
                    _corpo.Falar(Tr.T("Beleza, fico na minha. Só revido."), 6f, true);
                    return;
                case ModoLuta.Cacar:
                    _corpo.Falar(Tr.T("Bora caçar!"), 6f, true);
                    return;
            }
            _corpo.Falar(Tr.T("Tô de olho em você. Ninguém chega perto."), 6f, true);
        }
    }

    private static void ComandoEstilo(Terminal terminal, string texto)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        if (string.IsNullOrEmpty(texto))
        {
            terminal?.AddString(Tr.T("Estilo do bot: {0}. Opções: agressivo (bate mais), equilibrado (ataca e defende), defensivo (defende e contra-ataca).", Luta.NaTela(_estado.Estilo)));
            return;
        }
        if (!Luta.LerEstilo(texto, out EstiloLuta estilo))
        {
            terminal?.AddString(Tr.T("Não conheço o estilo \"{0}\". Use: agressivo, equilibrado ou defensivo.", texto));
            return;
        }
        _estado.Estilo = estilo;
        terminal?.AddString(Tr.T("Estilo do bot: {0}.", Luta.NaTela(estilo)));
        if (_corpo != null)
        {
            // Equilibrado has no case here and gets the line after the switch.
            switch (estilo)
            {
                case EstiloLuta.Agressivo:
                    _corpo.Falar(Tr.T("Pra cima deles!"), 6f, true);
                    return;
                case EstiloLuta.Defensivo:
                    _corpo.Falar(Tr.T("Escudo na frente. Espero e revido."), 6f, true);
                    return;
            }
            _corpo.Falar(Tr.T("Defendo e ataco na hora certa."), 6f, true);
        }
    }

    private static void ComandoHabilidades(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        // While a live, active status exists, its skills are current. Otherwise the last saved
        // text is parsed.
        HabilidadesBot habilidades = _corpo != null && _corpo.Status != null && _corpo.Status.Ativo
            ? _corpo.Status.Habilidades
            : HabilidadesBot.DeTexto(_estado.Habilidades);
        List<string> linhas = new List<string>();
        foreach (KeyValuePair<int, HabilidadesBot.Habilidade> par in habilidades.Lista)
        {
            // Skills with no level and no progress are left out.
            if (par.Value.Nivel > 0f || par.Value.Acumulado > 0f)
            {
                Skills.SkillType tipo = (Skills.SkillType)par.Key;
                string nome = Localization.instance.Localize("$skill_" + tipo.ToString().ToLowerInvariant());
                float requisito = HabilidadesBot.Requisito(par.Value.Nivel);
                // The percentage is Acumulado over the requirement for the current level, clamped
                // to 0 through 1. For example, 5 accumulated against a requirement of 20 shows
                // 25%.
                linhas.Add(Tr.T("  {0}: {1:0} ({2:0}% pro próximo)", nome, par.Value.Nivel, Mathf.Clamp01(par.Value.Acumulado / requisito) * 100f));
            }
        }
        terminal?.AddString(linhas.Count == 0
            ? Tr.T("O bot ainda não tem habilidade nenhuma. Ela sobe lutando e defendendo, igual a sua.")
            : Tr.T("Habilidades do bot:") + Environment.NewLine + string.Join(Environment.NewLine, linhas));
    }

    private static void ComandoFicar(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        if (_corpo == null)
        {
            terminal?.AddString(Tr.T("Seu bot não está aqui perto."));
            return;
        }
        // The stay point is where the body stands, not where the owner is.
        _ficarEm = _corpo.transform.position;
        _corpo.Falar(Tr.T("Beleza, fico aqui, {0}.", NomeDoDono(Jogador)), 6f, true);
        terminal?.AddString(Tr.T("Bot ficando aqui. Use /bot seguir pra ele voltar a te acompanhar."));
    }

    private static void ComandoMusica(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        string erro = MusicaBot.Tocar(_corpo);
        terminal?.AddString(erro ?? Tr.T("Bot tocando música. /bot proxima pula, /bot para musica para."));
    }

    private static void ComandoProxima(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        // Asking for the next song while nothing plays starts the music instead.
        if (!MusicaBot.Tocando)
        {
            ComandoMusica(terminal);
            return;
        }
        MusicaBot.Proxima(_corpo, "pedida");
    }

    private static void ComandoPararMusica(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        // Read before stopping, so the reply says whether anything was actually playing.
        bool tocava = MusicaBot.Tocando;
        MusicaBot.Parar();
        if (tocava && _corpo != null)
        {
            _corpo.Falar(Tr.T("Tá bom, parei."), 4f, true);
        }
        terminal?.AddString(tocava ? Tr.T("Música parada.") : Tr.T("Ele não estava tocando nada."));
    }

    private static void ComandoBarco(Terminal terminal, bool entrar)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        if (_corpo == null)
        {
            terminal?.AddString(Tr.T("Seu bot não está aqui perto."));
            return;
        }
        if (entrar)
        {
            // Boarding clears the stay point. Leaving only clears the flag, the same way
            // CancelarBarco does.
            _querBarco = true;
            _ficarEm = null;
            terminal?.AddString(Tr.T("Bot subindo no barco. /bot sair faz ele descer (e ele desce junto quando você desembarca)."));
            return;
        }
        bool estava = _querBarco;
        _querBarco = false;
        terminal?.AddString(estava ? Tr.T("Bot descendo do barco.") : Tr.T("Ele não está no barco."));
    }

    /// <summary>
    /// Teleports the current body next to the owner. It does nothing without a player or a body.
    /// </summary>
    public static void TrazerProLadoDoDono()
    {
        Player p = Jogador;
        if (p == null || _corpo == null)
        {
            return;
        }
        MoverCorpo(PosicaoDoLado(p));
    }

    private static void ComandoColetar(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        // Flips the shared config entry. The AI path relies on this being a toggle.
        Plugin.ColetaLigada.Value = !Plugin.ColetaLigada.Value;
        bool ligada = Plugin.ColetaLigada.Value;
        terminal?.AddString(ligada
            ? Tr.T("Coleta ligada: o bot pega o que estiver no chão perto dele (sem passar do peso). /bot coletar desliga.")
            : Tr.T("Coleta desligada: o bot não pega mais nada do chão. /bot coletar liga de novo."));
        if (_corpo != null)
        {
            _corpo.Falar(ligada ? Tr.T("Deixa que eu pego as coisas!") : Tr.T("Beleza, não pego mais nada do chão."), 6f, true);
        }
    }

    public static IReadOnlyList<Container> BausCarregados => _bausCarregados;

    /// <summary>
    /// Reference match against the chests found by the last AtualizarBaus, so only loaded chests
    /// within 80 m of the owner count.
    /// </summary>
    public static bool EhBauDoBot(Container c)
    {
        if (c == null)
        {
            return false;
        }
        foreach (Container bau in _bausCarregados)
        {
            if (bau == c)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>O baú que o jogador está olhando (pela mira), ou null.</summary>
    private static Container BauOlhado(Player p)
    {
        // The game's hover target is tried first, and any child collider is mapped up to its
        // Container.
        GameObject olhando = p.GetHoverObject();
        Container bauNaMira = olhando ? olhando.GetComponentInParent<Container>() : null;
        if (bauNaMira != null)
        {
            return bauNaMira;
        }

        Camera cam = GameCamera.instance ? GameCamera.instance.m_camera : Camera.main;
        if (cam == null)
        {
            return null;
        }
        if (_mascaraBau == 0)
        {
            _mascaraBau = LayerMask.GetMask("piece", "piece_nonsolid", "Default");
        }
        Ray raio = new Ray(cam.transform.position, cam.transform.forward);
        // The ray must reach past the player, so its length is the camera-to-player distance plus
        // the interact reach and 1 m. With the camera 4 m behind and a 5 m reach, that is 10 m.
        float alcance = Vector3.Distance(cam.transform.position, p.transform.position)
                      + p.m_maxInteractDistance + 1.0f;
        // Trigger colliders are included, since a chest may be detected through one.
        RaycastHit[] acertos = Physics.RaycastAll(raio, alcance, _mascaraBau, QueryTriggerInteraction.Collide);
        // RaycastAll does not sort its hits, so they are sorted nearest first.
        System.Array.Sort(acertos, static (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit acerto in acertos)
        {
            Container bau = acerto.collider.GetComponentInParent<Container>();
            // Only a chest within the interact reach plus 1.5 m of the player is accepted.
            if (bau != null && Vector3.Distance(bau.transform.position, p.transform.position)
                <= p.m_maxInteractDistance + 1.5f)
            {
                return bau;
            }
        }
        return null;
    }

    /// <summary>
    /// Procura todos os baús do bot neste mundo e monta a lista dos que estão carregados agora. Um baú
    /// marcado que está longe do dono fica fora da lista até ele voltar.
    /// </summary>
    private static void AtualizarBaus(bool agora = false)
    {
        if (!agora && Time.time < _proximaBuscaBaus)
        {
            return;
        }
        // The timer advances before the early returns, so even an empty search waits a second
        // before the next one.
        _proximaBuscaBaus = Time.time + 1.0f;

        // The list is rebuilt from scratch on every search.
        _bausCarregados.Clear();
        Player p = Jogador;
        long mundo = MundoAtual();
        // With no player, an unknown world, or no marks, the list stays empty.
        if (p == null || mundo == 0 || string.IsNullOrEmpty(_estado.Baus))
        {
            return;
        }
        if (_mascaraBau == 0)
        {
            _mascaraBau = LayerMask.GetMask("piece", "piece_nonsolid", "Default");
        }

        BausBot marcados = BausBot.DeTexto(_estado.Baus);
        bool mudou = false;
        foreach (float[] coordenada in marcados.DoMundo(mundo))
        {
            Vector3 ponto = new Vector3(coordenada[0], coordenada[1], coordenada[2]);
            // Baú longe demais do dono: fica fora da lista até ele voltar.
            if (Vector3.Distance(ponto, p.transform.position) > 80f)
            {
                continue;
            }
            Container bau = null;
            // Looks for a container collider within 0.8 m of the mark. The container's own
            // position must also be within BausBot.Tolerancia of it.
            Collider[] perto = Physics.OverlapSphere(ponto, 0.8f, _mascaraBau, QueryTriggerInteraction.Collide);
            for (int j = 0; j < perto.Length; j++)
            {
                Container candidato = perto[j].GetComponentInParent<Container>();
                if (candidato != null && Vector3.Distance(candidato.transform.position, ponto) <= BausBot.Tolerancia)
                {
                    bau = candidato;
                    break;
                }
            }
            // Coordinates are rounded to two decimals for the miss counter key. The same mark
            // always yields the same key.
            string chave = string.Format("{0:0.##}:{1:0.##}:{2:0.##}", coordenada[0], coordenada[1], coordenada[2]);
            if (bau != null)
            {
                // Finding the chest resets its miss count.
                _bausSumidos.Remove(chave);
                if (!_bausCarregados.Contains(bau))
                {
                    _bausCarregados.Add(bau);
                }
                continue;
            }
            // Área carregada, perto, e o baú não aparece: pode ter sido desmontado. Só desmarca
            // depois de 5 buscas seguidas sem achar.
            if (Vector3.Distance(ponto, p.transform.position) < 30f && ZoneSystem.instance != null
                && ZoneSystem.instance.IsZoneLoaded(ponto))
            {
                // An absent key reads as 0, so the first miss stores 1.
                _bausSumidos.TryGetValue(chave, out int vezesSumido);
                vezesSumido++;
                // On the fifth consecutive miss the mark is removed for good. Misses are only
                // counted while the spot is within 30 m and its zone is loaded.
                if (vezesSumido >= 5)
                {
                    marcados.Tirar(mundo, coordenada[0], coordenada[1], coordenada[2]);
                    _bausSumidos.Remove(chave);
                    mudou = true;
                    Plugin.Log.LogInfo($"Baú do bot em {ponto} sumiu (desmontado?): desmarquei.");
                }
                else
                {
                    _bausSumidos[chave] = vezesSumido;
                }
            }
        }
        // The marks are written back to the state only when one was removed.
        if (mudou)
        {
            _estado.Baus = marcados.ParaTexto();
        }
    }

    private static void ComandoBau(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        Player p = Jogador;
        long mundo = MundoAtual();
        // Marks are kept per world, so an unknown world id refuses the command.
        if (mundo == 0)
        {
            terminal?.AddString(Tr.T("Não deu pra saber qual mundo é este."));
            return;
        }
        Container bau = BauOlhado(p);
        // Rejects the bot's own backpacks, tombstones, ships, carts and any container without a
        // Piece, whose creator the privacy check needs.
        if (bau == null || BotBody.EhMochilaDeBot(bau) || bau.GetComponentInParent<TombStone>() != null
            || bau.GetComponentInParent<Ship>() != null || bau.GetComponentInParent<Vagon>() != null
            || bau.m_piece == null)
        {
            terminal?.AddString(Tr.T("Olha pra um baú (a mira em cima dele) e usa /bot bau. Barco, carroça e lápide não valem."));
            return;
        }
        Vector3 pos = bau.transform.position;
        // A private chest must have been built by this player, and the spot must pass the ward
        // access check.
        if ((bau.m_privacy == Container.PrivacySetting.Private && bau.m_piece.GetCreator() != p.GetPlayerID())
            || !PrivateArea.CheckAccess(pos, 0f, true, false))
        {
            terminal?.AddString(Tr.T("Esse baú não é seu (é privado ou está protegido)."));
            return;
        }
        BausBot marcados = BausBot.DeTexto(_estado.Baus);
        // Toggles the mark. It returns true when the chest is now marked.
        bool marcou = marcados.Alternar(mundo, pos.x, pos.y, pos.z);
        _estado.Baus = marcados.ParaTexto();
        // Forces an immediate rebuild so the new mark shows up without waiting for the one-second
        // throttle.
        AtualizarBaus(true);
        int quantos = marcados.QuantosNoMundo(mundo);
        terminal?.AddString(marcou
            ? Tr.T("Baú marcado pro bot ({0} neste mundo). /bot guardar manda ele guardar a mochila nos baús dele.", quantos)
            : Tr.T("Baú desmarcado ({0} baú(s) do bot neste mundo).", quantos));
        if (_corpo != null)
        {
            _corpo.Falar(marcou ? Tr.T("Esse baú é meu agora!") : Tr.T("Beleza, esse não é mais meu."), 6f, true);
        }
        Plugin.Log.LogInfo(string.Format("Baú do bot {0} em {1} (mundo {2}).", marcou ? "marcado" : "desmarcado", pos, mundo));
    }

    private static void ComandoGuardar(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        if (_corpo == null)
        {
            terminal?.AddString(Tr.T("Seu bot não está aqui perto."));
            return;
        }
        // Storing needs at least one marked chest in the current world.
        if (BausBot.DeTexto(_estado.Baus).QuantosNoMundo(MundoAtual()) == 0)
        {
            terminal?.AddString(Tr.T("O bot ainda não tem baú neste mundo. Olha pra um baú e usa /bot bau."));
            return;
        }
        CompanionAI ia = _corpo.GetComponent<CompanionAI>();
        string erro = ia != null ? ia.ComecarAGuardar(true) : Tr.T("O bot não está pronto.");
        terminal?.AddString(erro ?? Tr.T("Bot indo guardar a mochila nos baús dele (o que está no painel ele não guarda)."));
    }

    private static void VerTeclaRoda()
    {
        Player p = Jogador;
        // Opens only on a fresh key press while the player is taking input and no radial menu is
        // already open.
        if (p == null || !Plugin.TeclaRoda.Value.IsDown() || !p.TakeInput() || Hud.InRadial())
        {
            return;
        }
        if (!_estado.Ativo)
        {
            Avisar(p, Tr.T("Você ainda não tem bot. Use /bot primeiro."));
            return;
        }
        RodaBot.Abrir();
    }

    private static void ComandoConsertar(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        if (_corpo == null)
        {
            terminal?.AddString(Tr.T("Seu bot não está aqui perto."));
            return;
        }
        CompanionAI ia = _corpo.GetComponent<CompanionAI>();
        string erro = ia != null ? ia.ComecarConserto() : Tr.T("Seu bot não está pronto.");
        terminal?.AddString(erro ?? Tr.T("Bot indo consertar as coisas dele na bancada/forja mais perto."));
    }

    /// <summary>
    /// Returns true only when the bot was working and has been told to stop. A null line is passed
    /// through to PararTrabalho.
    /// </summary>
    private static bool PararTrabalhoSeTiver(string fala)
    {
        CompanionAI ia = _corpo != null ? _corpo.GetComponent<CompanionAI>() : null;
        if (ia == null || !ia.Trabalhando)
        {
            return false;
        }
        ia.PararTrabalho(fala);
        return true;
    }

    private static void VerTeclaTrabalho()
    {
        Player p = Jogador;
        if (p == null || !Plugin.TeclaTrabalho.Value.IsDown() || !p.TakeInput())
        {
            return;
        }
        if (_corpo == null)
        {
            Avisar(p, Tr.T("Seu bot não está aqui perto."));
            return;
        }
        MonoBehaviour obra = ObraOlhada(p);
        CompanionAI ia = _corpo.GetComponent<CompanionAI>();
        // Pressing the key while aiming at nothing stops current work. If the bot is idle, it
        // shows a hint instead.
        if (obra == null)
        {
            if (ia != null && ia.Trabalhando)
            {
                ia.PararTrabalho(Tr.T("Beleza, parei."));
                Avisar(p, Tr.T("Bot parou de trabalhar."));
                return;
            }
            Avisar(p, Tr.T("Olha pra uma árvore, tronco, pedra ou minério e aperta a tecla de novo."));
            return;
        }
        // The target must be within 40 m of the bot itself, not of the player.
        if (Vector3.Distance(obra.transform.position, _corpo.transform.position) > DistanciaPraPassarPelaPorta)
        {
            Avisar(p, Tr.T("Isso tá longe demais do seu bot."));
            return;
        }
        string erro = ia != null ? ia.ComecarTrabalho(obra) : Tr.T("Seu bot não está pronto.");
        if (erro != null)
        {
            Avisar(p, erro);
        }
    }

    private static MonoBehaviour ObraOlhada(Player p)
    {
        Camera cam = GameCamera.instance ? GameCamera.instance.m_camera : Camera.main;
        if (cam == null)
        {
            return null;
        }
        if (_mascaraObra == 0)
        {
            _mascaraObra = LayerMask.GetMask("Default", "static_solid", "Default_small", "terrain", "piece", "piece_nonsolid", "vehicle", "item");
        }
        // Hits up to 50 m. Triggers are ignored, and the hits are sorted nearest first because
        // RaycastAll returns them unordered.
        RaycastHit[] acertos = Physics.RaycastAll(new Ray(cam.transform.position, cam.transform.forward), 50f, _mascaraObra, QueryTriggerInteraction.Ignore);
        System.Array.Sort(acertos, static (a, b) => a.distance.CompareTo(b.distance));
        int camadaTerreno = LayerMask.NameToLayer("terrain");
        foreach (RaycastHit acerto in acertos)
        {
            // Characters are skipped, so the player's own body or a creature in front does not
            // block the look.
            if (acerto.collider.GetComponentInParent<Character>() != null)
            {
                continue;
            }
            MonoBehaviour obra = CompanionAI.AcharObra(acerto.collider);
            if (obra != null)
            {
                return obra;
            }
            // Terrain or a building piece without a work target stops the search, so nothing
            // behind a wall or under the ground is picked.
            if (acerto.collider.gameObject.layer == camadaTerreno || acerto.collider.GetComponentInParent<Piece>() != null)
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns 0 when no world is loaded. Callers treat 0 as an unknown world.
    /// </summary>
    private static long MundoAtual()
    {
        if (ZNet.m_world == null)
        {
            return 0;
        }
        return ZNet.m_world.m_uid;
    }

    /// <summary>
    /// Reads this world's home from the saved per-world homes. It stays null when the world is
    /// unknown or has no home.
    /// </summary>
    private static void CarregarCasa()
    {
        _casa = null;
        long mundo = MundoAtual();
        if (mundo == 0)
        {
            return;
        }
        float[] onde = CasasBot.DeTexto(_estado.Casas).Onde(mundo);
        if (onde != null)
        {
            _casa = new Vector3(onde[0], onde[1], onde[2]);
        }
    }

    private static void ComandoCasa(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        Player p = Jogador;
        long mundo = MundoAtual();
        if (mundo == 0)
        {
            terminal?.AddString(Tr.T("Não deu pra saber qual mundo é este."));
            return;
        }
        // Uses the nearest workbench within 20 m of the player. The home is the bench's position,
        // not the player's.
        CraftingStation bancada = CraftingStation.FindClosestStationInRange("$piece_workbench", p.transform.position, 20f);
        if (bancada == null)
        {
            terminal?.AddString(Tr.T("Não tem bancada perto (até 20 m). Fica perto da bancada da sua base e usa /bot casa."));
            if (_corpo != null)
            {
                _corpo.Falar(Tr.T("Cadê a bancada? Preciso de uma pra saber onde é a casa."), 8f, true);
            }
            return;
        }
        Vector3 pos = bancada.transform.position;
        CasasBot casas = CasasBot.DeTexto(_estado.Casas);
        casas.Marcar(mundo, pos.x, pos.y, pos.z);
        _estado.Casas = casas.ParaTexto();
        _casa = pos;
        // Marking a home clears the stay point, so the home becomes the anchor.
        _ficarEm = null;
        if (_corpo != null)
        {
            _corpo.Falar(Tr.T("Beleza, {0}! Fico cuidando da casa.", NomeDoDono(p)), 8f, true);
        }
        terminal?.AddString(Tr.T("Casa marcada nesta bancada (só neste mundo). Ele fica por aqui. /bot seguir faz ele voltar a te acompanhar."));
        Plugin.Log.LogInfo(string.Format("Casa do bot marcada em {0} (mundo {1}).", pos, mundo));
    }

    /// <summary>
    /// Drops every anchor, including this world's saved home, so the bot goes back to following.
    /// </summary>
    private static void ComandoSeguir(Terminal terminal)
    {
        if (!PodeMudar(terminal))
        {
            return;
        }
        // Sampled before the anchors are cleared, only to choose the reply.
        bool estavaParado = _ficarEm.HasValue || _lapide.HasValue || _casa.HasValue;
        _ficarEm = null;
        _lapide = null;
        if (_casa.HasValue)
        {
            CasasBot casas = CasasBot.DeTexto(_estado.Casas);
            casas.Tirar(MundoAtual());
            _estado.Casas = casas.ParaTexto();
            _casa = null;
            Plugin.Log.LogInfo("Casa do bot desmarcada neste mundo.");
        }
        if (_corpo != null)
        {
            _corpo.Falar(estavaParado
                ? Tr.T("Bora, {0}!", NomeDoDono(Jogador))
                : Tr.T("Já tô te seguindo, {0}!", NomeDoDono(Jogador)), 6f, true);
            return;
        }
        // With no body but a parked spot, the reply tells the player how far to walk back.
        // Following does not clear that spot.
        if (_estacionadoEm.HasValue)
        {
            float distancia = Vector3.Distance(_estacionadoEm.Value, Jogador.transform.position);
            terminal?.AddString(Tr.T("Seu bot tá esperando onde ficou, a {0:0} m daqui. Volta lá pra buscar ele.", distancia));
        }
    }

    public static void AoDonoMorrer(Player p)
    {
        // Does nothing while the bot was never summoned.
        if (p == null || p != Jogador || !_estado.Ativo)
        {
            return;
        }
        // The death spot becomes the top anchor, replacing any stay point.
        _lapide = p.transform.position;
        _ficarEm = null;
        if (_corpo != null && !_corpo.Caido)
        {
            _corpo.Falar(Tr.T("Vou guardar tuas coisas, {0}! Volta aqui.", NomeDoDono(p)), 15f, true);
        }
        Plugin.Log.LogInfo(string.Format("Dono morreu: bot guardando a lápide em {0}.", _lapide.Value));
    }

    private static void SoltarLapideSePrecisar(Player p)
    {
        // The tombstone is kept while the owner is dead, teleporting or more than 8 m away.
        if (!_lapide.HasValue || p == null || p.IsDead() || p.IsTeleporting())
        {
            return;
        }
        if (Vector3.Distance(p.transform.position, _lapide.Value) > 8f)
        {
            return;
        }
        _lapide = null;
        if (_corpo != null)
        {
            _corpo.Falar(Tr.T("Tá aí tuas coisas, {0}! Bora.", NomeDoDono(p)), 6f, true);
        }
        Plugin.Log.LogInfo("Dono voltou na lápide: bot volta a seguir.");
    }

    public static void AoUsarPortal(Player p, bool tudoPassa)
    {
        // No portal trip for a missing or downed body, an anchored bot, or a bot on a boat.
        if (p == null || p != Jogador || _corpo == null || _corpo.Caido || PontoFixo.HasValue || _querBarco)
        {
            return;
        }
        if (Vector3.Distance(_corpo.transform.position, p.transform.position) > DistanciaPraPassarPelaPorta)
        {
            return;
        }
        // Either the portal lets everything through, or both of the bot's inventories must be
        // teleportable.
        bool passa = tudoPassa
                     || ((_corpo.MochilaInv == null || _corpo.MochilaInv.IsTeleportable(false))
                         && (_corpo.Inventario == null || _corpo.Inventario.IsTeleportable(false)));
        if (!passa)
        {
            _corpo.Falar(Tr.T("Tô com metal, não passo no portal! Volta pra me buscar, {0}.", NomeDoDono(p)), 15f, true);
            Plugin.Log.LogInfo("Bot não passou no portal: está carregando coisa que não passa (metal etc.).");
            return;
        }
        _vaiPeloPortal = true;
        // The trip is accepted here, and TerminarPortalSePrecisar completes it once the owner has
        // arrived.
        _portalAte = Time.time + 60f;
    }

    private static void TerminarPortalSePrecisar()
    {
        if (!_vaiPeloPortal)
        {
            return;
        }
        Player p = Jogador;
        // A missing player or a timed-out trip cancels the pending move.
        if (p == null || Time.time > _portalAte)
        {
            _vaiPeloPortal = false;
            return;
        }
        // Waits while the owner is still in transit.
        if (p.IsTeleporting())
        {
            return;
        }
        _vaiPeloPortal = false;
        if (_corpo != null)
        {
            if (Vector3.Distance(_corpo.transform.position, p.transform.position) > DistanciaPraPassarPelaPorta)
            {
                // A body that survived the trip but is far from the owner is moved beside them.
                MoverCorpo(PosicaoDoLado(p));
            }
        }
        else
        {
            // If the body was destroyed on the way, the parked spot and spawn delay are cleared so
            // the next Tick spawns it beside the owner.
            _estacionadoEm = null;
            _naoAntesDe = 0f;
        }
        Plugin.Log.LogInfo("Bot passou pelo portal junto com o dono.");
    }

    public static void Chamar(Terminal terminal)
    {
        Player p = Jogador;
        if (p == null)
        {
            terminal?.AddString(Tr.T("Você precisa estar dentro do jogo pra chamar o bot."));
            return;
        }
        if (_sessaoJogadorId != p.GetPlayerID())
        {
            AoNascer(p);
        }
        // Summoning marks the bot active, which lets Tick spawn it, and releases any stay point. A
        // tombstone anchor is left in place.
        _estado.Ativo = true;
        _ficarEm = null;
        // With a home set, the bot is not moved. The player is only told where it is.
        if (_casa.HasValue)
        {
            if (_corpo != null)
            {
                _corpo.Falar(Tr.T("Tô cuidando da casa, {0}! Usa /bot seguir pra eu ir contigo.", NomeDoDono(p)), 8f, true);
                return;
            }
            float ateCasa = Vector3.Distance(_casa.Value, p.transform.position);
            Avisar(p, Tr.T("Seu bot tá cuidando da casa, a {0:0} m daqui. Use /bot seguir pra ele voltar a te acompanhar.", ateCasa));
            return;
        }
        if (_corpo != null)
        {
            float ateBot = Vector3.Distance(_corpo.transform.position, p.transform.position);
            // The reply depends on distance: under 15 m the bot says it is already here.
            _corpo.Falar(ateBot < 15f
                ? Tr.T("Já tô aqui, {0}!", NomeDoDono(p))
                : Tr.T("Tô indo, {0}!", NomeDoDono(p)), 6f, true);
            return;
        }
        // A parked bot is not teleported. The player has to go back to it.
        if (_estacionadoEm.HasValue)
        {
            float ateParado = Vector3.Distance(_estacionadoEm.Value, p.transform.position);
            Avisar(p, Tr.T("Seu bot tá esperando onde ficou, a {0:0} m daqui. Volta lá pra buscar ele.", ateParado));
            return;
        }
        // Nothing else applies, so the body is created right away, beside the owner.
        _naoAntesDe = 0f;
        CriarCorpo(PosicaoDoLado(p));
    }

    public static void AoPassarPelaPorta(Player p)
    {
        if (p == null || p != Jogador || _corpo == null || _corpo.Caido || PontoFixo.HasValue || _querBarco)
        {
            return;
        }
        if (Vector3.Distance(_corpo.transform.position, p.transform.position) > DistanciaPraPassarPelaPorta)
        {
            return;
        }
        // Opens a 30 s window for TerminarPortaSePrecisar to follow the owner through a door.
        _passarPelaPortaAte = Time.time + 30f;
    }

    private static void TerminarPortaSePrecisar()
    {
        if (_passarPelaPortaAte < 0f)
        {
            return;
        }
        Player p = Jogador;
        // The window ends without a move if the player or body is gone, the body is downed, or
        // time has run out.
        if (p == null || _corpo == null || _corpo.Caido || Time.time > _passarPelaPortaAte)
        {
            _passarPelaPortaAte = -1f;
            return;
        }
        if (p.IsTeleporting())
        {
            return;
        }
        _passarPelaPortaAte = -1f;
        // A body still within 40 m after the teleport stays where it is.
        if (Vector3.Distance(_corpo.transform.position, p.transform.position) <= DistanciaPraPassarPelaPorta)
        {
            return;
        }
        MoverCorpo(PosicaoDoLado(p));
        Plugin.Log.LogInfo("Bot passou pela porta junto com o dono.");
    }

    /// <summary>
    /// Needs a current body. The transform, the rigidbody and the network position are all set, so
    /// physics and other clients agree on the new spot.
    /// </summary>
    private static void MoverCorpo(Vector3 pos)
    {
        _corpo.transform.position = pos;
        Rigidbody corpoRigido = _corpo.GetComponent<Rigidbody>();
        if (corpoRigido)
        {
            corpoRigido.position = pos;
            if (!corpoRigido.isKinematic)
            {
                // Velocity is zeroed so the body does not carry its old motion into the new place.
                corpoRigido.linearVelocity = Vector3.zero;
            }
        }
        if (_corpo.NView.IsValid())
        {
            _corpo.NView.GetZDO().SetPosition(pos);
        }
        CompanionAI ia = _corpo.GetComponent<CompanionAI>();
        if (ia)
        {
            // Drops the old movement target so the AI does not walk back toward where it was.
            ia.StopMoving();
        }
    }

    /// <summary>
    /// Everything above the throttle runs on every call. Spawning and the tombstone check run at
    /// most every 0.5 s.
    /// </summary>
    public static void Tick()
    {
        TerminarPortaSePrecisar();
        TerminarPortalSePrecisar();
        GravarInventarioSePrecisar();
        MusicaBot.Atualizar(_corpo);
        AtualizarBaus(false);
        MarcaBau.Atualizar(_bausCarregados);
        VerTeclaTrabalho();
        VerTeclaRoda();
        VidaBot.Tick(_corpo);
        TreinoBot.Tick(_corpo);
        HudBot.Atualizar(_corpo);
        if (Time.time < _proximoTick)
        {
            return;
        }
        _proximoTick = Time.time + 0.5f;
        Player p = Jogador;
        SoltarLapideSePrecisar(p);
        // Spawning is only considered when a player exists, the bot is active and no body is
        // present.
        if (p == null || !_estado.Ativo || _corpo != null)
        {
            return;
        }
        // A session mismatch means the state has not been bound to this player yet, so no spawn
        // happens.
        if (_sessaoJogadorId != p.GetPlayerID() || _sessaoRede != ZNet.instance)
        {
            return;
        }
        if (Time.time < _naoAntesDe)
        {
            return;
        }
        if (p.InIntro() || p.IsTeleporting() || p.IsDead())
        {
            return;
        }
        if (ZNetScene.instance == null || ZNetScene.instance.GetPrefab(BotPrefab.Hash) == null)
        {
            return;
        }
        // A parked bot is recreated only at its spot, once it is within DistanciaRecriar and the
        // zone is loaded. Until then nothing spawns, not even beside the owner.
        if (_estacionadoEm.HasValue)
        {
            Vector3 parado = _estacionadoEm.Value;
            if (Vector3.Distance(parado, p.transform.position) <= Plugin.DistanciaRecriar.Value
                && ZoneSystem.instance != null && ZoneSystem.instance.IsZoneLoaded(parado))
            {
                // When the parked spot is the home, within 0.5 m, the body appears at a free spot
                // near the workbench instead of on it.
                CriarCorpo(_casa.HasValue && Vector3.Distance(parado, _casa.Value) < 0.5f
                    ? PosicaoPerto(parado, Vector3.forward)
                    : parado);
            }
            return;
        }
        CriarCorpo(PosicaoDoLado(p));
    }

    private static void CriarCorpo(Vector3 posicao)
    {
        Player p = Jogador;
        GameObject molde = ZNetScene.instance ? ZNetScene.instance.GetPrefab(BotPrefab.Hash) : null;
        if (p == null || molde == null)
        {
            Plugin.Log.LogError("Não deu pra criar o bot: molde não registrado.");
            return;
        }
        Quaternion rotacao = Quaternion.LookRotation(
            Vector3.ProjectOnPlane(p.transform.position - posicao, Vector3.up).normalized + Vector3.forward * 0.001f);
        GameObject objeto = UnityEngine.Object.Instantiate(molde, posicao, rotacao);
        BotBody corpo = objeto.GetComponent<BotBody>();
        // A body without BotBody or a valid network view is destroyed instead of kept.
        if (corpo == null || !corpo.NView.IsValid())
        {
            Plugin.Log.LogError("O bot foi criado sem as peças certas. Veja os erros acima no log.");
            UnityEngine.Object.Destroy(objeto);
            return;
        }
        ZDO zdo = corpo.NView.GetZDO();
        // The owner's ID and name go into the ZDO, and the hover name shows the owner's name.
        zdo.Set(BotBody.ChaveDono, p.GetPlayerID());
        zdo.Set(BotBody.ChaveNomeDono, p.GetPlayerName());
        zdo.Set(ZDOVars.s_overrideHoverName, NomeDoDono(p));
        // Inventories load before the status, and the change handlers are attached only after
        // loading.
        CarregarInventario(corpo);
        if (corpo.Status != null)
        {
            corpo.Status.Carregar(_estado);
        }
        foreach (Inventory inv in new Inventory[] { corpo.MochilaInv, corpo.Inventario })
        {
            if (inv != null)
            {
                inv.m_onChanged += MarcarInventarioMudou;
            }
        }
        _corpo = corpo;
        // A live body means nothing is parked any more.
        _estacionadoEm = null;
        VidaBot.AoAparecer(corpo);
        Plugin.Log.LogInfo(string.Format("Bot de {0} apareceu em {1}.", p.GetPlayerName(), posicao));
    }

    private static void CarregarInventario(BotBody corpo)
    {
        Carregar(corpo.MochilaInv, _estado.InventarioBase64, "a mochila");
        Carregar(corpo.Inventario, _estado.EquipamentoBase64, "o painel de equipamento");
        // Backpack items are unequipped after loading. BotEquipamento.Arrumar then sorts gear
        // between the two inventories.
        if (corpo.MochilaInv != null)
        {
            foreach (ItemDrop.ItemData item in corpo.MochilaInv.GetAllItems())
            {
                item.m_equipped = false;
            }
        }
        BotEquipamento.Arrumar(corpo.Inventario, corpo.MochilaInv);
    }

    private static void Carregar(Inventory inv, string base64, string nome)
    {
        // A null inventory or an empty saved string leaves the inventory as created.
        if (inv == null || string.IsNullOrEmpty(base64))
        {
            return;
        }
        try
        {
            inv.Load(new ZPackage(Convert.FromBase64String(base64)));
        }
        catch (Exception e)
        {
            // A load failure leaves that inventory as Load left it. _erroAoCarregar keeps AoSalvar
            // from writing over the saved data and the backup file.
            _erroAoCarregar = "não abriu " + nome;
            Plugin.Log.LogError("Não consegui abrir " + nome + " salva do bot (o backup continua guardado): " + e);
        }
    }

    private static void MarcarInventarioMudou()
    {
        _inventarioMudou = true;
    }

    private static void GravarInventarioSePrecisar()
    {
        if (!_inventarioMudou || Time.time < _proximaGravacaoInventario)
        {
            return;
        }
        // Flushes at most every 2 s. Changes at t=10 and t=11 are saved at t=10 and t=12.
        _proximaGravacaoInventario = Time.time + 2f;
        AtualizarInventarioDoEstado();
    }

    private static void AtualizarInventarioDoEstado()
    {
        // The flag clears even without a body, since there is nothing to save then.
        _inventarioMudou = false;
        if (_corpo == null)
        {
            return;
        }
        if (_corpo.MochilaInv != null)
        {
            _estado.InventarioBase64 = Salvar(_corpo.MochilaInv);
        }
        if (_corpo.Inventario != null)
        {
            _estado.EquipamentoBase64 = Salvar(_corpo.Inventario);
        }
    }

    /// <summary>
    /// Serializes through ZPackage and returns Base64, the form Carregar reads back.
    /// </summary>
    private static string Salvar(Inventory inv)
    {
        ZPackage pacote = new ZPackage();
        inv.Save(pacote);
        return Convert.ToBase64String(pacote.GetArray());
    }

    private static List<Vector3> PortaisPerto(Vector3 origem, float raio)
    {
        if (_mascaraPeca == 0)
        {
            _mascaraPeca = LayerMask.GetMask("piece", "piece_nonsolid", "Default", "static_solid");
        }
        List<Vector3> portais = new List<Vector3>();
        foreach (Collider col in Physics.OverlapSphere(origem, raio, _mascaraPeca, QueryTriggerInteraction.Collide))
        {
            TeleportWorld portal = col.GetComponentInParent<TeleportWorld>();
            // Duplicate positions are dropped, since one portal has several colliders.
            if (portal != null && !portais.Contains(portal.transform.position))
            {
                portais.Add(portal.transform.position);
            }
        }
        return portais;
    }

    /// <summary>
    /// Compares only the horizontal distance, squared. With dx 2, dz 1 and radius 2.6, 5 is less
    /// than 6.76, so the point counts as near.
    /// </summary>
    private static bool PertoDeAlgum(Vector3 c, List<Vector3> pontos, float raio)
    {
        foreach (Vector3 ponto in pontos)
        {
            float dx = c.x - ponto.x;
            float dz = c.z - ponto.z;
            if (dx * dx + dz * dz < raio * raio)
            {
                return true;
            }
        }
        return false;
    }

    private static Vector3 PosicaoDoLado(Player p)
    {
        return PosicaoPerto(p.transform.position, p.transform.forward);
    }

    private static Vector3 PosicaoPerto(Vector3 origem, Vector3 frenteDe)
    {
        if (_mascaraSolido == 0)
        {
            _mascaraSolido = LayerMask.GetMask("Default", "static_solid", "Default_small", "piece", "terrain", "vehicle");
            _mascaraOcupado = _mascaraSolido | LayerMask.GetMask("character", "character_net", "character_ghost", "character_noenv");
        }
        // The facing is flattened to the ground plane. A near-vertical facing falls back to world
        // forward.
        Vector3 frente = Vector3.ProjectOnPlane(frenteDe, Vector3.up).normalized;
        if (frente.sqrMagnitude < 0.01f)
        {
            frente = Vector3.forward;
        }
        Vector3 lado = Vector3.Cross(Vector3.up, frente);
        Vector3 olho = origem + Vector3.up * 1.2f;
        // Portals within 8 m make any offset within 2.6 m of them unusable.
        List<Vector3> portais = PortaisPerto(origem, 8f);
        foreach (Vector2 lugar in LugaresEmVolta)
        {
            Vector3 ponto = origem + frente * lugar.x + lado * lugar.y;
            if (PertoDeAlgum(ponto, portais, DistanciaDoPortal))
            {
                continue;
            }
            // Drops a 3 m ray from 1.2 m above the origin. The ground must sit between 1.5 m below
            // and 1.2 m above the origin's height.
            if (!Physics.Raycast(new Vector3(ponto.x, origem.y + 1.2f, ponto.z), Vector3.down, out RaycastHit chao, 3f, _mascaraSolido, QueryTriggerInteraction.Ignore)
                || Mathf.Abs(chao.point.y - origem.y) > 1.5f)
            {
                continue;
            }
            ponto.y = chao.point.y;
            // Accepts the point when the line from eye height to the point is clear and a 0.35 m
            // capsule from 0.5 to 1.5 m above it touches no solid or character.
            if (!Physics.Linecast(olho, ponto + Vector3.up * 1.2f, _mascaraSolido, QueryTriggerInteraction.Ignore)
                && !Physics.CheckCapsule(ponto + Vector3.up * 0.5f, ponto + Vector3.up * 1.5f, 0.35f, _mascaraOcupado, QueryTriggerInteraction.Ignore))
            {
                // Lifted 5 cm so the body does not start inside the ground.
                return ponto + Vector3.up * 0.05f;
            }
        }
        // With no free offset, the body goes 1.5 m in front when portals are near, and 1 m behind
        // otherwise, without any further checks.
        if (portais.Count > 0)
        {
            Plugin.Log.LogInfo("Sem espaço livre em volta do dono (perto do portal); o bot vai aparecer 1,5 m na frente.");
            return origem + frente * 1.5f + Vector3.up * 0.1f;
        }
        Plugin.Log.LogInfo("Sem espaço livre em volta do dono; o bot vai aparecer 1 m atrás.");
        return origem - frente * 1f + Vector3.up * 0.1f;
    }

    private static string NomeDoDono(Player p)
    {
        return p.GetPlayerName();
    }

    private static void Avisar(Player p, string texto)
    {
        p.Message(MessageHud.MessageType.Center, texto, 0, null, false);
    }

    private static string CaminhoBackup(Player p)
    {
        // The file name is the player's name passed through BackupFile.NomeSeguro, an underscore
        // and the player ID, under the config folder's backups directory.
        return System.IO.Path.Combine(Paths.ConfigPath, "JarvisCompanion", "backups",
            string.Format("{0}_{1}.txt", BackupFile.NomeSeguro(p.GetPlayerName()), p.GetPlayerID()));
    }
}
