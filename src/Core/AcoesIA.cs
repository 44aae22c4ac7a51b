/*
 * Defines the fixed set of action keys the chat bot accepts, renders them as a "key = description"
 * list for the LLM prompt in ParaIA, and parses the model's reply in Extrair. Extrair removes
 * every ACAO:, AÇÃO: or ACTION: line from the reply and returns the rest of the text. It also adds
 * at most MaxPorMensagem known, distinct keys to the caller's list.
 */
using System;
using System.Text;

namespace JarvisCompanion.Core;

/// Lista fechada das ações que o bot aceita pelo chat: a instrução pro LLM
/// lista as chaves explicitamente e a resposta traz um bloco final ACAO:.
public static class AcoesIA
{
    /// no máximo duas ações por resposta do LLM
    public const int MaxPorMensagem = 2;

    /// <summary>
    /// Keyed by the action name the LLM must emit, and Extrair only accepts keys found here after
    /// lowercasing. The description is what ParaIA sends to the model; the first tuple item is not
    /// read in this file.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<string, (string palavra, string desc)> Lista = new()
    {
        { "seguir", ("seguir", "follow the owner") },
        { "ficar", ("ficar", "stay/wait right here") },
        { "casa", ("casa", "go guard the house (owner must be near a workbench)") },
        { "perto", ("perto", "follow very close") },
        { "longe", ("longe", "follow from a distance") },
        { "normal", ("normal", "normal follow distance") },
        { "barco", ("barco", "get on the boat") },
        { "sair", ("sair", "get off the boat") },
        { "musica", ("toca musica", "play music") },
        { "proxima", ("proxima", "next song") },
        { "parar_musica", ("para musica", "stop the music") },
        { "parar", ("paratrabalho", "stop what you are doing (chopping/mining)") },
        { "guardar", ("guardar", "store your backpack in your chests") },
        { "consertar", ("consertar", "go repair your gear at the workbench/forge") },
        { "coletar_ligar", ("coletar", "turn ON picking up items from the ground") },
        { "coletar_desligar", ("coletar", "turn OFF picking up items from the ground") },
        { "modo_tranquilo", ("modo tranquilo", "combat mode calm: only fights back") },
        { "modo_proteger", ("modo proteger", "combat mode protect: attacks monsters near the owner") },
        { "modo_cacar", ("modo cacar", "combat mode hunt: attacks everything, animals too") },
        { "estilo_agressivo", ("estilo agressivo", "fighting style aggressive") },
        { "estilo_equilibrado", ("estilo equilibrado", "fighting style balanced") },
        { "estilo_defensivo", ("estilo defensivo", "fighting style defensive") },
        { "pose", ("pose", "pose for a screenshot") },
        { "treinar", ("treinar", "start/stop a practice fight with the owner") },
        { "status", ("status", "show your stats") },
        { "diario", ("diario", "show today's journal") },
    };

    /// monta a lista "chave = descrição" que vai no prompt do LLM.
    public static string ParaIA()
    {
        StringBuilder sb = new();
        foreach ((string chave, _) in Lista)
        {
            // The separator is written before every entry except the first, so the result never
            // starts or ends with "; ".
            if (sb.Length > 0)
            {
                sb.Append("; ");
            }

            sb.Append(chave).Append(" = ").Append(Lista[chave].desc);
        }

        return sb.ToString();
    }

    /// Extrai o bloco ACAO: da resposta do LLM pra lista acoes e devolve o
    /// texto restante. Tolera preâmbulo e linhas de ação em qualquer ponto.
    public static string Extrair(string texto, System.Collections.Generic.List<string> acoes)
    {
        if (string.IsNullOrEmpty(texto))
        {
            return "";
        }

        StringBuilder restante = new();
        // Carriage returns are dropped first so that CRLF and LF replies split the same way.
        foreach (string linha in texto.Replace("\r", "").Split('\n'))
        {
            // Leading list bullets are stripped so that "- ACAO: seguir" is still recognized, but
            // the untrimmed line is what gets kept as text.
            string sem = linha.Trim().TrimStart('-', '*', ' ');
            string acoesTxt = null;
            if (sem.StartsWith("ACAO:", StringComparison.OrdinalIgnoreCase) || sem.StartsWith("AÇÃO:", StringComparison.OrdinalIgnoreCase))
            {
                acoesTxt = sem.Substring(sem.IndexOf(':') + 1);
            }
            else if (sem.StartsWith("ACTION:", StringComparison.OrdinalIgnoreCase))
            {
                // 7 is the length of "ACTION:", so only what follows the colon remains.
                acoesTxt = sem.Substring(7);
            }

            if (acoesTxt == null)
            {
                restante.Append(linha).Append('\n');
                continue;
            }

            // Keys may be separated by commas, semicolons or spaces, so a multi-word entry would
            // split apart; the keys in Lista use underscores instead.
            foreach (string item in acoesTxt.Split(new[] { ',', ';', ' ' }))
            {
                string k = item.Trim().Trim('.', '`', '"', '\'').ToLowerInvariant();
                // Unknown, empty and already collected keys are skipped. With a null list nothing
                // is collected, but action lines are still removed from the returned text.
                if (k.Length == 0 || !Lista.ContainsKey(k) || acoes == null || acoes.Contains(k))
                {
                    continue;
                }

                // The limit also counts entries already in acoes. Example: "ACAO: seguir, musica,
                // casa" on an empty list yields [seguir, musica] and drops casa. Only this line's
                // loop stops, so later action lines are still stripped.
                if (acoes.Count >= MaxPorMensagem)
                {
                    break;
                }

                acoes.Add(k);
            }
        }

        return restante.ToString().Trim();
    }
}
