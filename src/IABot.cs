using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BepInEx.Logging;
using JarvisCompanion.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace JarvisCompanion
{
    /// <summary>
    /// A parte da IA do bot: IA grátis do Google por chave, o bot conversa de
    /// verdade, e pode AGIR (AcoesIA). Tudo aqui é opcional: IA desligada, o bot segue normal.
    /// Assíncrono e nunca derruba o jogo.
    /// </summary>
    internal static class IABot
    {
        /// <summary>
        /// Any non-blank key counts as on. Whether it still works is only found out when a request
        /// fails.
        /// </summary>
        public static bool Ligada => !string.IsNullOrWhiteSpace(Plugin.ChaveIA.Value);

        /// <summary>
        /// This holds recent question and answer turns for this session only. It is never saved and
        /// is cleared whenever the key changes.
        /// </summary>
        private static readonly List<(bool dono, string texto)> s_memoria = new List<(bool, string)>();
        private static bool s_pensando;
        /// <summary>
        /// Starting far below zero means the 3 s throttle never blocks the very first question,
        /// even when Time.time is close to 0.
        /// </summary>
        private static float s_ultimoPedido = -99f;
        private static bool s_avisouSemIA;
        private static int s_falaAtual;

        /// <summary>Chefes base na ordem da progressão (GlobalKeys do jogo): os que o dono
        /// derrotou viram contexto pra IA na hora de responder.</summary>
        private static readonly (string key, string nome)[] s_chefes =
        {
            ("defeated_eikthyr", "Eikthyr"), ("defeated_gdking", "The Elder"),
            ("defeated_bonemass", "Bonemass"), ("defeated_dragon", "Moder"),
            ("defeated_goblinking", "Yagluth"), ("defeated_queen", "The Queen"),
            ("defeated_fader", "Fader"),
        };

        // ---- /bot ia: ligar a IA ------------------------------------------------------------

        /// <summary>/bot ia: guia curto pra conseguir a chave grátis do Google (abre a página
        /// dele no navegador no primeiro uso: a chave é de graça na conta Google).</summary>
        public static void Comando(Terminal terminal, string[] a)
        {
            // Only the third token is read, and anything after it is ignored. The same trimmed
            // text serves both as a possible key and, lowercased, as the subcommand word.
            string chave = a.Length >= 3 ? a[2].Trim() : "";
            string sub = chave.ToLowerInvariant();

            // Desligar / esquecer a memória: dono sempre manda.
            if (sub == "desligar" || sub == "off" || sub == "apagar" || sub == "desliga")
            {
                // This clears the key and this session's exchange, but the saved memories stay.
                // Only "esquecer" removes those.
                Plugin.ChaveIA.Value = "";
                s_memoria.Clear();
                Escrever(terminal, Tr.T("IA desligada. Eu continuo funcionando normal, só sem conversar. /bot ia liga de novo."));
                return;
            }

            if (sub == "esquecer" || sub == "forget" || sub == "olvidar")
            {
                EsquecerTudo();
                Escrever(terminal, Tr.T("Pronto, esqueci tudo o que você tinha me contado."));
                return;
            }

            // Status: diz se já está ligada.
            if (sub == "status")
            {
                Escrever(terminal, Ligada ? Tr.T("IA ligada (Gemini, modelo {0}). Fale comigo com /bot e a sua pergunta. /bot ia esquecer apaga o que eu lembro de você; /bot ia desligar desliga.", Modelo()) : Tr.T("IA desligada. Use /bot ia pra ligar (é grátis, com a sua conta Google)."));
                return;
            }

            if (sub == "help" || sub == "ajuda" || sub == "?" || sub == "como" || sub == "ayuda")
            {
                Guia(terminal, abrir: false);
                return;
            }

            // Já é uma chave de verdade (veio colada): testa, grava e avisa que já tem.
            if (ConversaIA.PareceChave(chave))
            {
                Testar(terminal, chave);
                return;
            }

            // A chave pode estar na área de transferência (o dono copiou lá no site). Pode ser
            // outra coisa que o dono tenha copiado, então só aceita do clipboard algo que pareça
            // chave.
            string copiado = (GUIUtility.systemCopyBuffer ?? "").Trim();
            // A key equal to the one already stored is not tested again. Otherwise typing /bot ia
            // while the key is still in the clipboard would re-test it every time and never reach
            // the "already on" message below.
            if (ConversaIA.PareceChave(copiado) && copiado != Plugin.ChaveIA.Value)
            {
                Testar(terminal, copiado);
                return;
            }

            // IA já ligada e veio sem argumento: só diz que está ligada.
            if (Ligada && sub.Length == 0)
            {
                Escrever(terminal, Tr.T("IA ligada (Gemini, modelo {0}). Fale comigo com /bot e a sua pergunta. /bot ia esquecer apaga o que eu lembro de você; /bot ia desligar desliga.", Modelo()));
                return;
            }

            Guia(terminal, abrir: true);
        }

        /// <summary>Guia de como conseguir a chave (aparece no console) e abre a página.</summary>
        private static void Guia(Terminal terminal, bool abrir)
        {
            if (abrir) Application.OpenURL(ConversaIA.PaginaDaChave);
            Escrever(terminal, "<color=yellow>" + Tr.T("Ligar a IA do bot (grátis):") + "</color>");
            Escrever(terminal, abrir
                ? Tr.T("Abri a página do Google no seu navegador. Lá:")
                : Tr.T("Digite /bot ia que eu abro a página do Google no seu navegador. Lá:"));
            Escrever(terminal, Tr.T("  1. Entre com a sua conta Google (se pedir, aceite os termos)"));
            Escrever(terminal, Tr.T("  2. Clique em \"Create API key\" (Criar chave de API)"));
            Escrever(terminal, Tr.T("  3. Se pedir um projeto: clique em \"Create project\" (Criar projeto), dê qualquer nome (ex.: Valheim) e confirme"));
            Escrever(terminal, Tr.T("  4. Escolha esse projeto e clique em \"Create key\" (Criar chave)"));
            Escrever(terminal, Tr.T("  5. Copie a chave (botão de copiar ou Ctrl+C)"));
            Escrever(terminal, Tr.T("  6. Volte pro jogo e digite /bot ia de novo: eu pego a chave sozinho."));
            Escrever(terminal, Tr.T("Não abriu? Entre em {0}", ConversaIA.PaginaDaChave));
            if (!abrir)
                Escrever(terminal, "<color=#aaaaaa>" + Tr.T("Depois: /bot <pergunta> conversa · /bot ia status · /bot ia esquecer · /bot ia desligar") + "</color>");
        }

        private static void Testar(Terminal terminal, string chave)
        {
            if (s_pensando)
            {
                Escrever(terminal, Tr.T("Calma, ainda tô pensando!"));
                return;
            }
            Escrever(terminal, Tr.T("Testando a chave..."));
            string pedido = ConversaIA.Pedido("Reply with just: OK", null, "test", 20);
            Plugin.Instancia.StartCoroutine(Enviar(chave, pedido, (texto, erro, codigo) =>
            {
                if (texto != null)
                {
                    // The key is stored only after the test request returns text, so a key that
                    // fails the test never turns the AI on.
                    Plugin.ChaveIA.Value = chave.Trim();
                    s_memoria.Clear();
                    Escrever(terminal, "<color=#7CFC00>" + Tr.T("Tudo certo! Agora dá pra conversar comigo: /bot e a sua pergunta. Ex.: /bot como eu pego prata?") + "</color>");
                    var corpo = BotManager.Corpo;
                    if (corpo) corpo.Falar(Tr.T("Uau, tô me sentindo mais esperto!"), 6f, true);
                    Plugin.Log.LogInfo("IA: chave testada e guardada.");
                }
                else
                {
                    Escrever(terminal, "<color=#ff8080>" + MotivoDoErro(erro, codigo, testandoChave: true) + "</color>");
                }
            }));
        }

        // ---- fluxo do /bot por texto (BotManager chama pra subcomando desconhecido) ----------

        /// <summary>O jogador falou com o bot sem ser um comando conhecido: com a IA ligada,
        /// manda pro Gemini e o bot responde, falando no jogo e no console.</summary>
        public static void Perguntar(Terminal terminal, string pergunta)
        {
            var corpo = BotManager.Corpo;
            if (corpo == null)
            {
                Escrever(terminal, Tr.T("Seu bot não está aqui perto. Use /bot pra chamar ele."));
                return;
            }

            if (!Ligada)
            {
                // The static flag makes the full explanation appear once per session. Later
                // attempts get only a short line.
                if (!s_avisouSemIA)
                {
                    s_avisouSemIA = true;
                    corpo.Falar(Tr.T("Pra eu conversar, liga minha IA: /bot ia"), 7f, true);
                    Escrever(terminal, Tr.T("Pra conversar com o bot, ligue a IA dele com /bot ia (é grátis). /bot help mostra os comandos."));
                }
                else
                {
                    FalasBot.Falar(corpo, "ia_sem_ia", 5f);
                }
                return;
            }

            if (s_pensando)
            {
                corpo.Falar(Tr.T("Calma, ainda tô pensando!"), 3f);
                return;
            }
            // This allows at most one question every 3 s, on top of the one-request-at-a-time
            // rule.
            if (Time.time - s_ultimoPedido < 3f)
            {
                corpo.Falar(Tr.T("Uma pergunta de cada vez, chefe!"), 3f);
                return;
            }
            s_ultimoPedido = Time.time;
            FalasBot.Falar(corpo, "ia_pensando", 10f);

            var pedido = ConversaIA.Pedido(ConversaIA.Sistema(Contexto(corpo, pergunta)), s_memoria, pergunta, 500);
            Plugin.Instancia.StartCoroutine(Enviar(Plugin.ChaveIA.Value, pedido, (texto, erro, codigo) =>
            {
                // The body is read again because it may have gone away during the request. Unity's
                // bool check covers a destroyed object.
                var c = BotManager.Corpo;
                if (texto == null)
                {
                    string msg = MotivoDoErro(erro, codigo, testandoChave: false);
                    if (c) c.Falar(Tr.T("Deu um branco aqui..."), 5f, false);
                    Escrever(terminal, "<color=#ff8080>" + msg + "</color>");
                }
                else
                {
                    // A resposta pode vir com dois tipos de marcação de sistema (ConversaIA):
                    // [MEMORIA:] (fica no cérebro do bot) e [ACAO:]:
                    // extrai as duas e a fala vai limpa.
                    var novasMemorias = new List<string>();
                    var acoesPedidas = new List<string>();
                    // Memory markers are taken out first, then action markers, and then the text
                    // is cleaned. The history and the bubble never contain either kind of marker.
                    texto = ConversaIA.Limpar(AcoesIA.Extrair(ConversaIA.ExtrairMemos(texto, novasMemorias), acoesPedidas));
                    GuardarMemorias(novasMemorias);
                    // An empty answer becomes "..." so the bubble and the console still show a
                    // reply.
                    if (texto.Length == 0) texto = "...";
                    // Faz os comandos que o Gemini pediu, antes de falar.
                    foreach (var comando in acoesPedidas)
                    {
                        try
                        {
                            // A command the manager refuses is skipped without a message. The list
                            // lookup below only runs for commands that were carried out.
                            if (!BotManager.ExecutarAcaoDaIA(comando, terminal)) continue;
                            Escrever(terminal, "<color=#888888>" + Tr.T("(fiz: /bot {0})", AcoesIA.Lista[comando].Item1) + "</color>");
                            Plugin.Log.LogInfo($"IA: fez o comando pedido: {comando}.");
                        }
                        catch (Exception e)
                        {
                            Plugin.Log.LogError($"IA: erro ao fazer {comando}: {e}");
                        }
                    }
                    // The history keeps the cleaned text, so later requests never see the markers.
                    ConversaIA.Lembrar(s_memoria, pergunta, texto);
                    if (c)
                        Plugin.Instancia.StartCoroutine(FalarEmPartes(c, ConversaIA.PedacosDoBalao(texto, 130)));
                    string nome = c && c.Humanoid ? c.Humanoid.GetHoverName() : "Bot";
                    Escrever(terminal, "<color=#FFD24A>" + nome + ":</color> " + texto);
                    Escrever(terminal, " ");
                }
            }));
        }

        /// <summary>
        /// Fala a resposta em partes: o balão do bot aparece UM por vez (todos os trechos
        /// empilhados na cabeça do bot ficavam ilegíveis). Cada parte espera o tempo de ser
        /// lida (entre 4 e 20 s) antes da próxima. Se uma resposta nova começar a ser falada
        /// no meio, esta para: a resposta nova interrompe a antiga.
        /// </summary>
        private static IEnumerator FalarEmPartes(BotBody corpo, List<string> pedacos)
        {
            // Each call takes a new number, and a loop stops as soon as a newer call has taken a
            // later one. This is how a fresh answer cuts off the chunks of an older one still
            // being spoken.
            int minha = ++s_falaAtual;
            for (int i = 0; i < pedacos.Count; i++)
            {
                if (minha != s_falaAtual || corpo == null) yield break;
                // Reading time is 3 s plus one second per 13 characters, kept between 4 and 20 s.
                // A 130-character chunk gets 3 + 10 = 13 s, a 5-character one is raised to 4 s,
                // and anything over 221 characters stops at 20 s.
                float segundos = Mathf.Clamp(3f + pedacos[i].Length / 13f, 4f, 20f);
                // The bubble stays 0.5 s longer than the wait, so it is still showing when the
                // next chunk replaces it.
                corpo.Falar(pedacos[i], segundos + 0.5f, resmungar: i == 0);
                yield return new WaitForSeconds(segundos);
            }
        }

        // ---- bastidores: rede, erros, contexto -----------------------------------------------

        private static string Modelo()
        {
            // A blank setting falls back to the default model, and any other value is trimmed.
            return string.IsNullOrWhiteSpace(Plugin.ModeloIA.Value) ? ConversaIA.ModeloPadrao : Plugin.ModeloIA.Value.Trim();
        }

        /// <summary>POST assíncrono com a chave. Nunca lança: devolve texto OU erro.</summary>
        private static IEnumerator Enviar(string chave, string corpoJson, System.Action<string, string, long> pronto)
        {
            // While this flag is set, both Testar and Perguntar refuse new requests, so only one
            // request is in flight at a time.
            s_pensando = true;
            // O modelo escolhido tenta primeiro e cai pro alternativo em falha TRANSITÓRIA.
            // Erros de chave não mudam com o modelo: só 0 (rede/tempo), 429 e 5xx tentam o outro.
            string texto = null;
            string erro = null;
            long codigo = 0;
            // The configured model goes first and the fixed fallback second. If the two are the
            // same, only one attempt is made.
            var modelos = new List<string> { Modelo() };
            if (!modelos.Contains(ConversaIA.ModeloReserva)) modelos.Add(ConversaIA.ModeloReserva);
            for (int tentativa = 0; tentativa < modelos.Count; tentativa++)
            {
                using (var req = new UnityWebRequest(ConversaIA.Endereco(modelos[tentativa]), "POST"))
                {
                    req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(corpoJson));
                    req.downloadHandler = new DownloadHandlerBuffer();
                    req.SetRequestHeader("Content-Type", "application/json");
                    req.SetRequestHeader("x-goog-api-key", chave.Trim());
                    // The limit is 12 s per attempt, so a failure that falls back to the second
                    // model can take about 24 s in all.
                    req.timeout = 12;
                    yield return req.SendWebRequest();
                    codigo = req.responseCode;
                    string bruto = req.downloadHandler?.text;
                    // The text is reset on every attempt, so a value left over from an earlier
                    // model can never be returned.
                    texto = null;
                    if (req.result == UnityWebRequest.Result.ConnectionError)
                        erro = (req.error ?? "").ToLowerInvariant().Contains("timeout") ? "tempo" : "rede";
                    else
                    {
                        texto = ConversaIA.LerResposta(bruto, out erro);
                        // The body could be read but held neither text nor an error, so Unity's
                        // own error string is used instead, and it may be null.
                        if (texto == null && erro == null) erro = req.error; // resposta inesperada
                    }
                    if (texto == null)
                        Plugin.Log.LogInfo($"IA: falhou com {modelos[tentativa]} (código {codigo}): {erro}");
                }
                if (texto != null) break;
                // Code 0 means no HTTP answer arrived. Only 0, 429 and 5xx try the next model,
                // because a bad key or a bad request fails the same way on any model.
                bool transitorio = codigo == 0 || codigo == 429 || codigo >= 500;
                if (!transitorio) break;
                if (tentativa + 1 < modelos.Count)
                {
                    var c = BotManager.Corpo;
                    if (c) c.Falar(Tr.T("Peraí, tô pensando mais um pouco..."), 8f, false);
                }
            }

            // Entregar fora do trecho com yield: um erro ao mostrar a resposta só vai pro log
            // e não derruba a corrotina.
            s_pensando = false;
            try { pronto(texto, erro, codigo); }
            catch (Exception e) { Plugin.Log.LogError($"IA: erro ao mostrar a resposta: {e}"); }
        }

        private static string MotivoDoErro(string erro, long codigo, bool testandoChave)
        {
            // The checks run in order and the first match wins. For example, a 5xx whose text
            // mentions "quota" is reported as overload, and any other code 0 is reported as no internet.
            string e = (erro ?? "").ToLowerInvariant();
            if (e == "tempo") return Tr.T("A IA demorou demais pra responder (o Google está lento agora). Tenta de novo daqui a pouco.");
            if (e == "rede" || codigo == 0) return Tr.T("Sem internet (ou o Google não respondeu). Tenta de novo daqui a pouco.");
            if (codigo >= 500) return Tr.T("O Google está sobrecarregado agora (muita gente usando). Tenta de novo daqui a pouco.");
            if (codigo == 429 || e.Contains("quota") || e.Contains("rate")) return Tr.T("O limite grátis da IA acabou por agora. Espera um pouco (ou até amanhã) e tenta de novo.");
            if (codigo == 401 || codigo == 403 || e.Contains("api key") || e.Contains("permission") || e.Contains("unauthenticated"))
                return testandoChave
                    ? Tr.T("Essa chave não funcionou. Confere se copiou ela inteira e tenta /bot ia de novo.")
                    : Tr.T("A chave da IA parou de funcionar. Use /bot ia pra ligar de novo.");
            if (codigo == 404 || e.Contains("not found")) return Tr.T("O modelo da IA não existe mais. Apague o modelo nas opções (F1 > IA) pra usar o padrão.");
            if (e.Contains("safety") || e.Contains("block")) return Tr.T("A IA não quis responder isso. Tenta perguntar de outro jeito.");
            return Tr.T("A IA deu um erro ({0}). Tenta de novo daqui a pouco.", codigo);
        }

        private static void Escrever(Terminal terminal, string texto)
        {
            // With no terminal the chat is used. If neither exists, the message is dropped.
            var alvo = terminal != null ? terminal : Chat.instance;
            if (alvo == null) return;
            alvo.AddString(texto);
        }

        /// <summary>O que a IA precisa saber do jogo agora pra responder: dono, bot, arredores,
        /// chefes derrotados, receitas que casam com a pergunta e memórias do dono.</summary>
        private static ContextoIA Contexto(BotBody corpo, string pergunta)
        {
            var ctx = new ContextoIA
            {
                Lingua = Tr.NomeDaLinguaDoJogo(),
                Personalidade = Plugin.PersonalidadeDaIA.Value.ToString(),
                Spoiler = Plugin.SpoilerDaIA.Value.ToString(),
                ChefesMortos = ChefesMortos(),
                Receitas = ReceitasDa(pergunta),
                Memorias = Memorias(),
            };
            Player dono = Player.m_localPlayer;
            Humanoid humanoid = corpo.Humanoid;
            ctx.NomeBot = humanoid ? humanoid.GetHoverName() : "Bot";
            if (dono)
            {
                ctx.NomeDono = dono.GetPlayerName();
                ctx.Bioma = dono.GetCurrentBiome().ToString();
                // This guards against dividing by zero. For example, 45 of 150 health gives 30.
                if (dono.GetMaxHealth() > 0f)
                    ctx.VidaDonoPct = Mathf.RoundToInt(dono.GetHealth() / dono.GetMaxHealth() * 100f);
            }
            if (humanoid && humanoid.GetMaxHealth() > 0f)
                ctx.VidaBotPct = Mathf.RoundToInt(humanoid.GetHealth() / humanoid.GetMaxHealth() * 100f);
            ctx.Noite = EnvMan.IsNight();
            ctx.Chovendo = EnvMan.IsWet();
            ctx.Situacao = BotManager.EmCasa ? "guarding the owner's house (/bot home)"
                : BotManager.PontoFixo.HasValue ? "waiting where the owner told you to stay"
                : BotManager.QuerBarco ? "on the boat"
                : "following the owner";

            if (humanoid != null && humanoid.m_inventory != null)
            {
                var equipados = new List<string>();
                foreach (ItemDrop.ItemData it in humanoid.m_inventory.GetEquippedItems())
                    if (it != null && equipados.Count < 8) equipados.Add(Localization.instance.Localize(it.m_shared.m_name));
                ctx.Equipado = string.Join(", ", equipados);
            }

            // Inimigos do bot a até 30 m dele.
            var bichos = new List<string>();
            foreach (Character ch in Character.GetAllCharacters())
            {
                // Without a humanoid nothing can be judged an enemy, so the list stays empty.
                if (ch == null || ch.IsDead() || ch.IsPlayer() || BotBody.EhBot(ch) || ch.IsTamed() || !humanoid) continue;
                if (Vector3.Distance(ch.transform.position, corpo.transform.position) > 30f) continue;
                if (!BaseAI.IsEnemy(humanoid, ch)) continue;
                string nome = Localization.instance.Localize(ch.m_name);
                // Names are not repeated, and at most 5 are kept, so three of the same creature
                // show once.
                if (!bichos.Contains(nome) && bichos.Count < 5) bichos.Add(nome);
            }
            ctx.Bichos = string.Join(", ", bichos);

            (ctx.EquipadoDono, ctx.MochilaDono) = CoisasDoDono(dono);

            // This is false when there is no body or it has no CompanionAI.
            bool trabalhando = BotManager.Corpo && (BotManager.Corpo.GetComponent<CompanionAI>()?.Trabalhando ?? false);
            ctx.Estado = "music playing: " + (MusicaBot.Tocando ? "yes" : "no")
                + "; follow distance: " + BotManager.Distancia
                + "; combat mode: " + Luta.Nome(BotManager.Modo)
                + "; fighting style: " + Luta.Nome(BotManager.Estilo)
                + "; picking up items: " + (Plugin.ColetaLigada.Value ? "on" : "off")
                + "; working (chop/mine): " + (trabalhando ? "yes" : "no");
            return ctx;
        }

        // ======================================================================================
        // Receitas do jogo: o que o bot SABE CRAFTAR, lido do próprio jogo
        // na hora (ObjectDB) e na língua da interface, pra não chutar com nome inglês nem
        // confundir construção com ferramentas. Pode mudar com mod que adicione receitas.
        // ======================================================================================

        private class Receita
        {
            public string Nome;     // nome do item ou construção, na língua do jogador
            public string Norm;     // normalizado pra busca
            public string Texto;    // linha pronta: "Stone axe: ..." ou "Ore smelter (built with the Hoe): ..."
        }

        private static List<Receita> s_receitas;
        private static List<string> s_receitasNorm;
        private static Tr.Lingua s_receitasLingua;

        private static string Nome(ItemDrop item)
        {
            if (item == null || item.m_itemData?.m_shared == null) return "";
            return Localization.instance.Localize(item.m_itemData.m_shared.m_name);
        }

        private static string Materiais(Piece.Requirement[] reqs)
        {
            if (reqs == null) return "";
            var partes = new List<string>();
            foreach (var r in reqs)
                if (r != null && r.m_resItem != null && r.m_amount > 0)
                    partes.Add($"{r.m_amount} {Nome(r.m_resItem)}");
            return string.Join(", ", partes);
        }

        private static void MontarReceitas()
        {
            // Cache por língua: trocar o idioma no jogo recalcula na próxima pergunta.
            Tr.Lingua agora = Tr.Atual;
            // The cache is rebuilt if it is empty, which covers a build tried before the game data
            // was ready, or if the language changed. The language is recorded only after both game
            // instances exist.
            if (s_receitas != null && s_receitas.Count > 0 && agora == s_receitasLingua) return;
            if (ObjectDB.instance == null || Localization.instance == null) return;
            s_receitasLingua = agora;
            var lista = new List<Receita>();
            var loc = Localization.instance;

            // 1) Itens feitos no inventário (ferramentas, armas), no bancada, na forja etc.
            foreach (var rec in ObjectDB.instance.m_recipes)
            {
                if (rec == null || rec.m_item == null || !rec.m_enabled) continue;
                string nome = Nome(rec.m_item);
                // A name still starting with "$" did not translate, so it is left out.
                if (string.IsNullOrEmpty(nome) || nome.StartsWith("$")) continue;
                string onde = rec.m_craftingStation
                    ? string.Format("made at {0} (station level {1})", loc.Localize(rec.m_craftingStation.m_name), Mathf.Max(1, rec.m_minStationLevel))
                    : "crafted from the inventory, no station needed";
                string lote = rec.m_amount > 1 ? string.Format(" (makes {0})", rec.m_amount) : "";
                lista.Add(new Receita { Nome = nome, Texto = $"{nome}{lote}: {Materiais(rec.m_resources)}; {onde}" });
            }

            // 2) Construções (aba do martelo), lendo o PieceTable de cada ferramenta de
            //    construção que o jogador pode ter pegado durante a partida.
            foreach (GameObject o in ObjectDB.instance.m_items)
            {
                ItemDrop itemDrop = o ? o.GetComponent<ItemDrop>() : null;
                PieceTable tabela = itemDrop?.m_itemData?.m_shared?.m_buildPieces;
                if (tabela == null || tabela.m_pieces == null) continue;
                string nomeTabela = Nome(itemDrop);
                foreach (GameObject p in tabela.m_pieces)
                {
                    Piece piece = p ? p.GetComponent<Piece>() : null;
                    if (piece == null || !piece.m_enabled) continue;
                    string nome = loc.Localize(piece.m_name);
                    if (string.IsNullOrEmpty(nome) || nome.StartsWith("$")) continue;
                    string onde = piece.m_craftingStation
                        ? "; needs a " + loc.Localize(piece.m_craftingStation.m_name) + " nearby"
                        : "";
                    lista.Add(new Receita { Nome = nome, Texto = $"{nome} (built with the {nomeTabela}): {Materiais(piece.m_resources)}{onde}" });
                    // Fornalha: o que ela transforma vira receita (ore smelter: minério → barra),
                    // tirada do próprio prefab da construção, na língua do jogador.
                    Smelter fornalha = p.GetComponent<Smelter>();
                    if (fornalha != null && fornalha.m_conversion != null)
                        foreach (Smelter.ItemConversion c in fornalha.m_conversion)
                        {
                            if (c == null || c.m_from == null || c.m_to == null) continue;
                            string para = Nome(c.m_to);
                            // Each smelter conversion becomes its own entry under the output's
                            // name. The same bar can therefore appear once for each building that
                            // makes it.
                            lista.Add(new Receita { Nome = para, Texto = $"{para}: put {Nome(c.m_from)} in the {nome} (it turns into {para})" });
                        }
                }
            }

            // Normalized names are computed only after the list is complete. s_receitasNorm keeps
            // the same order as s_receitas, because Encontrar returns positions in that list.
            foreach (Receita r in lista) r.Norm = BuscaItens.Normalizar(r.Nome);
            s_receitas = lista;
            s_receitasNorm = lista.Select(r => r.Norm).ToList();
            Plugin.Log.LogInfo($"IA: {lista.Count} receitas do jogo prontas pra consultar.");
        }

        /// <summary>Receitas que casam com a pergunta (no máximo 6), achadas pela mesma busca
        /// de nomes de item do /bot.</summary>
        private static string ReceitasDa(string pergunta)
        {
            try
            {
                MontarReceitas();
                if (s_receitas == null || s_receitas.Count == 0) return "";
                var indices = BuscaItens.Encontrar(pergunta, s_receitasNorm, 4);
                // Positions are turned back into names, so every entry sharing a matched name is
                // included, including duplicates from several smelters. Repeated lines are
                // dropped, and at most 6 are kept.
                var nomes = indices.Select(i => s_receitasNorm[i]).Distinct().ToList();
                var linhas = s_receitas.Where(r => nomes.Contains(r.Norm)).Select(r => r.Texto).Distinct().Take(6);
                return string.Join(" | ", linhas);
            }
            catch (Exception e) { Plugin.Log.LogWarning($"IA: não consegui ler as receitas: {e.Message}"); return ""; }
        }

        /// <summary>Chefes base que o dono já derrotou nesse mundo, prontos pra ler na IA (nome em inglês, como no jogo).</summary>
        private static string ChefesMortos()
        {
            if (ZoneSystem.instance == null) return "";
            var mortos = new List<string>();
            foreach (var ch in s_chefes)
                if (ZoneSystem.instance.GetGlobalKey(ch.key)) mortos.Add(ch.nome);
            return string.Join(", ", mortos);
        }

        /// <summary>O que o dono tá usando e levando na mochila agora.</summary>
        private static (string equipado, string mochila) CoisasDoDono(Player dono)
        {
            var inv = dono ? dono.GetInventory() : null;
            if (inv == null) return ("", "");
            var equipados = new List<string>();
            var mochila = new Dictionary<string, int>();
            foreach (var it in inv.GetAllItems())
            {
                if (it?.m_shared == null) continue;
                string nome = Localization.instance.Localize(it.m_shared.m_name);
                // Equipped items are listed apart, at most 10, and are not counted in the
                // backpack.
                if (it.m_equipped) { if (equipados.Count < 10) equipados.Add(nome); continue; }
                // Stacks with the same name are added together. For example, stacks of 50 and 30
                // Wood show as "80 Wood".
                mochila[nome] = mochila.TryGetValue(nome, out int q) ? q + it.m_stack : it.m_stack;
            }
            // Only the 15 largest totals are kept, and a single item is shown without a number.
            var topo = mochila.OrderByDescending(kv => kv.Value).Take(15)
                .Select(kv => kv.Value > 1 ? $"{kv.Value} {kv.Key}" : kv.Key);
            return (string.Join(", ", equipados), string.Join(", ", topo));
        }

        /// <summary>Memórias do dono guardadas no estado do bot (vão pro save).</summary>
        private static List<string> Memorias()
        {
            BotState estado = BotManager.Estado;
            return estado != null && estado.Extras.TryGetValue(ChaveMemorias, out string bruto)
                ? ConversaIA.LerMemorias(bruto) : new List<string>();
        }

        /// <summary>Soma as memórias novas do Gemini e grava no save (BotManager.Salvar leva as extras).</summary>
        private static void GuardarMemorias(List<string> novas)
        {
            BotState estado = BotManager.Estado;
            if (estado == null || novas == null || novas.Count == 0) return;
            List<string> guardadas = Memorias();
            foreach (string m in novas) ConversaIA.GuardarMemoria(guardadas, m);
            // The whole list is stored as one string in Extras and parsed again on every read, so
            // it goes to the save with the bot state.
            estado.Extras[ChaveMemorias] = ConversaIA.MemoriasParaSalvar(guardadas);
            Plugin.Log.LogInfo($"IA: guardei {novas.Count} memória(s) do dono ({guardadas.Count} no total).");
        }

        /// <summary>/bot ia esquecer: apaga as memórias do bot e a conversa recente desta sessão.</summary>
        private static void EsquecerTudo()
        {
            BotState estado = BotManager.Estado;
            // This removes the saved memories and the session exchange, but the key stays.
            if (estado != null) estado.Extras.Remove(ChaveMemorias);
            s_memoria.Clear();
        }

        private const string ChaveVezes = "ia_lembretes";
        private const string ChaveDia = "ia_lembrete_dia";
        private const string ChaveMemorias = "ia_memorias";

        /// <summary>
        /// Pode lembrar o dono de ligar a IA? Só com a IA desligada e o lembrete ligado;
        /// ConversaIA.DeveLembrar decide pela contagem de lembretes e pelo dia do jogo.
        /// </summary>
        public static bool PodeLembrar(System.Collections.Generic.IDictionary<string, string> extras, int dia)
        {
            if (Ligada) return false;
            if (!Plugin.LembrarDaIA.Value) return false;
            if (extras == null) return false;
            int vezes = extras.TryGetValue(ChaveVezes, out string sv) && int.TryParse(sv, out int v) ? v : 0;
            // The first check only records today and returns false, so the earliest reminder comes
            // on a later day. Note that this write happens even though the method answers no.
            if (!extras.TryGetValue(ChaveDia, out string sd) || !int.TryParse(sd, out int ultimoDia))
            {
                // Ainda não rastreado: carimba hoje (desde agora).
                extras[ChaveDia] = dia.ToString();
                return false;
            }
            return ConversaIA.DeveLembrar(vezes, dia, ultimoDia);
        }

        /// <summary>Registra que o dono acabou de ser lembrado hoje.</summary>
        public static void Lembrou(System.Collections.Generic.IDictionary<string, string> extras, int dia)
        {
            int vezes = extras.TryGetValue(ChaveVezes, out string sv) && int.TryParse(sv, out int v) ? v : 0;
            // This counts the reminder and moves the stored day to today, and both are read by
            // PodeLembrar.
            extras[ChaveVezes] = (vezes + 1).ToString();
            extras[ChaveDia] = dia.ToString();
        }
    }
}
