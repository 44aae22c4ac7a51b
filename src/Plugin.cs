/*
 * Sets up the mod inside BepInEx. On Awake it binds the user settings into static ConfigEntry
 * fields, grouped by section in the plugin's .cfg, and passes each description through Tr.T. It
 * then applies the Harmony patch classes in the assembly one at a time. Other code reads the
 * settings and the logger through the static fields, which stay null until Awake has run. Each
 * frame, Update hands control to BotManager.Tick, and OnDestroy removes the patches again.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using JarvisCompanion.Core;
using UnityEngine;

namespace JarvisCompanion
{
    /// <summary>
    /// BepInEx identifies the plugin by the first argument, so the three constants below are its
    /// identity, display name and version.
    /// </summary>
    [BepInPlugin(Guid, Nome, Versao)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance id in Awake, and BepInEx names the plugin's config
        /// file after it. Changing it separates the plugin from its existing settings and patches.
        /// </summary>
        public const string Guid = "fab.jarvis.companion";
        /// <summary>
        /// Used in the attribute and in the final load message in Awake.
        /// </summary>
        public const string Nome = "Jarvis Companion";
        public const string Versao = "0.29.4";

        /// <summary>
        /// Set from the plugin's Logger in Awake, so logging through it before Awake has run would
        /// hit a null reference.
        /// </summary>
        internal static ManualLogSource Log;
        /// <summary>
        /// Static handle to the single plugin component, assigned at the start of Awake.
        /// </summary>
        internal static Plugin Instancia;

        /// <summary>Configurações — cada uma vira uma linha no arquivo .cfg e no F1.</summary>
        internal static ConfigEntry<float> DistanciaParar;

        /// <summary>
        /// Bound under the key DistanciaParaBuscar. The .cfg key, not the field name, is what the
        /// file stores.
        /// </summary>
        internal static ConfigEntry<float> DistanciaCorrer;
        internal static ConfigEntry<float> DistanciaRecriar;
        /// <summary>
        /// Stored under the key AparecerDoLadoSePreso in the Seguir section.
        /// </summary>
        internal static ConfigEntry<bool> TeleportarSePreso;

        internal static ConfigEntry<bool> MusicaEmCasa;

        // IA opcional (API do Gemini).
        internal static ConfigEntry<string> ChaveIA;

        internal static ConfigEntry<string> ModeloIA;
        internal static ConfigEntry<bool> LembrarDaIA;
        /// <summary>
        /// The enum values are the personalities offered to the AI replies. The default is Zoeiro.
        /// </summary>
        internal static ConfigEntry<PersonalidadeIA> PersonalidadeDaIA;
        internal static ConfigEntry<SpoilerIA> SpoilerDaIA;

        // Música com calma.
        internal static ConfigEntry<float> MusicaEmCasaMinutos;

        // Mostrar o bot do lado do personagem na tela de seleção.
        internal static ConfigEntry<bool> MostrarNaTelaDePersonagem;
        /// <summary>
        /// Three entries on one line, all in the TelaDePersonagem section: sideways offset,
        /// backward offset and turn in degrees.
        /// </summary>
        internal static ConfigEntry<float> TelaLado, TelaAtras, TelaGiro;
        /// <summary>
        /// Pixel offset for the equipment panel, bound in the PainelEquipamento section with a
        /// default of 0.
        /// </summary>
        internal static ConfigEntry<float> PainelEspacoExtra;

        // Sons.
        internal static ConfigEntry<bool> SonsLigados;

        internal static ConfigEntry<float> SonsVolume;
        internal static ConfigEntry<float> MusicaVolume;

        // Sobrevivência.
        internal static ConfigEntry<float> PesoBase;
        internal static ConfigEntry<float> TempoCaido;
        internal static ConfigEntry<float> TempoReviver;
        internal static ConfigEntry<float> VidaAoLevantar;
        /// <summary>
        /// An int, unlike the other survival values, because it counts inventory rows. 0 turns the
        /// reduction off.
        /// </summary>
        internal static ConfigEntry<int> LinhasPesoReduzido;
        internal static ConfigEntry<float> ReducaoPeso;
        internal static ConfigEntry<bool> ColetaLigada;
        internal static ConfigEntry<float> ColetaRaio;

        // Controles: tecla de trabalho (machado/picareta) e roda de comandos.
        internal static ConfigEntry<KeyboardShortcut> TeclaTrabalho;

        internal static ConfigEntry<float> RaioMineracao;
        /// <summary>
        /// Uses BepInEx's KeyboardShortcut type, so a key combination can be set in the .cfg, not
        /// just one key.
        /// </summary>
        internal static ConfigEntry<KeyboardShortcut> TeclaRoda;

        // Jeito de bicho doméstico.
        internal static ConfigEntry<bool> ImitarEmotes;

        internal static ConfigEntry<bool> AgacharJunto;
        internal static ConfigEntry<bool> Saudacao;
        internal static ConfigEntry<bool> Reacoes;
        internal static ConfigEntry<bool> Dicas;
        internal static ConfigEntry<bool> AvisoPerigo;
        internal static ConfigEntry<bool> CuidarDoDono;
        internal static ConfigEntry<bool> Carinho;

        // Barrinha do bot na tela.
        internal static ConfigEntry<bool> BarraNaTela;

        /// <summary>
        /// Screen position of the bot bar in pixels. BarraY defaults to a negative value, which
        /// places the bar downward from the top.
        /// </summary>
        internal static ConfigEntry<float> BarraX, BarraY;

        // Onde o bot guarda o que pega do chão.
        internal enum OndeGuardar { SoBausDoBot, BausComItem }

        /// <summary>
        /// Bound in the Coleta section with SoBausDoBot as the default.
        /// </summary>
        internal static ConfigEntry<OndeGuardar> GuardarEm;

        // Balões dos bots dos outros jogadores.
        internal static ConfigEntry<bool> BaloesDosOutros;

        internal static ConfigEntry<bool> ResmungoDosOutros;
        internal static ConfigEntry<bool> MusicaDosOutros;

        /// <summary>
        /// The order matters here. The language delegate is installed first, then the settings are
        /// bound, and the Harmony patches are applied last. Patched code that reads these static
        /// entries therefore finds them already bound.
        /// </summary>
        private void Awake()
        {
            Instancia = this;
            Log = Logger;
            // Installed before any Tr.T call below, so anything in Tr that reads this delegate
            // while the descriptions are being built already has it.
            Tr.NomeDaLinguaDoJogo = () => LinguaDoJogo();

            // Config.Bind returns the value already saved in the .cfg when the key exists. The
            // default here only applies to a new key. Changing a default does not change the
            // settings of existing users.
            DistanciaParar = Config.Bind("Seguir", "DistanciaParar", 3f,
                Tr.T("Abaixo dessa distância (metros) do dono, o bot fica parado."));
            DistanciaCorrer = Config.Bind("Seguir", "DistanciaCorrer", 10f,
                Tr.T("Acima dessa distância (metros) do dono, o bot corre em vez de andar."));
            DistanciaRecriar = Config.Bind("Seguir", "DistanciaParaBuscar", 40f,
                Tr.T("Quando o bot ficou longe e o jogo descarregou ele, ele volta a aparecer quando o dono chega a essa distância (metros) de onde ele ficou."));
            TeleportarSePreso = Config.Bind("Seguir", "AparecerDoLadoSePreso", true,
                Tr.T("Se o bot ficar uns 30 segundos preso no mesmo lugar tentando ir atrás de você, ele aparece do seu lado."));

            MostrarNaTelaDePersonagem = Config.Bind("TelaDePersonagem", "Mostrar", true,
                Tr.T("Mostrar o bot do lado do personagem na tela 'Selecionar personagem' do menu."));
            TelaLado = Config.Bind("TelaDePersonagem", "Lado", 1.1f,
                Tr.T("Metros pro lado do personagem. Positivo = lado direito da tela; negativo = lado esquerdo."));
            TelaAtras = Config.Bind("TelaDePersonagem", "Atras", 0.5f,
                Tr.T("Metros pra trás do personagem (mais longe da câmera). Negativo = mais perto da câmera."));
            TelaGiro = Config.Bind("TelaDePersonagem", "Giro", 12f,
                Tr.T("Quanto o bot vira o corpo (graus). Positivo = vira um pouco pro lado do personagem."));

            // A default of 0f is kept in the file as a plain number. The description string is
            // built from two Tr.T pieces joined with +, so each sentence is translated on its own.
            PesoBase = Config.Bind("Sobrevivencia", "PesoBaseFixo", 0f,
                Tr.T("Peso máximo do bot sem cinturão. 0 = igual ao do dono (no mapa normal 300; no servidor com mod, 450). ") +
                Tr.T("Um número maior que 0 fixa esse valor. O Megingjord que o bot usar soma em cima (+150)."));
            // The default 2 is an int, which makes the entry a ConfigEntry<int> to match the
            // field.
            LinhasPesoReduzido = Config.Bind("Sobrevivencia", "LinhasPesoReduzido", 2,
                Tr.T("Quantas linhas de baixo da mochila do bot têm peso reduzido (0 = nenhuma)."));
            ReducaoPeso = Config.Bind("Sobrevivencia", "ReducaoPesoPorcento", 50f,
                Tr.T("Quanto o peso dos itens nessas linhas diminui, em porcentagem."));

            TempoCaido = Config.Bind("Caido", "SegundosNoChao", 120f,
                Tr.T("Quanto tempo (segundos) o bot fica caído antes de levantar sozinho."));
            TempoReviver = Config.Bind("Caido", "SegundosPraReviver", 8f,
                Tr.T("Quanto tempo (segundos) é preciso segurar E perto dele pra reviver."));
            VidaAoLevantar = Config.Bind("Caido", "VidaAoLevantar", 0.5f,
                Tr.T("Com quanto da vida ele levanta (0.5 = metade)."));

            ColetaLigada = Config.Bind("Coleta", "PegarDoChao", true,
                Tr.T("O bot pega sozinho o que está no chão perto dele (couro, madeira, pedra, drop de bicho), sem passar do peso dele. ") +
                Tr.T("O que você joga de propósito ele não pega. O comando /bot coletar liga e desliga isso aqui mesmo."));
            ColetaRaio = Config.Bind("Coleta", "Raio", 8f,
                Tr.T("Até quantos metros do bot ele vai buscar item no chão."));

            // The default is the single key J. Users can rebind it in the .cfg or the config menu.
            TeclaTrabalho = Config.Bind("Trabalho", "Tecla", new KeyboardShortcut(KeyCode.J),
                Tr.T("Olhe pra uma árvore, tronco, pedra ou minério e aperte esta tecla: o bot pega o melhor machado/picareta dele, ") +
                Tr.T("corta/minera até acabar e depois pega o que caiu."));
            RaioMineracao = Config.Bind("Trabalho", "RaioMineracao", 1.5f,
                Tr.T("Minério grande (cobre, estanho...): cada golpe da picareta do bot quebra os pedaços até essa distância (metros). 0 = um pedaço por golpe."));

            TeclaRoda = Config.Bind("Roda", "Tecla", new KeyboardShortcut(KeyCode.U),
                Tr.T("Abre a roda de comandos do bot (seguir, ficar, casa, barco, guardar, consertar, coletar, música...). Aponta com o mouse e clica."));

            ImitarEmotes = Config.Bind("Jeito", "ImitarEmotes", true,
                Tr.T("O bot imita seus emotes quando está parado perto de você (acenar, rir, sentar...)."));
            AgacharJunto = Config.Bind("Jeito", "AgacharJunto", true,
                Tr.T("Quando você agacha, o bot agacha junto (anda devagar e faz menos barulho) e só ataca depois que você atacar."));
            Saudacao = Config.Bind("Jeito", "Saudacao", true,
                Tr.T("O bot te cumprimenta quando você entra no jogo (conforme a hora e quanto tempo você ficou fora)."));
            Reacoes = Config.Bind("Jeito", "Reacoes", true,
                Tr.T("O bot comenta o que acontece: bioma novo, noite, chuva, caverna, chefe morto, coisa boa achada. As frases ficam em BepInEx/config/JarvisCompanion.falas.txt (pode editar)."));
            Dicas = Config.Bind("Jeito", "DicasDeSobrevivencia", true,
                Tr.T("Na primeira vez num bioma novo ou vendo um bicho perigoso, o bot dá uma dica útil."));
            AvisoPerigo = Config.Bind("Jeito", "AvisoDePerigo", true,
                Tr.T("O bot avisa quando vê bicho forte (com o nome do bicho e as estrelas) e quando está sem poção com pouca vida."));
            CuidarDoDono = Config.Bind("Jeito", "CuidarDoDono", true,
                Tr.T("O bot avisa quando você está sem comida ou com equipamento quase quebrando, e te dá hidromel de cura (da mochila dele) quando sua vida cai muito."));
            Carinho = Config.Bind("Jeito", "CarinhoNosBichos", true,
                Tr.T("De vez em quando o bot vai fazer carinho nos bichos domados perto."));

            BarraNaTela = Config.Bind("Tela", "BarraDoBot", true,
                Tr.T("Mostra uma barrinha do bot na tela: vida, stamina e as comidas dele."));
            BarraX = Config.Bind("Tela", "BarraX", 20f,
                Tr.T("Posição da barrinha do bot: distância da borda esquerda (pixels)."));
            BarraY = Config.Bind("Tela", "BarraY", -230f,
                Tr.T("Posição da barrinha do bot: distância do topo (pixels, negativo = pra baixo)."));
            // The enum default is written to the .cfg, where the user can switch it to
            // BausComItem.
            GuardarEm = Config.Bind("Coleta", "OndeGuardar", OndeGuardar.SoBausDoBot,
                Tr.T("Onde o /bot guardar põe as coisas. SoBausDoBot = só nos baús marcados com /bot bau. BausComItem = em qualquer baú perto que já tenha aquele item; o que nenhum tiver vai pra qualquer baú perto."));
            PainelEspacoExtra = Config.Bind("PainelEquipamento", "EspacoExtra", 0f,
                Tr.T("Empurra o painel 'Equipamento' mais pra direita (positivo) ou pra esquerda (negativo), em pixels."));

            MusicaEmCasa = Config.Bind("Casa", "TocarMusica", true,
                Tr.T("No /bot casa, de vez em quando ele senta e toca uma música (só com alguém perto, e para se aparecer perigo)."));
            MusicaEmCasaMinutos = Config.Bind("Casa", "MinutosEntreMusicas", 10f,
                Tr.T("Quantos minutos ele espera depois de tocar uma música no /bot casa pra poder tocar de novo."));

            // The default is an empty string. The entry holds whatever key the user saves to the
            // plain-text .cfg.
            ChaveIA = Config.Bind("IA", "ChaveGemini", "",
                Tr.T("Chave da IA (Gemini) pra conversar com o bot. Mais fácil: digite /bot ia no chat. Não mostre essa chave pra ninguém."));
            // The default comes from ConversaIA.ModeloPadrao at bind time, so a later change to
            // that constant reaches only configs that do not have the key yet.
            ModeloIA = Config.Bind("IA", "Modelo", ConversaIA.ModeloPadrao,
                Tr.T("Modelo do Gemini. Deixe vazio pra usar o padrão."));
            PersonalidadeDaIA = Config.Bind("IA", "Personalidade", PersonalidadeIA.Zoeiro,
                Tr.T("Jeito de falar do bot nas respostas da IA: Zoeiro, Serio, Pirata, Rabugento ou PuxaSaco."));
            SpoilerDaIA = Config.Bind("IA", "Spoilers", SpoilerIA.Perguntar,
                Tr.T("Trava de spoiler da IA, pelos chefes que já morreram: Perguntar (dá uma dica e pergunta se você quer o spoiler), Livre (sem trava) ou Nunca (só dica)."));
            LembrarDaIA = Config.Bind("IA", "LembrarQueExiste", true,
                Tr.T("Sem IA ligada, o bot lembra bem de vez em quando (no máximo 3 vezes) que dá pra ligar com /bot ia."));

            SonsLigados = Config.Bind("Sons", "ResmungoAoFalar", true,
                Tr.T("Toca um som (pasta 'sons' do lado da DLL) quando o bot fala."));
            SonsVolume = Config.Bind("Sons", "Volume", 0.8f,
                Tr.T("Volume do resmungo (0 a 1)."));
            // Called after SonsLigados and SonsVolume are bound, but before MusicaVolume.
            // MusicaVolume is still null at this point if Carregar reads it.
            SonsBot.Carregar(this);
            MusicaVolume = Config.Bind("Sons", "VolumeMusica", 0.6f,
                Tr.T("Volume das músicas do /bot toca musica (0 a 1). As músicas ficam na pasta 'musicas' do lado da DLL."));

            BaloesDosOutros = Config.Bind("Multiplayer", "BaloesDosOutrosBots", true,
                Tr.T("Mostra os balões de fala dos bots dos outros jogadores."));
            ResmungoDosOutros = Config.Bind("Multiplayer", "ResmungoDosOutrosBots", true,
                Tr.T("Toca o resmungo quando o bot de outro jogador fala."));
            MusicaDosOutros = Config.Bind("Multiplayer", "MusicaDosOutrosBots", true,
                Tr.T("Toca a música do /bot toca musica dos bots dos outros jogadores (precisa ter a mesma música na sua pasta 'musicas'; quem baixou o mod pelo Thunderstore já tem)."));

            // Uses Guid as the Harmony id, so UnpatchSelf in OnDestroy removes exactly the patches
            // registered here.
            _harmony = new Harmony(Guid);
            int aplicados = 0, falharam = 0;
            // Walks every type in this plugin's own assembly instead of calling PatchAll. That way
            // each patch class is applied and counted on its own.
            foreach (Type t in AccessTools.GetTypesFromAssembly(typeof(Plugin).Assembly))
            {
                // Only types that declare HarmonyPatch directly are processed, since the inherit
                // argument is false. Nested helper types without the attribute are skipped.
                if (t.GetCustomAttributes(typeof(HarmonyPatch), false).Length <= 0)
                    continue;
                // The try sits inside the loop, so one patch class that throws is logged and
                // counted, and the rest are still applied.
                try
                {
                    _harmony.CreateClassProcessor(t).Patch();
                    aplicados++;
                }
                catch (Exception e)
                {
                    falharam++;
                    // Logs only the exception message, together with the failing type's name.
                    Log.LogError("Patch " + t.Name + " falhou: " + e.Message);
                }
            }
            // Example: with ten patch classes where one throws, the summary reads "Patches
            // aplicados: 9, com falha: 1.".
            Log.LogInfo(string.Format("Patches aplicados: {0}, com falha: {1}.", aplicados, falharam));

            Log.LogInfo(Nome + " " + Versao + " carregado.");
        }

        /// <summary>O nome da língua que o jogo está usando, igual no nome da pasta de tradução
        /// (localization/<nome>/...): "English", "Portuguese_Brazil", "Spanish_Spain",
        /// "French_France", "Russian_Russia", "Swedish_Sweden", "Finnish_Finland"...</summary>
        private static string LinguaDoJogo()
        {
            // Localization may not exist yet, or may throw, while the game is loading. Any
            // exception is swallowed so the fallback below always runs.
            try
            {
                // The null-conditional operator gives null when Localization.instance is not set,
                // so no exception is thrown in that case.
                string s = Localization.instance?.GetSelectedLanguage();
                // A null or empty result is not returned. It falls through to the saved preference
                // instead.
                if (!string.IsNullOrEmpty(s))
                    return s;
            }
            catch { }
            // Reads the language saved in Unity's PlayerPrefs under "language". When nothing is
            // saved there, it falls back to "English".
            return PlayerPrefs.GetString("language", "English");
        }

        /// <summary>
        /// Created in Awake and used only by OnDestroy. It stays null if Awake never reaches the
        /// patching step.
        /// </summary>
        private Harmony _harmony;

        /// <summary>
        /// All per-frame bot behavior runs through BotManager.Tick from this one component, so it
        /// stops when the plugin object is disabled or destroyed.
        /// </summary>
        private void Update()
        {
            // Runs once per frame.
            BotManager.Tick();
        }

        private void OnDestroy()
        {
            // The null-conditional call covers the case where Awake failed before the Harmony
            // instance was created.
            _harmony?.UnpatchSelf();
        }
    }
}
