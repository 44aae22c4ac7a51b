using UnityEngine;

namespace JarvisCompanion;

// --- Modo treino: uma luta de pontos entre o dono e o bot. ---
// Cada acerto de um no outro vale ponto. Quem chega a 10 pontos ganha; se o
// tempo acabar antes, o treino termina sem vencedor. O bot ganha XP na
// habilidade da arma quando acerta e em bloqueio quando defende com o escudo.
internal static class TreinoBot
{
    public const int Pontos = 10;

    public static bool Ativo { get; private set; }
    public static int PontosBot { get; private set; }
    public static int PontosDono { get; private set; }

    private static float _ate;
    private static float _ultimoPontoBot, _ultimoPontoDono, _ultimaDefesaDono, _ultimaDefesaBot;

    public static void Comecar(BotBody corpo)
    {
        Ativo = true;
        PontosDono = PontosBot = 0;
        // The match lasts 180 s. Once that passes, Tick ends it with no winner.
        _ate = Time.time + 180f;
        FalasBot.Falar(corpo, "treino_comeca", 6f);
        Mostrar();
    }

    public static void Terminar(BotBody corpo, string secao)
    {
        // A second call does nothing, so the final score is shown only once, even if Tick and a
        // scoring hit both end the match.
        if (!Ativo)
        {
            return;
        }
        Ativo = false;
        // A null section or body ends the match without a spoken line, but the final score is
        // still shown.
        if (corpo != null && secao != null)
        {
            FalasBot.Falar(corpo, secao);
        }
        Player player = Player.m_localPlayer;
        player?.Message(MessageHud.MessageType.Center, JarvisCompanion.Core.Tr.T("Treino: você {0} x {1} bot", PontosDono, PontosBot));
    }

    public static bool Par(Character a, Character b)
    {
        if (!Ativo)
        {
            return false;
        }
        Player dono = Player.m_localPlayer;
        BotBody corpo = BotManager.Corpo;
        if (dono == null || corpo == null || corpo.Humanoid == null)
        {
            return false;
        }
        Character bot = corpo.Humanoid;
        return (a == dono && b == bot) || (b == dono && a == bot);
    }

    // Ponto: o golpe é do bot ou do dono. Os 0,5 s entre
    // pontos evitam contar dois acertos do mesmo golpe.
    public static void Acertou(bool foiOBot, BotBody corpo, HitData hit)
    {
        if (!Ativo)
        {
            return;
        }
        if (foiOBot)
        {
            // Bot and owner each have their own 0.5 s window, so both can score within the same
            // half second.
            if (Time.time - _ultimoPontoBot < 0.5f)
            {
                return;
            }
            _ultimoPontoBot = Time.time;
            PontosBot++;
            BotStatus status = corpo ? corpo.Status : null;
            if (status != null && hit != null)
            {
                status.SubirHabilidade(hit.m_skill, 1f);
            }
        }
        else
        {
            if (Time.time - _ultimoPontoDono < 0.5f)
            {
                return;
            }
            _ultimoPontoDono = Time.time;
            PontosDono++;
        }
        Mostrar();
        // Each call adds a point to only one side, so at most one of these can newly reach the
        // target.
        if (PontosBot >= Pontos)
        {
            Terminar(corpo, "treino_ganhou");
        }
        else if (PontosDono >= Pontos)
        {
            Terminar(corpo, "treino_perdeu");
        }
    }

    public static void Tick(BotBody corpo)
    {
        if (!Ativo)
        {
            return;
        }
        if (Time.time > _ate || corpo == null)
        {
            Terminar(corpo, "treino_acabou");
        }
    }

    // True quando tem que anular o golpe: o ataque bateu de frente num alvo que defende, e defender é possível.
    public static bool Defendeu(Humanoid alvo, HitData hit, Character quemBate, bool foiOBot)
    {
        // A positive dot product means the hit travels the way the target faces, so it came from
        // behind. Those hits, and unblockable ones, are never defended.
        if (alvo == null || hit == null || !hit.m_blockable || Vector3.Dot(hit.m_dir, alvo.transform.forward) > 0f)
        {
            return false;
        }
        Player dono = Player.m_localPlayer;
        if (foiOBot)
        {
            // O bot bate no dono: vale a defesa do próprio dono.
            if (alvo != dono || !alvo.IsBlocking())
            {
                return false;
            }
            // Inside the 0.5 s window the hit is cancelled without calling BlockAttack again.
            if (Time.time - _ultimaDefesaDono < 0.5f)
            {
                return true; // o outro impacto do mesmo golpe, só absorve
            }
            // Stamina is checked only when BlockAttack succeeded, and only after it has run. A failed
            // block does not open the window, so the next impact is blocked again or lands.
            bool defendeu = alvo.BlockAttack(hit, quemBate) && alvo.HaveStamina(0f);
            if (defendeu)
            {
                _ultimaDefesaDono = Time.time;
                dono.Message(MessageHud.MessageType.TopLeft, JarvisCompanion.Core.Tr.T("Defendeu!"));
            }
            return defendeu;
        }
        // O bot só defende com escudo, e só em parte das vezes.
        ItemDrop.ItemData blocker = alvo.GetCurrentBlocker();
        if (blocker == null || blocker.m_shared.m_itemType != ItemDrop.ItemData.ItemType.Shield)
        {
            return false;
        }
        if (Time.time - _ultimaDefesaBot < 0.5f)
        {
            return true;
        }
        // The bot blocks about 35% of eligible hits. A failed roll does not open the window, so
        // the next impact rolls again.
        if (Random.value > 0.35f)
        {
            return false;
        }
        _ultimaDefesaBot = Time.time;
        blocker.m_shared.m_blockEffect.Create(hit.m_point, Quaternion.identity, null, 1f, -1, alvo.GetZDOID());
        BotStatus status = BotManager.Corpo ? BotManager.Corpo.Status : null;
        if (status != null)
        {
            status.SubirHabilidade(Skills.SkillType.Blocking, 1f);
        }
        dono?.Message(MessageHud.MessageType.TopLeft, JarvisCompanion.Core.Tr.T("O bot defendeu!"));
        return true;
    }

    private static void Mostrar()
    {
        Player player = Player.m_localPlayer;
        player?.Message(MessageHud.MessageType.TopLeft, JarvisCompanion.Core.Tr.T("Treino: você {0} x {1} bot (até {2})", PontosDono, PontosBot, Pontos));
    }
}
