/*
 * Core of the bot's ambient behavior. Tick is called every frame but only works every half second,
 * when it runs the greeting, the environment reactions and the checks from the other VidaBot parts
 * in a fixed order. Shared state lives in static fields, and _falouEm records the last line spoken
 * by any of them so that PodeFalarSozinho can space out spontaneous lines. Per-save data such as
 * the last visit, seen tips and the favorite food is kept in Extras. AoEntrar resets session
 * state, AoSalvar stamps the exit time, and the other Ao* hooks react to game events outside the
 * tick.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion;

internal static partial class VidaBot
{
    /// <summary>
    /// The last body passed to Tick, used by Dica and by the event hooks, which receive no body of
    /// their own.
    /// </summary>
    private static BotBody _corpo;
    /// <summary>
    /// Time of the last line spoken by the bot; -999 lets the first check pass at once.
    /// </summary>
    private static float _falouEm = -999f;
    private static float _perigoEm = -999f;
    private static float _proximoTick;
    /// saudação pendente: só fala depois que o corpo aparece de fato
    /// (AoAparecer marca o horário em _saudarEm).
    private static bool _saudar;
    private static float _saudarEm;            // quando o corpo já existe na tela
    /// há quanto tempo o dono não aparece, em horas (-1 = desconhecido)
    private static double _ausenciaHoras = -1d;
    /// Guardar o Player inscrito permite trocar a inscrição em m_onDamaged
    /// quando o dono muda.
    private static Player _donoInscrito;

    private static Dictionary<string, string> Extras => BotManager.Estado.Extras;

    /// <summary>
    /// Moves the damage subscription to the current owner, removing it from the previously
    /// subscribed Player first so that the handler follows whoever owns the bot now.
    /// </summary>
    private static void InscreverDono(Player dono)
    {
        // Unity's overloaded comparison makes a destroyed Player compare equal to null.
        if (dono == _donoInscrito)
        {
            return;
        }

        if (_donoInscrito)
        {
            _donoInscrito.m_onDamaged -= AoDonoApanhar;
        }

        _donoInscrito = dono;
        if (dono)
        {
            dono.m_onDamaged += AoDonoApanhar;
        }
    }

    private static void AoDonoApanhar(float dano, Character quem)
    {
        if (dano > 0f)
        {
            _donoApanhouEm = UnityEngine.Time.time;
        }
    }

    private static int _favoritaAntes = -1; // contagem da comida favorita no último check
    private static Heightmap.Biome _bioma = Heightmap.Biome.None;
    private static readonly HashSet<Heightmap.Biome> _biomasDaSessao = new HashSet<Heightmap.Biome>();
    /// <summary>
    /// Each flag is 0 or 1 once measured; -1 makes Reagir skip the first comparison.
    /// </summary>
    private static int _noite = -1, _chuva = -1, _dentro = -1;            // -1 = ainda não mediu
    /// <summary>
    /// Maps each creature to the time it was warned about; AvisarPerigo uses it to warn once per
    /// creature and prunes it.
    /// </summary>
    private static readonly Dictionary<Character, float> _avisados = new Dictionary<Character, float>();
    /// posição do ataque à base em curso (null = nenhum)
    public static Vector3? Ataque { get; private set; }
    /// <summary>
    /// The last non-boss event seen by AtaqueNaBase; comparing against it detects when a raid
    /// starts or ends.
    /// </summary>
    private static RandomEvent _evento;
    private static readonly string[] s_perigosos = {
        "Troll", "Abomination", "Fenring", "Lox", "Serpent", "Gjall", "SeekerBrute",
        "SeekerSoldier", "FallenValkyrie", "Morgen", "BonemawSerpent",
        "Charred_Melee_Dyrnwyn", "Ulv", "Wraith", "StoneGolem", "Draugr_Elite",
        "BlobElite", "GoblinBrute", "Asksvin", "Volture"
    };
    private static readonly string[] s_dicaBicho = { "Troll", "Draugr", "Blob", "Wraith", "Deathsquito", "Fenring", "Hatchling", "Goblin", "Lox", "Serpent", "Abomination" };

    public static void AoEntrar()
    {
        _ausenciaHoras = -1;
        // ultima_vez holds the UTC ticks written by AoSalvar; a missing or unparsable value leaves
        // the absence unknown (-1).
        if (Extras.TryGetValue("ultima_vez", out var raw) && long.TryParse(raw, out var ticks) && ticks > 0)
        {
            _ausenciaHoras = (DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc)).TotalHours;
        }

        // The greeting waits for AoAparecer to give it a time, so Saudar does nothing until the
        // body appears.
        _saudar = true;
        _biomasDaSessao.Clear();
        _bioma = Heightmap.Biome.None; _noite = _chuva = _dentro = -1;
        _avisados.Clear();
        _itensAvisados.Clear();
        // sem isso, um ataque em curso no save anterior nunca "acaba" — o bot
        // continuaria indo defender uma posição que sumiu da tela
        _evento = null;
        Ataque = null;
        _favoritaAntes = -1;
    }

    public static void AoSalvar()
    {
        Extras["ultima_vez"] = DateTime.UtcNow.Ticks.ToString();
    }

    public static void AoAparecer(BotBody corpo)
    {
        if (_saudar)
        {
            _saudarEm = Time.time + 2.5f;
        }
    }

    public static void Tick(BotBody corpo)
    {
        // _corpo is refreshed even on throttled frames so that the hooks always see the latest
        // body.
        _corpo = corpo;
        if (Time.time < _proximoTick)
        {
            return;
        }

        _proximoTick = Time.time + 0.5f;
        Player dono = Player.m_localPlayer;
        if (dono == null || dono.IsDead() || EnvMan.instance == null)
        {
            return;
        }

        InscreverDono(dono);

        // The diary rollover and the favorite-food draw run before the body check, so they
        // continue while the bot is absent or down.
        Diario.VirarDia(Extras, EnvMan.instance.GetDay());
        GarantirComidaFavorita();

        if (corpo == null || corpo.Caido)
        {
            return;
        }

        // Saudar runs before Reagir, so on the tick that greets, _saudar is already cleared and
        // Reagir compares against the baseline it recorded on earlier ticks.
        Saudar(corpo, dono);
        Reagir(corpo, dono);
        AvisarPerigo(corpo);
        VidaBaixaSemPocao(corpo);
        CuidarDoDono(corpo, dono);
        AtaqueNaBase(corpo, dono);
        ComidaFavoritaGanhou(corpo);
        LembrarDaIA(corpo);
    }

    private static float _proximaChecagemIA;

    private static void LembrarDaIA(BotBody corpo)
    {
        if (Time.time < _proximaChecagemIA)
        {
            return;
        }

        // Checks at most once a minute. The reminder needs 30 seconds of silence, and Lembrou is
        // only recorded if the line was actually spoken.
        _proximaChecagemIA = Time.time + 60f;
        int dia = EnvMan.instance.GetDay();
        if (!PodeFalarSozinho(30f) || !IABot.PodeLembrar(Extras, dia))
        {
            return;
        }

        if (FalarSozinho(corpo, "ia_lembrete"))
        {
            IABot.Lembrou(Extras, dia);
        }
    }

    public static void Contar(string chave, int n = 1)
    {
        if (EnvMan.instance == null)
        {
            return;
        }

        Diario.Contar(Extras, chave, EnvMan.instance.GetDay(), n);
    }

    private static bool PodeFalarSozinho(float intervalo = 12f)
    {
        // Example: with _falouEm at 100 and the default interval of 12, speaking is allowed from
        // second 112.
        return Time.time - _falouEm >= intervalo;
    }

    private static bool FalarSozinho(BotBody corpo, string secao, params (string, string)[] trocas)
    {
        // _falouEm only moves when FalasBot.Falar reports that the line was spoken, so a failed
        // attempt does not silence other lines.
        if (!FalasBot.Falar(corpo, secao, 7f, trocas))
        {
            return false;
        }

        _falouEm = Time.time;
        return true;
    }

    private static CompanionAI Ia(BotBody corpo)
    {
        return corpo ? corpo.GetComponent<CompanionAI>() : null;
    }

    private static void Saudar(BotBody corpo, Player dono)
    {
        if (!_saudar || _saudarEm <= 0f || Time.time < _saudarEm)
        {
            return;
        }

        _saudar = false;
        if (!Plugin.Saudacao.Value)
        {
            return;
        }

        string secao;
        List<(string, string)> trocas = new List<(string, string)>();
        // Absence is measured in real hours. Example: 50 hours gives "saudacao_sumiu" with dias
        // "2", and under 15 minutes gives "saudacao_voltou_rapido". An unknown absence (-1) or
        // anything in between uses the time of day.
        if (_ausenciaHoras >= 48d)
        {
            secao = "saudacao_sumiu";
            // The cast to int truncates: 71 hours gives "2".
            trocas.Add(("dias", ((int)(_ausenciaHoras / 24d)).ToString()));
        }
        else if (_ausenciaHoras >= 0d && _ausenciaHoras < 0.25d)
        {
            secao = "saudacao_voltou_rapido";
        }
        else
        {
            // Uses the local clock: 5–11 is morning, 12–17 afternoon, 18–23 night, and 0–4 early
            // morning.
            int hora = DateTime.Now.Hour;
            secao = hora >= 5 && hora < 12 ? "saudacao_manha"
                : hora >= 12 && hora < 18 ? "saudacao_tarde"
                : hora >= 18 ? "saudacao_noite"
                : "saudacao_madrugada";
        }

        FalarSozinho(corpo, secao, trocas.ToArray());
        Ia(corpo)?.PedirEmote("wave", 3f);
    }

    private static void Reagir(BotBody corpo, Player dono)
    {
        if (!Plugin.Reacoes.Value)
        {
            return;
        }

        if (Vector3.Distance(corpo.transform.position, dono.transform.position) > 30f)
        {
            return;
        }

        if (_saudar)
        {
            // ainda não saudou: só mede o ambiente, sem comentar
            _bioma = dono.GetCurrentBiome();
            // Recording the starting biome here means the biome the owner logs in to never gets a
            // first-visit comment.
            _biomasDaSessao.Add(_bioma);
            _noite = EnvMan.IsNight() ? 1 : 0;
            _dentro = dono.InInterior() ? 1 : 0;
            _chuva = EnvMan.IsWet() && !dono.InInterior() ? 1 : 0;
            return;
        }

        Heightmap.Biome bioma = dono.GetCurrentBiome();
        // _bioma follows every real biome change, but only a biome not yet visited this session,
        // with 8 seconds of silence, is commented on. Its one-time tip is preferred over the usual
        // biome line.
        if (bioma != _bioma && bioma != Heightmap.Biome.None)
        {
            _bioma = bioma;
            if (_biomasDaSessao.Add(bioma) && PodeFalarSozinho(8f))
            {
                string nome = bioma.ToString();
                if (!Dica("dica_" + nome))
                {
                    FalarSozinho(corpo, "bioma_" + nome);
                }
            }
        }

        int noite = EnvMan.IsNight() ? 1 : 0;
        // Day and night changes are only announced outdoors. The state is updated either way, so a
        // change that happens indoors is skipped.
        if (_noite >= 0 && noite != _noite && !dono.InInterior() && PodeFalarSozinho(12f))
        {
            FalarSozinho(corpo, noite == 1 ? "noite" : "dia");
        }

        _noite = noite;

        int dentro = dono.InInterior() ? 1 : 0;
        // Only the step from outdoors to indoors is announced; going back out says nothing.
        if (_dentro >= 0 && dentro == 1 && _dentro == 0 && PodeFalarSozinho(5f))
        {
            FalarSozinho(corpo, "caverna");
        }

        _dentro = dentro;

        int chuva = EnvMan.IsWet() && !dono.InInterior() ? 1 : 0;
        // Rain only counts while the owner is outdoors, so stepping outside in the rain also
        // counts as rain starting.
        if (_chuva >= 0 && chuva == 1 && _chuva == 0 && PodeFalarSozinho(12f))
        {
            FalarSozinho(corpo, "chuva");
        }

        _chuva = chuva;
    }

    /// dica que só aparece uma vez por save (marcada em Extras como "visto.*")
    private static bool Dica(string secao)
    {
        if (!Plugin.Dicas.Value || _corpo == null || !FalasBot.Tem(secao))
        {
            return false;
        }

        // The seen marker is stored before speaking, so a tip whose line fails is never retried.
        // True is returned only when the tip was spoken, which lets callers skip their regular
        // line.
        string chave = "visto." + secao;
        if (Extras.ContainsKey(chave))
        {
            return false;
        }

        Extras[chave] = "1";
        if (!FalasBot.Falar(_corpo, secao, 11f))
        {
            return false;
        }

        _falouEm = Time.time;
        return true;
    }

    /// <summary>
    /// Candidate prefabs for the favorite food; GarantirComidaFavorita keeps only those that
    /// ObjectDB knows.
    /// </summary>
    private static readonly string[] s_comidas = { "CookedMeat", "CookedDeerMeat", "Sausages", "SerpentStew", "LoxPie", "FishCooked", "HoneyGlazedChicken", "QueensJam", "CarrotSoup", "TurnipStew", "BloodPudding", "FishWraps", "Bread", "MeatPlatter", "Salad", "MushroomOmelette", "WolfMeatSkewer", "DeerStew", "MincedMeatSauce", "OnionSoup", "Eyescream", "CookedLoxMeat", "CookedWolfMeat", "BoarJerky", "WolfJerky", "Raspberry", "Blueberries", "Honey" };
    private static float _semComidaDesde = -1f;
    private static float _avisouFomeEm = -999f;
    private static float _deuHidromelEm = -999f;
    private static float _vidaBaixaEm = -999f;

    /// há quanto tempo o dono levou o último golpe (Player.m_onDamaged,
    /// registrado em InscreverDono) — a cura espontânea do bot nunca
    /// dispara com o dono de boa.
    private static float _donoApanhouEm = -999f;
    /// <summary>
    /// Owner's equipped items already warned about as nearly broken; an entry is cleared when its
    /// item goes back above 50%, and the whole set on AoEntrar.
    /// </summary>
    private static readonly HashSet<ItemDrop.ItemData> _itensAvisados = new HashSet<ItemDrop.ItemData>();

    /// o dono comeu a comida favorita do bot.
    public static void AoComer(string prefab)
    {
        // Compares against the stored prefab name. It speaks without checking PodeFalarSozinho but
        // still updates _falouEm.
        if (_corpo == null || prefab == null || prefab != ComidaFavorita)
        {
            return;
        }

        FalasBot.Falar(_corpo, "comida_favorita_comeu", 6f, ("comida", NomeComidaFavorita() ?? prefab));
        _falouEm = Time.time;
    }

    public static void AoMorrerChefe(Character chefe)
    {
        Player dono = Player.m_localPlayer;
        if (_corpo == null || dono == null || chefe == null)
        {
            return;
        }

        // Only bosses killed within 80 units of the owner are counted in the diary and celebrated.
        if (Vector3.Distance(chefe.transform.position, dono.transform.position) > 80f)
        {
            return;
        }

        Contar(Diario.Chefes);
        FalasBot.Falar(_corpo, "chefe_morto", 9f);
        _falouEm = Time.time;
        Ia(_corpo)?.PedirEmote("cheer", 4f);
    }

    public static void AoPegar(ItemDrop.ItemData item)
    {
        if (_corpo == null || item == null || !Plugin.Reacoes.Value)
        {
            return;
        }

        string pref = item.m_dropPrefab ? item.m_dropPrefab.name : "";
        // Only these prefab names count as a good find. Anything else, or a pickup less than 20
        // seconds after the bot last spoke, is ignored.
        bool raro = pref == "Ruby" || pref == "Amber" || pref == "AmberPearl" || pref == "Coins" || pref == "SilverNecklace"
                    || pref == "DragonEgg" || pref == "Thunderstone" || pref == "SurtlingCore" || pref == "Wishbone"
                    || pref == "BlackCore" || pref == "DragonTear" || pref == "YmirRemains";
        if (!raro || !PodeFalarSozinho(20f))
        {
            return;
        }

        FalarSozinho(_corpo, "coisa_boa", ("item", Localization.instance.Localize(item.m_shared.m_name)));
    }
}
