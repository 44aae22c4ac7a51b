/*
 * Translates the mod's fixed Portuguese texts into English or Spanish at display time, using a
 * static dictionary keyed by the exact Portuguese string. The language comes from the test
 * override Forcada when it is set; otherwise the NomeDaLinguaDoJogo delegate is asked for the
 * game's language name and De maps that name to Pt, Es or En by prefix. T reads that language on
 * every call, looks up the still-unformatted Portuguese template through Traduzir, and only then
 * fills the placeholders, falling back to Portuguese at each failure. Until another delegate is
 * assigned, the default one reports a Brazilian Portuguese name, so every text stays in
 * Portuguese. Sufixo gives the per-language suffix for the lines file, and Todas and TemTraducao
 * expose the same dictionary.
 */
using System;
using System.Collections.Generic;

namespace JarvisCompanion.Core
{
    /// <summary>
    /// Tradução do mod pra português, inglês e espanhol. O texto em português do código serve de chave:
    /// cada mensagem do bot é montada já em português dentro do código e o Tr.T(...) troca pra língua do
    /// jogo na hora de mostrar. O que não tem tradução aparece em português (falha segura).
    /// O idioma segue o idioma do jogo (Settings > Idioma): português fica como está, espanhol pega a
    /// tradução em espanhol e os demais idiomas ficam em inglês.
    /// </summary>
    public static class Tr
    {
        /// <summary>Idiomas que o mod usa (nos outros idiomas do jogo o mod mostra em inglês).</summary>
        public enum Lingua { Pt, En, Es }

        /// <summary>Só pros testes: força um idioma sem depender do jogo. Em produção fica null.</summary>
        public static Lingua? Forcada = null;

        /// <summary>Idioma que o nome da língua do jogo pede (o nome interno, tipo "English" ou "Spanish").</summary>
        public static Lingua De(string nomeDoJogo)
        {
            // Lowercasing with the invariant culture lets the prefix tests below use lowercase
            // literals only, so "Spanish", "SPANISH" and "spanish" are treated alike. A null name
            // becomes an empty string instead of throwing. An empty string matches none of the
            // prefixes and falls through to English.
            var n = (nomeDoJogo ?? "").ToLowerInvariant();
            // A prefix match rather than equality, so regional variants all count as Portuguese.
            // Examples are "Portuguese_Brazilian" (the default that NomeDaLinguaDoJogo returns),
            // "Portuguese_European" and a native "Português". Any name beginning with "portuguese"
            // also passes the "portugu" test, so the second test decides alone.
            if (n.StartsWith("portuguese") || n.StartsWith("portugu")) return Lingua.Pt;
            // Three spellings count as Spanish: the English name "spanish", the native "español"
            // with the tilde, and "espanol" without it. For example "Spanish" is lowercased to
            // "spanish" and returns Es, while "Spanish_Latin" also passes because only the start
            // of the name is compared. A name such as "French" or "German" reaches the final
            // return and gets English.
            if (n.StartsWith("spanish") || n.StartsWith("español") || n.StartsWith("espanol")) return Lingua.Es;
            // Inglês e qualquer outro idioma que o jogo suporte: inglês.
            return Lingua.En;
        }

        /// <summary>Idioma atual (o do jogo). Em qualquer idioma fora de português e espanhol, inglês;
        /// se não der pra ler o idioma do jogo, inglês também.</summary>
        public static Lingua Atual
        {
            // Nothing is cached here: the language is worked out again on every read. A language
            // change made in the game's settings therefore shows up on the next call to T, with no
            // reload of the mod.
            get
            {
                // The test override wins over the game. Because it is checked before the delegate
                // is called, tests never touch the game's settings, and the try below never runs
                // for them. Setting Forcada back to null returns control to the delegate.
                if (Forcada.HasValue) return Forcada.Value;
                // A bare catch covers every failure of the lookup, including an exception thrown
                // inside the delegate and a NullReferenceException if NomeDaLinguaDoJogo has been
                // set to null. All of these give English, the same result as an unrecognised
                // language name. As a result, reading Atual never throws.
                try { return De(NomeDaLinguaDoJogo()); } catch { return Lingua.En; }
            }
        }

        /// <summary>Sufixo do arquivo de falas conforme o idioma: português não usa sufixo.</summary>
        public static string Sufixo(Lingua l)
        {
            // Only En and Pt have their own case. Spanish, and any other value cast into the enum,
            // lands in the default branch and gets ".es". The dictionary's own description texts
            // name the lines file as JarvisCompanion.falas.txt, falas.en.txt and falas.es.txt,
            // which matches these three results.
            switch (l)
            {
                // English uses ".en", the form shown by the English text that names
                // JarvisCompanion.falas.en.txt.
                case Lingua.En: return ".en";
                // Portuguese returns an empty string rather than null, so concatenating the suffix
                // onto a base name leaves that name unchanged. The result is the plain falas.txt
                // that the Portuguese description refers to.
                case Lingua.Pt: return "";
                // Spanish falls in here, together with any enum value outside the three declared
                // ones.
                default: return ".es";
            }
        }

        /// <summary>Traduz uma mensagem fixa (em português) pro idioma atual. Sem argumentos, retorna o texto
        /// literal traduzido. Com argumentos, formata os placeholders {0}, {1}... do texto traduzido. Se o
        /// texto não tem tradução, retorna o original (já com os argumentos aplicados).</summary>
        public static string T(string pt, params object[] args)
        {
            // Atual is read once, so the lookup and the formatting below both use the same
            // language even if the game setting changes meanwhile. The dictionary keys hold the
            // raw templates with their placeholders, for example "  Árvores derrubadas: {0}". For
            // that reason the lookup must happen before string.Format: a key with the number
            // already filled in, such as "  Árvores derrubadas: 12", exists nowhere in the
            // dictionary and would come back untranslated.
            var traduzido = Traduzir(pt, Atual);
            // With no arguments the translated text is returned without going through
            // string.Format. Braces in it are therefore never interpreted, and a template like
            // "Comi {0}." comes back with "{0}" still in it. A null args array happens only when a
            // caller passes an explicit null; it is treated the same as no arguments.
            if (args == null || args.Length == 0) return traduzido;
            // Formatting uses the current culture, and format items such as {0:0} round the
            // number. Example: T("Seu bot tá esperando onde ficou, a {0:0} m daqui. Volta lá pra
            // buscar ele.", 42.7) in English yields "Your bot is waiting where you left him, 43 m
            // from here. Go back to get him." If the translated template holds a placeholder that
            // the arguments cannot fill, the FormatException from it makes the method format the
            // Portuguese template with the same arguments instead.
            try { return string.Format(traduzido, args); }
            catch (FormatException) { return string.Format(pt, args); }
        }

        /// <summary>Tradução direta de um texto fixo (dicionário interno), pra um idioma. Se não tem, retorna o português.</summary>
        public static string Traduzir(string pt, Lingua l)
        {
            // Portuguese returns at once without touching the dictionary, because the key already
            // is the Portuguese text. The null test has to come before TryGetValue, since a
            // Dictionary throws ArgumentNullException on a null key. With it in place, a null text
            // simply comes back as null for every language.
            if (pt == null || l == Lingua.Pt) return pt;
            // The dictionary is built with the default string comparer, so a key matches only on
            // exact, case-sensitive, character-for-character equality. Leading spaces, trailing
            // spaces, "\n", color tags and accents must all agree. For example "  Árvores
            // derrubadas: {0}" with two leading spaces is found, but the same text with one space
            // or without the accent is not, and it falls back to Portuguese.
            if (s_textos.TryGetValue(pt, out var traducoes))
            {
                // Slot 0 holds English and slot 1 holds Spanish. Since Pt has already returned,
                // every value other than En reads slot 1, so each entry needs at least two
                // elements. Example: Traduzir("caçar", Lingua.En) reads "hunt", and
                // Traduzir("caçar", Lingua.Es) reads "cazar".
                var traduzido = l == Lingua.En ? traducoes[0] : traducoes[1];
                // An empty or null slot counts as missing and drops through to the Portuguese
                // text. A translation left blank therefore shows the original instead of an empty
                // message. A Spanish slot that repeats the Portuguese text, as "Bot de {1}" does,
                // is not empty and is returned as is.
                if (!string.IsNullOrEmpty(traduzido)) return traduzido;
            }
            // Reached when the key is absent or the chosen slot is empty. The caller gets back the
            // same Portuguese string it passed in, so T can still format it with its placeholders.
            return pt;
        }

        /// <summary>Tem tradução desse texto no dicionário?</summary>
        public static bool TemTraducao(string pt) => s_textos.ContainsKey(pt);

        /// <summary>Todas as traduções do dicionário interno (pra auditoria do /tradutor): o texto em português
        /// e as versões em [0]=inglês, [1]=espanhol.</summary>
        public static IEnumerable<KeyValuePair<string, string[]>> Todas => s_textos;

        /// <summary>Pergunta o nome da língua do jogo agora. O plugin troca isso pela leitura real do Settings.</summary>
        public static Func<string> NomeDaLinguaDoJogo = () => "Portuguese_Brazilian";

        // Dicionário: português => { inglês, espanhol }. Textos fixos do código. Variáveis: {0}, {1}... como
        // no português.
        private static readonly Dictionary<string, string[]> s_textos = new Dictionary<string, string[]>
        {
            // --- Tooltip do bot e diálogos ---
            ["Equipamento"] = new[] { "Equipment", "Equipo" },
            ["{0}\n[<color=yellow><b>$KEY_Use</b></color>] Segure pra reviver"] = new[] { "{0}\n[<color=yellow><b>$KEY_Use</b></color>] Hold to revive", "{0}\n[<color=yellow><b>$KEY_Use</b></color>] Mantén para revivir" },
            ["\n[<color=yellow><b>$KEY_Use</b></color>] Abrir mochila"] = new[] { "\n[<color=yellow><b>$KEY_Use</b></color>] Open backpack", "\n[<color=yellow><b>$KEY_Use</b></color>] Abrir mochila" },
            ["{0}\n<color=#aaaaaa>Bot de {1}</color>"] = new[] { "{0}\n<color=#aaaaaa>{1}'s bot</color>", "{0}\n<color=#aaaaaa>Bot de {1}</color>" },
            ["Esse é o bot de {0}."] = new[] { "This is {0}'s bot.", "Este es el bot de {0}." },
            ["Espera um pouco, o bot ainda tá carregando."] = new[] { "Wait a moment, the bot is still loading.", "Espera un poco, el bot todavía está cargando." },
            ["Mochila do bot"] = new[] { "Bot backpack", "Mochila del bot" },
            ["Beleza, parei."] = new[] { "Okay, I stopped.", "Vale, paré." },
            ["Bot parou de trabalhar."] = new[] { "The bot stopped working.", "El bot dejó de trabajar." },
            ["Ele não está trabalhando."] = new[] { "He isn't working.", "No está trabajando." },
            ["Mas eu nem tô trabalhando!"] = new[] { "But I'm not even working!", "¡Pero si ni estoy trabajando!" },
            ["Seu bot não está aqui perto."] = new[] { "Your bot isn't nearby.", "Tu bot no está cerca." },

            // --- Relatório de status ---
            ["Status do bot:"] = new[] { "Bot status:", "Estado del bot:" },
            ["  Bichos derrotados: {0} (chefes: {1})"] = new[] { "  Creatures defeated: {0} (bosses: {1})", "  Criaturas derrotadas: {0} (jefes: {1})" },
            ["  Árvores derrubadas: {0}"] = new[] { "  Trees chopped down: {0}", "  Árboles talados: {0}" },
            ["  Pedras e minérios quebrados: {0}"] = new[] { "  Rocks and ores broken: {0}", "  Rocas y minerales rotos: {0}" },
            ["  Coisas pegas do chão: {0}"] = new[] { "  Items picked up: {0}", "  Cosas recogidas del suelo: {0}" },
            ["  Vezes que caiu: {0}"] = new[] { "  Times knocked down: {0}", "  Veces que cayó: {0}" },
            ["  Dias com você: {0}"] = new[] { "  Days with you: {0}", "  Días contigo: {0}" },
            ["  Comida favorita: {0}"] = new[] { "  Favorite food: {0}", "  Comida favorita: {0}" },
            ["  (habilidades: /bot habilidades)"] = new[] { "  (skills: /bot skills)", "  (habilidades: /bot skills)" },
            ["Já derrubei {0} bichos e {1} árvores!"] = new[] { "I've already taken down {0} creatures and {1} trees!", "¡Ya derribé {0} criaturas y {1} árboles!" },

            // --- Diário ---
            ["{0}: {1} bichos, {2} árvores, {3} pedras/minérios, "] = new[] { "{0}: {1} creatures, {2} trees, {3} rocks/ores, ", "{0}: {1} criaturas, {2} árboles, {3} rocas/minerales, " },
            ["{0} coisas pegas, caiu {1} vez(es)"] = new[] { "{0} items picked up, knocked down {1} time(s)", "{0} cosas recogidas, cayó {1} vez/veces" },
            ["Diário do bot (dia {0}):"] = new[] { "Bot journal (day {0}):", "Diario del bot (día {0}):" },
            ["Hoje"] = new[] { "Today", "Hoy" },
            ["Ontem"] = new[] { "Yesterday", "Ayer" },
            ["Hoje foi tranquilo. Nada pra contar ainda!"] = new[] { "Quiet day so far. Nothing to tell yet!", "Hoy estuvo tranquilo. ¡Nada que contar todavía!" },
            ["Hoje: {0} bichos, {1} árvores e {2} pedras. Dia bom!"] = new[] { "Today: {0} creatures, {1} trees and {2} rocks. Good day!", "Hoy: {0} criaturas, {1} árboles y {2} rocas. ¡Buen día!" },
            ["O bot vai posar do seu lado uns segundos. Tira o print!"] = new[] { "The bot will pose next to you for a few seconds. Take the screenshot!", "El bot va a posar a tu lado unos segundos. ¡Saca la captura!" },
            ["O bot vai ficar colado em você (bom pra caverna e cripta). /bot normal volta."] = new[] { "The bot will stay right next to you (good for caves and crypts). /bot normal goes back.", "El bot se quedará pegado a ti (bueno para cuevas y criptas). /bot normal vuelve." },
            ["O bot vai ficar uns 8 m atrás (não entra na frente do arco). /bot normal volta."] = new[] { "The bot will stay about 8 m behind (out of your bow's way). /bot normal goes back.", "El bot se quedará unos 8 m atrás (no se mete delante del arco). /bot normal vuelve." },
            ["O bot voltou pra distância normal."] = new[] { "The bot is back to normal distance.", "El bot volvió a la distancia normal." },
            ["Treino encerrado."] = new[] { "Training over.", "Entrenamiento terminado." },
            ["Treino! Luta de mentira, ninguém perde vida. Primeiro a acertar {0} golpes ganha. /bot treinar de novo para."] = new[] { "Training! Practice fight, nobody loses health. First to land {0} hits wins. /bot train again stops it.", "¡Entrenamiento! Pelea de práctica, nadie pierde vida. El primero en acertar {0} golpes gana. /bot train otra vez para." },
            ["O bot soltou a carroça."] = new[] { "The bot let go of the cart.", "El bot soltó el carro." },
            ["O bot vai engatar a carroça mais perto. /bot solta (ou /bot carroca de novo) solta."] = new[] { "The bot will hitch the nearest cart. /bot release (or /bot cart again) lets go.", "El bot va a enganchar el carro más cercano. /bot release (o /bot cart otra vez) lo suelta." },

            // --- Help de comandos ---
            ["<color=yellow>==== Comandos do bot ====</color>"] = new[] { "<color=yellow>==== Bot commands ====</color>", "<color=yellow>==== Comandos del bot ====</color>" },
            ["<color=orange>Básico</color>"] = new[] { "<color=orange>Basics</color>", "<color=orange>Básico</color>" },
            ["  /bot — chama o bot (ele aparece do seu lado)"] = new[] { "  /bot — calls the bot (he shows up next to you)", "  /bot — llama al bot (aparece a tu lado)" },
            ["  /bot seguir · /bot ficar · /bot casa (cuida da base)"] = new[] { "  /bot follow · /bot stay · /bot home (guards the base)", "  /bot follow (seguir) · /bot stay (quedarse) · /bot home (cuida la base)" },
            ["  /bot perto · /bot longe · /bot normal — distância de seguir"] = new[] { "  /bot close · /bot far · /bot normal — follow distance", "  /bot close · /bot far · /bot normal — distancia al seguir" },
            ["  /bot barco · /bot sair — sobe e desce do barco"] = new[] { "  /bot boat · /bot leave — gets on and off the boat", "  /bot boat · /bot leave — sube y baja del barco" },
            ["  Tecla {0} — roda de comandos   ·   E no bot — mochila e equipamento"] = new[] { "  Key {0} — command wheel   ·   E on the bot — backpack and equipment", "  Tecla {0} — rueda de comandos   ·   E en el bot — mochila y equipo" },
            ["<color=orange>Luta</color>"] = new[] { "<color=orange>Combat</color>", "<color=orange>Combate</color>" },
            ["  /bot modo tranquilo | proteger | caçar"] = new[] { "  /bot mode calm | protect | hunt", "  /bot mode calm (tranquilo) | protect (proteger) | hunt (cazar)" },
            ["  /bot estilo agressivo | equilibrado | defensivo"] = new[] { "  /bot style aggressive | balanced | defensive", "  /bot style aggressive (agresivo) | balanced (equilibrado) | defensive (defensivo)" },
            ["  /bot habilidades · /bot treinar (luta de mentira, até 10 pontos)"] = new[] { "  /bot skills · /bot train (practice fight, first to 10 points)", "  /bot skills · /bot train (pelea de práctica, hasta 10 puntos)" },
            ["<color=orange>Trabalho</color>"] = new[] { "<color=orange>Work</color>", "<color=orange>Trabajo</color>" },
            ["  Tecla {0} olhando pra árvore/pedra/minério — corta ou minera ({1} no nada ou /bot para: para)"] = new[] { "  Key {0} looking at a tree/rock/ore — chops or mines ({1} at nothing or /bot stop: stops)", "  Tecla {0} mirando un árbol/roca/mineral — tala o mina ({1} a la nada o /bot stop: para)" },
            ["  /bot coletar — liga/desliga pegar coisas do chão"] = new[] { "  /bot collect — turns picking up items on/off", "  /bot collect — activa/desactiva recoger cosas del suelo" },
            ["  /bot bau (olhando pro baú) — marca/desmarca baú dele · /bot guardar — guarda a mochila"] = new[] { "  /bot chest (looking at a chest) — marks/unmarks his chest · /bot store — stores the backpack", "  /bot chest (mirando un cofre) — marca/desmarca su cofre · /bot store — guarda la mochila" },
            ["  /bot consertar — conserta tudo na bancada/forja"] = new[] { "  /bot repair — repairs everything at the workbench/forge", "  /bot repair — repara todo en la mesa de trabajo/forja" },
            ["  /bot carroca — engata/solta a carroça · /bot solta"] = new[] { "  /bot cart — hitches/releases the cart · /bot release", "  /bot cart — engancha/suelta el carro · /bot release" },
            ["<color=orange>Diversão</color>"] = new[] { "<color=orange>Fun</color>", "<color=orange>Diversión</color>" },
            ["  /bot toca musica · /bot proxima · /bot para musica"] = new[] { "  /bot play music · /bot next · /bot stop music", "  /bot play music · /bot next · /bot stop music" },
            ["  /bot pose — pose pra print · /bot status · /bot diario"] = new[] { "  /bot pose — pose for a screenshot · /bot status · /bot journal", "  /bot pose — pose para captura · /bot status · /bot journal" },

            // --- Respostas de comando (com args) ---
            ["Você precisa estar dentro do jogo."] = new[] { "You need to be in the game.", "Tienes que estar dentro del juego." },
            ["Modo do bot: {0}. Opções: tranquilo (só revida), proteger (monstros até 10 m de você), caçar (até 30 m, bichos também)."] = new[] { "Bot mode: {0}. Options: calm (only fights back), protect (monsters within 10 m of you), hunt (up to 30 m, animals too).", "Modo del bot: {0}. Opciones: calm (solo responde), protect (monstruos a 10 m de ti), hunt (hasta 30 m, animales también)." },
            ["Não conheço o modo \"{0}\". Use: tranquilo, proteger ou caçar."] = new[] { "Unknown mode \"{0}\". Use: calm, protect or hunt.", "No conozco el modo \"{0}\". Usa: calm, protect o hunt." },
            ["Modo do bot: {0}."] = new[] { "Bot mode: {0}.", "Modo del bot: {0}." },
            ["Beleza, fico na minha. Só revido."] = new[] { "Okay, I'll keep to myself. I only fight back.", "Vale, me quedo tranquilo. Solo respondo." },
            ["Bora caçar!"] = new[] { "Let's hunt!", "¡A cazar!" },
            ["Tô de olho em você. Ninguém chega perto."] = new[] { "I've got your back. Nobody gets close.", "Te cubro. Nadie se acerca." },
            ["Estilo do bot: {0}. Opções: agressivo (bate mais), equilibrado (ataca e defende), defensivo (defende e contra-ataca)."] = new[] { "Bot style: {0}. Options: aggressive (hits more), balanced (attacks and blocks), defensive (blocks and counters).", "Estilo del bot: {0}. Opciones: aggressive (pega más), balanced (ataca y defiende), defensive (defiende y contraataca)." },
            ["Não conheço o estilo \"{0}\". Use: agressivo, equilibrado ou defensivo."] = new[] { "Unknown style \"{0}\". Use: aggressive, balanced or defensive.", "No conozco el estilo \"{0}\". Usa: aggressive, balanced o defensive." },
            ["Estilo do bot: {0}."] = new[] { "Bot style: {0}.", "Estilo del bot: {0}." },
            ["Pra cima deles!"] = new[] { "Let's get them!", "¡A por ellos!" },
            ["Escudo na frente. Espero e revido."] = new[] { "Shield up. I wait and strike back.", "Escudo al frente. Espero y respondo." },
            ["Defendo e ataco na hora certa."] = new[] { "I block and attack at the right time.", "Defiendo y ataco en el momento justo." },

            // Palavras do comando que o jogador digita (aceitas em qualquer idioma, lowercase)
            ["tranquilo"] = new[] { "calm", "tranquilo" },
            ["proteger"] = new[] { "protect", "proteger" },
            ["caçar"] = new[] { "hunt", "cazar" },
            ["agressivo"] = new[] { "aggressive", "agresivo" },
            ["equilibrado"] = new[] { "balanced", "equilibrado" },
            ["defensivo"] = new[] { "defensive", "defensivo" },

            // --- Habilidades ---
            ["  {0}: {1:0} ({2:0}% pro próximo)"] = new[] { "  {0}: {1:0} ({2:0}% to next)", "  {0}: {1:0} ({2:0}% para el siguiente)" },
            ["O bot ainda não tem habilidade nenhuma. Ela sobe lutando e defendendo, igual a sua."] = new[] { "The bot has no skills yet. They go up by fighting and blocking, just like yours.", "El bot todavía no tiene ninguna habilidad. Suben peleando y defendiendo, igual que las tuyas." },
            ["Habilidades do bot:"] = new[] { "Bot skills:", "Habilidades del bot:" },

            // --- Seguir/ficar/casa ---
            ["Beleza, fico aqui, {0}."] = new[] { "Okay, I'll stay here, {0}.", "Vale, me quedo aquí, {0}." },
            ["Bot ficando aqui. Use /bot seguir pra ele voltar a te acompanhar."] = new[] { "The bot is staying here. Use /bot follow to have him come with you again.", "El bot se queda aquí. Usa /bot follow para que vuelva a acompañarte." },
            ["Bot tocando música. /bot proxima pula, /bot para musica para."] = new[] { "The bot is playing music. /bot next skips, /bot stop music stops.", "El bot está tocando música. /bot next salta, /bot stop music para." },
            ["Tá bom, parei."] = new[] { "Alright, I stopped.", "Está bien, paré." },
            ["Música parada."] = new[] { "Music stopped.", "Música detenida." },
            ["Ele não estava tocando nada."] = new[] { "He wasn't playing anything.", "No estaba tocando nada." },

            // --- Barco ---
            ["Bot subindo no barco. /bot sair faz ele descer (e ele desce junto quando você desembarca)."] = new[] { "The bot is boarding. /bot leave makes him get off (and he gets off with you when you leave the boat).", "El bot sube al barco. /bot leave lo hace bajar (y baja contigo cuando desembarcas)." },
            ["Bot descendo do barco."] = new[] { "The bot is getting off the boat.", "El bot baja del barco." },
            ["Ele não está no barco."] = new[] { "He isn't on the boat.", "No está en el barco." },

            // --- Coletar ---
            ["Coleta ligada: o bot pega o que estiver no chão perto dele (sem passar do peso). /bot coletar desliga."] = new[] { "Collecting on: the bot picks up items on the ground near him (without going over his weight). /bot collect turns it off.", "Recolección activada: el bot recoge lo que haya en el suelo cerca de él (sin pasarse de peso). /bot collect la desactiva." },
            ["Coleta desligada: o bot não pega mais nada do chão. /bot coletar liga de novo."] = new[] { "Collecting off: the bot won't pick anything up. /bot collect turns it back on.", "Recolección desactivada: el bot ya no recoge nada del suelo. /bot collect la activa otra vez." },
            ["Deixa que eu pego as coisas!"] = new[] { "Leave the looting to me!", "¡Deja que yo recojo las cosas!" },
            ["Beleza, não pego mais nada do chão."] = new[] { "Okay, I won't pick anything up anymore.", "Vale, ya no recojo nada del suelo." },

            // --- Bau ---
            ["Não deu pra saber qual mundo é este."] = new[] { "Couldn't tell which world this is.", "No se pudo saber qué mundo es este." },
            ["Olha pra um baú (a mira em cima dele) e usa /bot bau. Barco, carroça e lápide não valem."] = new[] { "Look at a chest (crosshair on it) and use /bot chest. Boats, carts and tombstones don't count.", "Mira un cofre (con la mira encima) y usa /bot chest. Barcos, carros y lápidas no valen." },
            ["Esse baú não é seu (é privado ou está protegido)."] = new[] { "That chest isn't yours (it's private or protected).", "Ese cofre no es tuyo (es privado o está protegido)." },
            ["Baú marcado pro bot ({0} neste mundo). /bot guardar manda ele guardar a mochila nos baús dele."] = new[] { "Chest marked for the bot ({0} in this world). /bot store sends him to store his backpack in his chests.", "Cofre marcado para el bot ({0} en este mundo). /bot store lo manda a guardar la mochila en sus cofres." },
            ["Baú desmarcado ({0} baú(s) do bot neste mundo)."] = new[] { "Chest unmarked ({0} bot chest(s) in this world).", "Cofre desmarcado ({0} cofre(s) del bot en este mundo)." },
            ["Esse baú é meu agora!"] = new[] { "This chest is mine now!", "¡Este cofre ahora es mío!" },
            ["Beleza, esse não é mais meu."] = new[] { "Okay, that one isn't mine anymore.", "Vale, ese ya no es mío." },

            // --- Guardar ---
            ["O bot ainda não tem baú neste mundo. Olha pra um baú e usa /bot bau."] = new[] { "The bot has no chest in this world yet. Look at a chest and use /bot chest.", "El bot todavía no tiene cofre en este mundo. Mira un cofre y usa /bot chest." },
            ["O bot não está pronto."] = new[] { "The bot isn't ready.", "El bot no está listo." },
            ["Bot indo guardar a mochila nos baús dele (o que está no painel ele não guarda)."] = new[] { "The bot is going to store his backpack in his chests (he keeps what's in his equipment panel).", "El bot va a guardar la mochila en sus cofres (lo del panel de equipo no lo guarda)." },
            ["Você ainda não tem bot. Use /bot primeiro."] = new[] { "You don't have a bot yet. Use /bot first.", "Todavía no tienes bot. Usa /bot primero." },
            ["Seu bot não está pronto."] = new[] { "Your bot isn't ready.", "Tu bot no está listo." },

            // --- Consertar ---
            ["Bot indo consertar as coisas dele na bancada/forja mais perto."] = new[] { "The bot is going to repair his gear at the nearest workbench/forge.", "El bot va a reparar sus cosas en la mesa de trabajo/forja más cercana." },

            // --- Trabalhar ---
            ["Olha pra uma árvore, tronco, pedra ou minério e aperta a tecla de novo."] = new[] { "Look at a tree, log, rock or ore and press the key again.", "Mira un árbol, tronco, roca o mineral y pulsa la tecla otra vez." },
            ["Isso tá longe demais do seu bot."] = new[] { "That's too far from your bot.", "Eso está demasiado lejos de tu bot." },

            // --- Casa ---
            ["Não tem bancada perto (até 20 m). Fica perto da bancada da sua base e usa /bot casa."] = new[] { "No workbench nearby (within 20 m). Stand near your base's workbench and use /bot home.", "No hay mesa de trabajo cerca (hasta 20 m). Ponte cerca de la mesa de tu base y usa /bot home." },
            ["Cadê a bancada? Preciso de uma pra saber onde é a casa."] = new[] { "Where's the workbench? I need one to know where home is.", "¿Dónde está la mesa de trabajo? Necesito una para saber dónde es la casa." },
            ["Beleza, {0}! Fico cuidando da casa."] = new[] { "Okay, {0}! I'll guard the house.", "¡Vale, {0}! Me quedo cuidando la casa." },
            ["Casa marcada nesta bancada (só neste mundo). Ele fica por aqui. /bot seguir faz ele voltar a te acompanhar."] = new[] { "Home set at this workbench (this world only). He'll stay around here. /bot follow makes him come with you again.", "Casa marcada en esta mesa de trabajo (solo en este mundo). Se queda por aquí. /bot follow hace que vuelva a acompañarte." },
            ["Bora, {0}!"] = new[] { "Let's go, {0}!", "¡Vamos, {0}!" },
            ["Já tô te seguindo, {0}!"] = new[] { "I'm already following you, {0}!", "¡Ya te estoy siguiendo, {0}!" },
            ["Seu bot tá esperando onde ficou, a {0:0} m daqui. Volta lá pra buscar ele."] = new[] { "Your bot is waiting where you left him, {0:0} m from here. Go back to get him.", "Tu bot está esperando donde se quedó, a {0:0} m de aquí. Vuelve a buscarlo." },

            // --- Portal ---
            ["Vou guardar tuas coisas, {0}! Volta aqui."] = new[] { "I'll guard your stuff, {0}! Come back here.", "¡Voy a cuidar tus cosas, {0}! Vuelve aquí." },
            ["Tá aí tuas coisas, {0}! Bora."] = new[] { "There's your stuff, {0}! Let's go.", "¡Ahí están tus cosas, {0}! Vamos." },
            ["Tô com metal, não passo no portal! Volta pra me buscar, {0}."] = new[] { "I'm carrying metal, I can't go through the portal! Come back for me, {0}.", "¡Llevo metal, no paso por el portal! Vuelve a buscarme, {0}." },
            ["Você precisa estar dentro do jogo pra chamar o bot."] = new[] { "You need to be in the game to call the bot.", "Tienes que estar dentro del juego para llamar al bot." },
            ["Tô cuidando da casa, {0}! Usa /bot seguir pra eu ir contigo."] = new[] { "I'm guarding the house, {0}! Use /bot follow and I'll come with you.", "¡Estoy cuidando la casa, {0}! Usa /bot follow para que vaya contigo." },
            ["Seu bot tá cuidando da casa, a {0:0} m daqui. Use /bot seguir pra ele voltar a te acompanhar."] = new[] { "Your bot is guarding the house, {0:0} m from here. Use /bot follow to have him come with you again.", "Tu bot está cuidando la casa, a {0:0} m de aquí. Usa /bot follow para que vuelva a acompañarte." },

            // --- Falas espontâneas ---
            ["Já tô aqui, {0}!"] = new[] { "I'm right here, {0}!", "¡Ya estoy aquí, {0}!" },
            ["Tô indo, {0}!"] = new[] { "On my way, {0}!", "¡Ya voy, {0}!" },
            ["Seu bot subiu {0}: {1:0}"] = new[] { "Your bot leveled up {0}: {1:0}", "Tu bot subió {0}: {1:0}" },
            ["Não aguento mais andar, {0}! Tira peso de mim."] = new[] { "I can't walk anymore, {0}! Take some weight off me.", "¡Ya no puedo caminar, {0}! Quítame peso." },
            ["Tô pesado, {0}!"] = new[] { "I'm heavy, {0}!", "¡Voy muy cargado, {0}!" },
            ["Tô cheio, {0}!"] = new[] { "I'm full, {0}!", "¡Estoy lleno, {0}!" },
            ["Comi {0}."] = new[] { "I ate {0}.", "Comí {0}." },
            ["Tô com fome, {0}!"] = new[] { "I'm hungry, {0}!", "¡Tengo hambre, {0}!" },
            ["{0}, acabou a comida do meu painel."] = new[] { "{0}, the food in my panel ran out.", "{0}, se acabó la comida de mi panel." },
            ["Meu item {0} quebrou!"] = new[] { "My {0} broke!", "¡Mi {0} se rompió!" },
            ["Meu item {0} tá com {1}%."] = new[] { "My {0} is at {1}%.", "Mi {0} está al {1}%." },
            ["Posso consertar minhas coisas, {0}? Manda /bot consertar."] = new[] { "Can I repair my gear, {0}? Send /bot repair.", "¿Puedo reparar mis cosas, {0}? Manda /bot repair." },
            ["Tô na metade da comida {0}, depois me dá mais!"] = new[] { "I'm halfway through my {0}, give me more later!", "Voy por la mitad de mi {0}, ¡después dame más!" },
            ["Já vai acabar minha comida {0}, tem mais aí?"] = new[] { "My {0} is almost gone, got any more?", "Ya se me acaba la {0}, ¿tienes más?" },
            ["Minha comida {0} acabou!"] = new[] { "My {0} ran out!", "¡Se me acabó la {0}!" },
            ["Tomei {0}."] = new[] { "I drank {0}.", "Tomé {0}." },

            // --- Placa de status por cima do bot ---
            ["Vida {0:0}/{1:0}"] = new[] { "Health {0:0}/{1:0}", "Vida {0:0}/{1:0}" },
            ["Stamina {0:0}/{1:0}"] = new[] { "Stamina {0:0}/{1:0}", "Aguante {0:0}/{1:0}" },
            ["CAÍDO  levanta em {0}"] = new[] { "DOWN  gets up in {0}", "CAÍDO  se levanta en {0}" },
            ["Luta: {0} / {1}"] = new[] { "Combat: {0} / {1}", "Combate: {0} / {1}" },
            ["Sem comida"] = new[] { "No food", "Sin comida" },

            // --- Caindo e levantando ---
            ["Caí! Me ajuda, {0}!"] = new[] { "I'm down! Help me, {0}!", "¡Caí! ¡Ayúdame, {0}!" },
            ["Valeu, {0}!"] = new[] { "Thanks, {0}!", "¡Gracias, {0}!" },
            ["Levantei."] = new[] { "I'm back up.", "Me levanté." },
            ["Acabaram minhas flechas!"] = new[] { "I'm out of arrows!", "¡Se me acabaron las flechas!" },

            // --- Carroça ---
            ["Não vejo carroça aqui perto."] = new[] { "I don't see a cart nearby.", "No veo ningún carro cerca." },
            ["Nenhuma carroça perto (até 25 m)."] = new[] { "No cart nearby (within 25 m).", "Ningún carro cerca (hasta 25 m)." },
            ["Essa carroça já tá engatada em alguém."] = new[] { "That cart is already hitched to someone.", "Ese carro ya está enganchado a alguien." },
            ["A carroça já está sendo puxada."] = new[] { "Someone is already pulling the cart.", "El carro ya lo está tirando alguien." },
            ["Deixa que eu puxo!"] = new[] { "I'll pull it!", "¡Deja que yo tiro!" },
            ["Soltei a carroça."] = new[] { "I let go of the cart.", "Solté el carro." },
            ["Ih, soltou a carroça!"] = new[] { "Oops, the cart came loose!", "¡Uy, se soltó el carro!" },
            ["Não consegui engatar a carroça."] = new[] { "I couldn't hitch the cart.", "No pude enganchar el carro." },
            ["Engatei! Pode ir que eu levo."] = new[] { "Hitched! Go ahead, I'll bring it.", "¡Enganchado! Ve tranquilo que yo lo llevo." },

            // --- Guardar nos baús ---
            ["Tô cheio! Não cabe mais nada comigo."] = new[] { "I'm full! Nothing else fits.", "¡Estoy lleno! No me cabe nada más." },
            ["Não tenho nada pra guardar."] = new[] { "I have nothing to store.", "No tengo nada que guardar." },
            ["A mochila do bot está vazia (o que está no painel ele não guarda)."] = new[] { "The bot's backpack is empty (he keeps what's in his equipment panel).", "La mochila del bot está vacía (lo del panel de equipo no lo guarda)." },
            ["Não vejo baú meu aqui perto."] = new[] { "I don't see any of my chests nearby.", "No veo ningún cofre mío cerca." },
            ["Nenhum baú do bot perto (até {0:0} m dele). Chega perto da base."] = new[] { "No bot chest nearby (within {0:0} m of him). Get closer to the base.", "Ningún cofre del bot cerca (hasta {0:0} m de él). Acércate a la base." },
            ["Vou guardar as coisas no baú!"] = new[] { "I'll put the stuff in the chest!", "¡Voy a guardar las cosas en el cofre!" },
            ["Guardei tudo no baú!"] = new[] { "Everything's in the chest!", "¡Guardé todo en el cofre!" },
            ["Não consegui chegar no baú."] = new[] { "I couldn't reach the chest.", "No pude llegar al cofre." },
            ["Guardei o que deu, os baús encheram!"] = new[] { "I stored what I could, the chests are full!", "¡Guardé lo que pude, los cofres se llenaron!" },
            ["Os baús estão cheios!"] = new[] { "The chests are full!", "¡Los cofres están llenos!" },

            // --- Consertar na bancada/forja ---
            ["No barco ele não sai pra consertar. /bot sair primeiro."] = new[] { "He won't leave the boat to repair. /bot leave first.", "En el barco no sale a reparar. /bot leave primero." },
            ["Tá tudo inteiro, não precisa consertar!"] = new[] { "Everything's in one piece, no repairs needed!", "¡Todo está entero, no hace falta reparar!" },
            ["Nada do bot precisa de conserto."] = new[] { "None of the bot's gear needs repair.", "Nada del bot necesita reparación." },
            ["Não achei bancada nem forja perto que conserte minhas coisas."] = new[] { "I couldn't find a workbench or forge nearby that can repair my gear.", "No encontré mesa de trabajo ni forja cerca que repare mis cosas." },
            [" (precisa estar a até 100 m, com o nível certo)"] = new[] { " (it must be within 100 m, with the right level)", " (tiene que estar a 100 m como máximo, con el nivel correcto)" },
            ["Já volto, vou consertar minhas coisas!"] = new[] { "Be right back, going to repair my gear!", "¡Ya vuelvo, voy a reparar mis cosas!" },
            ["Não consegui chegar na bancada pra consertar."] = new[] { "I couldn't reach the workbench to repair.", "No pude llegar a la mesa de trabajo para reparar." },
            ["Consertei o que deu! Pra {0} não achei a estação certa perto."] = new[] { "I repaired what I could! For {0} I couldn't find the right station nearby.", "¡Reparé lo que pude! Para {0} no encontré la estación correcta cerca." },
            ["Tudo consertado!"] = new[] { "All repaired!", "¡Todo reparado!" },

            // --- Tem quebrado, falta, cozinha ---
            ["No barco ele não sai pra trabalhar. /bot sair primeiro."] = new[] { "He won't leave the boat to work. /bot leave first.", "En el barco no sale a trabajar. /bot leave primero." },
            ["Seu bot está caído."] = new[] { "Your bot is down.", "Tu bot está caído." },
            ["Isso aí eu não consigo quebrar."] = new[] { "I can't break that.", "Eso no lo puedo romper." },
            ["Isso o bot não consegue quebrar."] = new[] { "The bot can't break that.", "El bot no puede romper eso." },
            ["Meu machado é fraco pra isso!"] = new[] { "My axe is too weak for that!", "¡Mi hacha es demasiado débil para eso!" },
            ["Não tenho machado!"] = new[] { "I don't have an axe!", "¡No tengo hacha!" },
            ["Minha picareta é fraca pra isso!"] = new[] { "My pickaxe is too weak for that!", "¡Mi pico es demasiado débil para eso!" },
            ["Não tenho picareta!"] = new[] { "I don't have a pickaxe!", "¡No tengo pico!" },
            ["Não consegui pegar a ferramenta da mochila dele."] = new[] { "Couldn't take the tool out of his backpack.", "No pude sacar la herramienta de su mochila." },
            ["Deixa comigo, vou cortar!"] = new[] { "Leave it to me, I'll chop it!", "¡Déjamelo a mí, voy a talar!" },
            ["Deixa comigo, vou minerar!"] = new[] { "Leave it to me, I'll mine it!", "¡Déjamelo a mí, voy a minar!" },
            ["Meu machado quebrou!"] = new[] { "My axe broke!", "¡Se me rompió el hacha!" },
            ["Minha picareta quebrou!"] = new[] { "My pickaxe broke!", "¡Se me rompió el pico!" },
            ["Cansei, vou parar por aqui."] = new[] { "I'm tired, I'll stop here.", "Me cansé, voy a parar aquí." },
            ["Espera, tô indo!"] = new[] { "Wait, I'm coming!", "¡Espera, ya voy!" },
            ["Pronto, cortei tudo!"] = new[] { "Done, I chopped it all!", "¡Listo, talé todo!" },
            ["Pronto, minerei tudo!"] = new[] { "Done, I mined it all!", "¡Listo, miné todo!" },
            ["Cadê meu machado?"] = new[] { "Where's my axe?", "¿Dónde está mi hacha?" },
            ["Cadê minha picareta?"] = new[] { "Where's my pickaxe?", "¿Dónde está mi pico?" },
            ["Não tô conseguindo quebrar isso."] = new[] { "I can't seem to break this.", "No consigo romper esto." },

            // --- Treino e show de habilidade ---
            ["Treino: você {0} x {1} bot"] = new[] { "Training: you {0} x {1} bot", "Entrenamiento: tú {0} x {1} bot" },
            ["Defendeu!"] = new[] { "Blocked!", "¡Bloqueado!" },
            ["O bot defendeu!"] = new[] { "The bot blocked!", "¡El bot bloqueó!" },
            ["Treino: você {0} x {1} bot (até {2})"] = new[] { "Training: you {0} x {1} bot (first to {2})", "Entrenamiento: tú {0} x {1} bot (hasta {2})" },

            // --- Musica, barco ---
            ["Cadê o barco? Chega perto de um e me chama."] = new[] { "Where's the boat? Get close to one and call me.", "¿Dónde está el barco? Acércate a uno y llámame." },
            ["Bora navegar!"] = new[] { "Let's sail!", "¡A navegar!" },
            ["Sem banco, vou em pé mesmo!"] = new[] { "No seat, I'll stand then!", "¡Sin asiento, voy de pie!" },
            ["Terra firme!"] = new[] { "Solid ground!", "¡Tierra firme!" },
            ["Tô machucado, vou no escudo!"] = new[] { "I'm hurt, shield up!", "¡Estoy herido, voy con el escudo!" },

            // --- Rótulos dos painéis ---
            ["Capacete"] = new[] { "Helmet", "Casco" },
            ["Peitoral"] = new[] { "Chest", "Peto" },
            ["Calça"] = new[] { "Legs", "Piernas" },
            ["Capa"] = new[] { "Cape", "Capa" },
            ["Arma"] = new[] { "Weapon", "Arma" },
            ["Escudo"] = new[] { "Shield", "Escudo" },
            ["Utilitário"] = new[] { "Utility", "Utilidad" },
            ["Amuleto"] = new[] { "Trinket", "Amuleto" },
            ["Comida"] = new[] { "Food", "Comida" },
            ["Poção"] = new[] { "Potion", "Poción" },
            ["Picareta"] = new[] { "Pickaxe", "Pico" },
            ["Machado"] = new[] { "Axe", "Hacha" },
            ["Arco"] = new[] { "Bow", "Arco" },
            ["Flechas"] = new[] { "Arrows", "Flechas" },
            ["Tocha"] = new[] { "Torch", "Antorcha" },

            // --- Sufixos e fragmentos ---
            ["chefe"] = new[] { "boss", "jefe" },
            ["isso"] = new[] { "that", "eso" },
            [" <color=#ff6060>(caído)</color>"] = new[] { " <color=#ff6060>(down)</color>", " <color=#ff6060>(caído)</color>" },
            [" (bot esperando)"] = new[] { " (bot waiting)", " (bot esperando)" },
            ["Não tem música na pasta {0}. Põe uns .mp3, .ogg ou .wav lá."] = new[] { "There's no music in the folder {0}. Put some .mp3, .ogg or .wav files there.", "No hay música en la carpeta {0}. Pon unos .mp3, .ogg o .wav ahí." },
            ["Acabaram minhas músicas..."] = new[] { "I ran out of songs...", "Se me acabaron las canciones..." },
            ["Cantando: {0}!"] = new[] { "Singing: {0}!", "¡Cantando: {0}!" },
            ["Slot reduzido"] = new[] { "Lightened slot", "Espacio aligerado" },
            ["Peso do item reduzido em {0}"] = new[] { "Item weight reduced by {0}", "Peso del objeto reducido en {0}" },

            // --- Mensagens de inventário ---
            ["Isso não vai no espaço \"{0}\""] = new[] { "That doesn't go in the \"{0}\" slot", "Eso no va en el espacio \"{0}\"" },
            ["Não dá pra trocar: o outro item não vai nesse espaço do painel"] = new[] { "Can't swap: the other item doesn't go in that panel slot", "No se puede cambiar: el otro objeto no va en ese espacio del panel" },

            // --- Config descriptions (texto mostrado no F1 do jogo) ---
            ["chama o seu bot | bot help: lista todos os comandos | bot modo tranquilo/proteger/caçar | bot estilo agressivo/equilibrado/defensivo | bot habilidades | bot ficar | bot seguir | bot casa | bot barco | bot sair | bot coletar | bot bau | bot guardar | bot consertar | bot status | bot diario | bot pose | bot perto/longe/normal | bot treinar | bot carroca | bot solta | tecla U: roda de comandos | tecla J: cortar/minerar o que você olha (J olhando pra nada ou bot para: para) | bot toca musica | bot proxima | bot para musica"] = new[] { "calls your bot | bot help: lists all commands | bot mode calm/protect/hunt | bot style aggressive/balanced/defensive | bot skills | bot stay | bot follow | bot home | bot boat | bot leave | bot collect | bot chest | bot store | bot repair | bot status | bot journal | bot pose | bot close/far/normal | bot train | bot cart | bot release | key U: command wheel | key J: chop/mine what you look at (J at nothing or bot stop: stops) | bot play music | bot next | bot stop music", "llama a tu bot | bot help: lista todos los comandos | bot mode calm/protect/hunt | bot style aggressive/balanced/defensive | bot skills | bot stay | bot follow | bot home | bot boat | bot leave | bot collect | bot chest | bot store | bot repair | bot status | bot journal | bot pose | bot close/far/normal | bot train | bot cart | bot release | tecla U: rueda de comandos | tecla J: talar/minar lo que miras (J a la nada o bot stop: para) | bot play music | bot next | bot stop music" },

            // --- Placa, UI, nível ---
            [" <color=#ff6060>(caído {0})</color>"] = new[] { " <color=#ff6060>(down {0})</color>", " <color=#ff6060>(caído {0})</color>" },
            ["\n<color=#FFD24A>Baú do bot</color> (/bot bau desmarca)"] = new[] { "\n<color=#FFD24A>Bot chest</color> (/bot chest unmarks)", "\n<color=#FFD24A>Cofre del bot</color> (/bot chest lo desmarca)" },
            ["Barco"] = new[] { "Boat", "Barco" },
            ["Subir no barco"] = new[] { "Board the boat", "Subir al barco" },
            ["Descer do barco"] = new[] { "Get off the boat", "Bajar del barco" },
            ["Trabalho"] = new[] { "Work", "Trabajo" },
            ["Guardar nos baús"] = new[] { "Store in chests", "Guardar en los cofres" },
            ["Marcar/desmarcar baú (olhando)"] = new[] { "Mark/unmark chest (looking at it)", "Marcar/desmarcar cofre (mirándolo)" },
            ["Parar de coletar"] = new[] { "Stop collecting", "Dejar de recoger" },
            ["Coletar do chão"] = new[] { "Collect from the ground", "Recoger del suelo" },
            ["Consertar"] = new[] { "Repair", "Reparar" },
            ["Parar o trabalho"] = new[] { "Stop working", "Parar el trabajo" },
            ["Luta"] = new[] { "Combat", "Combate" },
            ["Modo tranquilo (só se defende)"] = new[] { "Calm mode (only defends)", "Modo tranquilo (solo se defiende)" },
            ["Modo proteger (te protege)"] = new[] { "Protect mode (protects you)", "Modo proteger (te protege)" },
            ["Modo caçar (ataca tudo)"] = new[] { "Hunt mode (attacks everything)", "Modo cazar (ataca todo)" },
            ["Estilo agressivo"] = new[] { "Aggressive style", "Estilo agresivo" },
            ["Estilo equilibrado"] = new[] { "Balanced style", "Estilo equilibrado" },
            ["Estilo defensivo"] = new[] { "Defensive style", "Estilo defensivo" },
            ["Música"] = new[] { "Music", "Música" },
            ["Tocar música"] = new[] { "Play music", "Tocar música" },
            ["Próxima música"] = new[] { "Next song", "Siguiente canción" },
            ["Parar música"] = new[] { "Stop music", "Parar música" },
            ["Jeito"] = new[] { "Behavior", "Comportamiento" },
            ["Pose pra foto"] = new[] { "Photo pose", "Pose para foto" },
            ["Treinar luta"] = new[] { "Combat training", "Entrenar combate" },
            ["Puxar/soltar carroça"] = new[] { "Pull/release cart", "Tirar/soltar carro" },
            ["Seguir colado"] = new[] { "Follow close", "Seguir de cerca" },
            ["Seguir de longe"] = new[] { "Follow from afar", "Seguir de lejos" },
            ["Distância normal"] = new[] { "Normal distance", "Distancia normal" },
            ["Diário do dia"] = new[] { "Today's journal", "Diario del día" },
            ["Seguir"] = new[] { "Follow", "Seguir" },
            ["Ficar aqui"] = new[] { "Stay here", "Quedarse aquí" },
            ["Cuidar da casa"] = new[] { "Guard the house", "Cuidar la casa" },
            ["(fiz: /bot {0})"] = new[] { "(done: /bot {0})", "(hecho: /bot {0})" },

            // --- Conversa com IA ---
            ["Peraí, tô pensando mais um pouco..."] = new[] { "Hold on, thinking a bit more...", "Espera, estoy pensando un poco más..." },
            ["A IA demorou demais pra responder (o Google está lento agora). Tenta de novo daqui a pouco."] = new[] { "The AI took too long to answer (Google is slow right now). Try again in a bit.", "La IA tardó demasiado en responder (Google está lento ahora). Intenta de nuevo en un rato." },
            ["O Google está sobrecarregado agora (muita gente usando). Tenta de novo daqui a pouco."] = new[] { "Google is overloaded right now (lots of people using it). Try again in a bit.", "Google está sobrecargado ahora (mucha gente usándolo). Intenta de nuevo en un rato." },
            ["Trava de spoiler da IA, pelos chefes que já morreram: Perguntar (dá uma dica e pergunta se você quer o spoiler), Livre (sem trava) ou Nunca (só dica)."] = new[] { "AI spoiler lock, based on the bosses already defeated: Perguntar (gives a hint and asks if you want the spoiler), Livre (no lock) or Nunca (hints only).", "Bloqueo de spoilers de la IA, según los jefes ya derrotados: Perguntar (da una pista y pregunta si quieres el spoiler), Livre (sin bloqueo) o Nunca (solo pistas)." },
            ["<color=yellow>==== Comandos do bot ({0}/{1}) ====</color>"] = new[] { "<color=yellow>==== Bot commands ({0}/{1}) ====</color>", "<color=yellow>==== Comandos del bot ({0}/{1}) ====</color>" },
            ["<color=#aaaaaa>/bot help {0} — próxima página</color>"] = new[] { "<color=#aaaaaa>/bot help {0} — next page</color>", "<color=#aaaaaa>/bot help {0} — página siguiente</color>" },
            ["<color=#aaaaaa>/bot help — volta pra primeira página</color>"] = new[] { "<color=#aaaaaa>/bot help — back to the first page</color>", "<color=#aaaaaa>/bot help — vuelve a la primera página</color>" },
            ["  /bot ia — liga a IA (grátis, com a sua conta Google)"] = new[] { "  /bot ia — turns on the AI (free, with your Google account)", "  /bot ia — activa la IA (gratis, con tu cuenta de Google)" },
            ["  /bot ia help — passo a passo pra ligar a IA"] = new[] { "  /bot ia help — step by step to turn on the AI", "  /bot ia help — paso a paso para activar la IA" },
            ["  /bot <pergunta> — conversa e tira dúvidas do Valheim (ex.: /bot como pego prata?)"] = new[] { "  /bot <question> — chat and ask about Valheim (e.g.: /bot how do I get silver?)", "  /bot <pregunta> — charla y resuelve dudas de Valheim (ej.: /bot ¿cómo consigo plata?)" },
            ["  /bot ia status · /bot ia esquecer · /bot ia desligar"] = new[] { "  /bot ia status · /bot ia forget · /bot ia off", "  /bot ia status · /bot ia olvidar · /bot ia off" },
            ["Digite /bot ia que eu abro a página do Google no seu navegador. Lá:"] = new[] { "Type /bot ia and I'll open Google's page in your browser. There:", "Escribe /bot ia y abro la página de Google en tu navegador. Ahí:" },
            ["Depois: /bot <pergunta> conversa · /bot ia status · /bot ia esquecer · /bot ia desligar"] = new[] { "Then: /bot <question> to chat · /bot ia status · /bot ia forget · /bot ia off", "Después: /bot <pregunta> para charlar · /bot ia status · /bot ia olvidar · /bot ia off" },
            ["<color=orange>Conversa (IA, opcional)</color>"] = new[] { "<color=orange>Talk (AI, optional)</color>", "<color=orange>Charla (IA, opcional)</color>" },
            ["  /bot ia — liga a IA (grátis) · /bot <pergunta> — conversa e tira dúvidas do Valheim"] = new[] { "  /bot ia — turns on the AI (free) · /bot <question> — chat and ask about Valheim", "  /bot ia — activa la IA (gratis) · /bot <pregunta> — charla y resuelve dudas de Valheim" },
            ["IA desligada. Eu continuo funcionando normal, só sem conversar. /bot ia liga de novo."] = new[] { "AI turned off. I keep working as usual, just without chatting. /bot ia turns it back on.", "IA desactivada. Sigo funcionando normal, solo que sin charlar. /bot ia la activa otra vez." },
            ["IA ligada (Gemini, modelo {0}). Fale comigo com /bot e a sua pergunta. /bot ia esquecer apaga o que eu lembro de você; /bot ia desligar desliga."] = new[] { "AI on (Gemini, model {0}). Talk to me with /bot and your question. /bot ia forget erases what I remember about you; /bot ia off turns it off.", "IA activada (Gemini, modelo {0}). Háblame con /bot y tu pregunta. /bot ia olvidar borra lo que recuerdo de ti; /bot ia off la desactiva." },
            ["Pronto, esqueci tudo o que você tinha me contado."] = new[] { "Done, I forgot everything you had told me.", "Listo, olvidé todo lo que me habías contado." },
            ["Jeito de falar do bot nas respostas da IA: Zoeiro, Serio, Pirata, Rabugento ou PuxaSaco."] = new[] { "How the bot talks in AI answers: Zoeiro (funny), Serio (serious), Pirata (pirate), Rabugento (grumpy) or PuxaSaco (flatterer).", "Cómo habla el bot en las respuestas de la IA: Zoeiro (bromista), Serio, Pirata, Rabugento (gruñón) o PuxaSaco (adulador)." },
            ["IA desligada. Use /bot ia pra ligar (é grátis, com a sua conta Google)."] = new[] { "AI off. Use /bot ia to turn it on (it's free, with your Google account).", "IA desactivada. Usa /bot ia para activarla (es gratis, con tu cuenta de Google)." },
            ["Ligar a IA do bot (grátis):"] = new[] { "Turn on the bot's AI (free):", "Activar la IA del bot (gratis):" },
            ["Abri a página do Google no seu navegador. Lá:"] = new[] { "I opened Google's page in your browser. There:", "Abrí la página de Google en tu navegador. Ahí:" },
            ["  1. Entre com a sua conta Google (se pedir, aceite os termos)"] = new[] { "  1. Sign in with your Google account (accept the terms if asked)", "  1. Entra con tu cuenta de Google (si te lo pide, acepta los términos)" },
            ["  2. Clique em \"Create API key\" (Criar chave de API)"] = new[] { "  2. Click \"Create API key\"", "  2. Haz clic en \"Create API key\" (Crear clave de API)" },
            ["  3. Se pedir um projeto: clique em \"Create project\" (Criar projeto), dê qualquer nome (ex.: Valheim) e confirme"] = new[] { "  3. If it asks for a project: click \"Create project\", give it any name (e.g. Valheim) and confirm", "  3. Si te pide un proyecto: haz clic en \"Create project\" (Crear proyecto), ponle cualquier nombre (ej.: Valheim) y confirma" },
            ["  4. Escolha esse projeto e clique em \"Create key\" (Criar chave)"] = new[] { "  4. Pick that project and click \"Create key\"", "  4. Elige ese proyecto y haz clic en \"Create key\" (Crear clave)" },
            ["  5. Copie a chave (botão de copiar ou Ctrl+C)"] = new[] { "  5. Copy the key (copy button or Ctrl+C)", "  5. Copia la clave (botón de copiar o Ctrl+C)" },
            ["  6. Volte pro jogo e digite /bot ia de novo: eu pego a chave sozinho."] = new[] { "  6. Come back to the game and type /bot ia again: I'll grab the key myself.", "  6. Vuelve al juego y escribe /bot ia otra vez: yo tomo la clave solo." },
            ["Não abriu? Entre em {0}"] = new[] { "Didn't open? Go to {0}", "¿No se abrió? Entra en {0}" },
            ["Calma, ainda tô pensando!"] = new[] { "Easy, I'm still thinking!", "¡Calma, todavía estoy pensando!" },
            ["Testando a chave..."] = new[] { "Testing the key...", "Probando la clave..." },
            ["Tudo certo! Agora dá pra conversar comigo: /bot e a sua pergunta. Ex.: /bot como eu pego prata?"] = new[] { "All set! Now you can talk to me: /bot and your question. E.g.: /bot how do I get silver?", "¡Todo listo! Ahora puedes hablar conmigo: /bot y tu pregunta. Ej.: /bot ¿cómo consigo plata?" },
            ["Uau, tô me sentindo mais esperto!"] = new[] { "Wow, I feel smarter already!", "¡Guau, me siento más listo!" },
            ["Seu bot não está aqui perto. Use /bot pra chamar ele."] = new[] { "Your bot isn't nearby. Use /bot to call him.", "Tu bot no está cerca. Usa /bot para llamarlo." },
            ["Pra eu conversar, liga minha IA: /bot ia"] = new[] { "To chat with me, turn on my AI: /bot ia", "Para charlar conmigo, activa mi IA: /bot ia" },
            ["Pra conversar com o bot, ligue a IA dele com /bot ia (é grátis). /bot help mostra os comandos."] = new[] { "To talk with the bot, turn on his AI with /bot ia (it's free). /bot help shows the commands.", "Para charlar con el bot, activa su IA con /bot ia (es gratis). /bot help muestra los comandos." },
            ["Uma pergunta de cada vez, chefe!"] = new[] { "One question at a time, boss!", "¡Una pregunta a la vez, jefe!" },
            ["Deu um branco aqui..."] = new[] { "My mind just went blank...", "Me quedé en blanco..." },
            ["Sem internet (ou o Google não respondeu). Tenta de novo daqui a pouco."] = new[] { "No internet (or Google didn't answer). Try again in a bit.", "Sin internet (o Google no respondió). Intenta de nuevo en un rato." },
            ["O limite grátis da IA acabou por agora. Espera um pouco (ou até amanhã) e tenta de novo."] = new[] { "The AI's free limit ran out for now. Wait a bit (or until tomorrow) and try again.", "El límite gratis de la IA se acabó por ahora. Espera un poco (o hasta mañana) e intenta de nuevo." },
            ["Essa chave não funcionou. Confere se copiou ela inteira e tenta /bot ia de novo."] = new[] { "That key didn't work. Check that you copied all of it and try /bot ia again.", "Esa clave no funcionó. Revisa que la copiaste entera e intenta /bot ia otra vez." },
            ["A chave da IA parou de funcionar. Use /bot ia pra ligar de novo."] = new[] { "The AI key stopped working. Use /bot ia to set it up again.", "La clave de la IA dejó de funcionar. Usa /bot ia para activarla otra vez." },
            ["O modelo da IA não existe mais. Apague o modelo nas opções (F1 > IA) pra usar o padrão."] = new[] { "The AI model doesn't exist anymore. Clear the model in the options (F1 > IA) to use the default.", "El modelo de la IA ya no existe. Borra el modelo en las opciones (F1 > IA) para usar el predeterminado." },
            ["A IA não quis responder isso. Tenta perguntar de outro jeito."] = new[] { "The AI didn't want to answer that. Try asking another way.", "La IA no quiso responder eso. Intenta preguntarlo de otra forma." },
            ["A IA deu um erro ({0}). Tenta de novo daqui a pouco."] = new[] { "The AI returned an error ({0}). Try again in a bit.", "La IA dio un error ({0}). Intenta de nuevo en un rato." },

            // --- Config descriptions ---
            ["Chave da IA (Gemini) pra conversar com o bot. Mais fácil: digite /bot ia no chat. Não mostre essa chave pra ninguém."] = new[] { "AI key (Gemini) to chat with the bot. Easiest: type /bot ia in chat. Don't show this key to anyone.", "Clave de la IA (Gemini) para charlar con el bot. Lo más fácil: escribe /bot ia en el chat. No le muestres esta clave a nadie." },
            ["Modelo do Gemini. Deixe vazio pra usar o padrão."] = new[] { "Gemini model. Leave empty to use the default.", "Modelo de Gemini. Déjalo vacío para usar el predeterminado." },
            ["Sem IA ligada, o bot lembra bem de vez em quando (no máximo 3 vezes) que dá pra ligar com /bot ia."] = new[] { "With the AI off, the bot very rarely reminds you (at most 3 times) that you can turn it on with /bot ia.", "Con la IA desactivada, el bot recuerda muy de vez en cuando (como mucho 3 veces) que se puede activar con /bot ia." },
            ["No /bot casa, de vez em quando ele senta e toca uma música (só com alguém perto, e para se aparecer perigo)."] = new[] { "With /bot home, every now and then he sits down and plays a song (only when someone is nearby, and he stops if there's danger).", "Con /bot home, de vez en cuando se sienta y toca una canción (solo si hay alguien cerca, y para si aparece peligro)." },
            ["Quantos minutos ele espera depois de tocar uma música no /bot casa pra poder tocar de novo."] = new[] { "How many minutes he waits after playing a song with /bot home before he can play again.", "Cuántos minutos espera después de tocar una canción con /bot home para poder tocar otra vez." },
            ["Se o bot ficar uns 30 segundos preso no mesmo lugar tentando ir atrás de você, ele aparece do seu lado."] = new[] { "If the bot is stuck in the same spot for about 30 seconds while trying to follow you, he shows up next to you.", "Si el bot se queda unos 30 segundos atascado en el mismo lugar intentando seguirte, aparece a tu lado." },
            ["Abaixo dessa distância (metros) do dono, o bot fica parado."] = new[] { "Below this distance (meters) from the owner, the bot stands still.", "Por debajo de esta distancia (metros) del dueño, el bot se queda quieto." },
            ["Acima dessa distância (metros) do dono, o bot corre em vez de andar."] = new[] { "Above this distance (meters) from the owner, the bot runs instead of walking.", "Por encima de esta distancia (metros) del dueño, el bot corre en vez de caminar." },
            ["Quando o bot ficou longe e o jogo descarregou ele, ele volta a aparecer quando o dono chega a essa distância (metros) de onde ele ficou."] = new[] { "When the bot was left far away and the game unloaded him, he shows up again when the owner gets within this distance (meters) of where he stayed.", "Cuando el bot quedó lejos y el juego lo descargó, vuelve a aparecer cuando el dueño llega a esta distancia (metros) de donde se quedó." },
            ["Mostrar o bot do lado do personagem na tela 'Selecionar personagem' do menu."] = new[] { "Show the bot next to your character on the menu's 'Select character' screen.", "Mostrar el bot al lado del personaje en la pantalla 'Seleccionar personaje' del menú." },
            ["Metros pro lado do personagem. Positivo = lado direito da tela; negativo = lado esquerdo."] = new[] { "Meters to the side of the character. Positive = right side of the screen; negative = left side.", "Metros hacia el lado del personaje. Positivo = lado derecho de la pantalla; negativo = lado izquierdo." },
            ["Metros pra trás do personagem (mais longe da câmera). Negativo = mais perto da câmera."] = new[] { "Meters behind the character (farther from the camera). Negative = closer to the camera.", "Metros detrás del personaje (más lejos de la cámara). Negativo = más cerca de la cámara." },
            ["Quanto o bot vira o corpo (graus). Positivo = vira um pouco pro lado do personagem."] = new[] { "How much the bot turns his body (degrees). Positive = turns a bit toward the character.", "Cuánto gira el cuerpo el bot (grados). Positivo = gira un poco hacia el personaje." },
            ["Peso máximo do bot sem cinturão. 0 = igual ao do dono (no mapa normal 300; no servidor com mod, 450). "] = new[] { "The bot's max carry weight without a belt. 0 = same as the owner (300 normally; 450 on a modded server). ", "Peso máximo del bot sin cinturón. 0 = igual al del dueño (300 normalmente; 450 en un servidor con mods). " },
            ["Um número maior que 0 fixa esse valor. O Megingjord que o bot usar soma em cima (+150)."] = new[] { "A number above 0 sets this value. A Megingjord worn by the bot adds on top (+150).", "Un número mayor que 0 fija ese valor. El Megingjord que use el bot suma encima (+150)." },
            ["Quantas linhas de baixo da mochila do bot têm peso reduzido (0 = nenhuma)."] = new[] { "How many bottom rows of the bot's backpack have reduced weight (0 = none).", "Cuántas filas de abajo de la mochila del bot tienen peso reducido (0 = ninguna)." },
            ["Quanto o peso dos itens nessas linhas diminui, em porcentagem."] = new[] { "How much the weight of items in those rows is reduced, in percent.", "Cuánto se reduce el peso de los objetos en esas filas, en porcentaje." },
            ["Quanto tempo (segundos) o bot fica caído antes de levantar sozinho."] = new[] { "How long (seconds) the bot stays down before getting up on his own.", "Cuánto tiempo (segundos) se queda caído el bot antes de levantarse solo." },
            ["Quanto tempo (segundos) é preciso segurar E perto dele pra reviver."] = new[] { "How long (seconds) you must hold E near him to revive him.", "Cuánto tiempo (segundos) hay que mantener E cerca de él para revivirlo." },
            ["Com quanto da vida ele levanta (0.5 = metade)."] = new[] { "How much health he gets up with (0.5 = half).", "Con cuánta vida se levanta (0.5 = la mitad)." },
            ["O bot pega sozinho o que está no chão perto dele (couro, madeira, pedra, drop de bicho), sem passar do peso dele. "] = new[] { "The bot picks up items on the ground near him by himself (leather, wood, stone, creature drops), without going over his weight. ", "El bot recoge solo lo que hay en el suelo cerca de él (cuero, madera, piedra, botín de criaturas), sin pasarse de su peso. " },
            ["O que você joga de propósito ele não pega. O comando /bot coletar liga e desliga isso aqui mesmo."] = new[] { "He doesn't pick up what you drop on purpose. The /bot collect command turns this same option on and off.", "Lo que tiras a propósito no lo recoge. El comando /bot collect activa y desactiva esta misma opción." },
            ["Até quantos metros do bot ele vai buscar item no chão."] = new[] { "How many meters from the bot he goes to pick up items.", "Hasta cuántos metros del bot va a buscar objetos en el suelo." },
            ["Olhe pra uma árvore, tronco, pedra ou minério e aperte esta tecla: o bot pega o melhor machado/picareta dele, "] = new[] { "Look at a tree, log, rock or ore and press this key: the bot takes his best axe/pickaxe, ", "Mira un árbol, tronco, roca o mineral y pulsa esta tecla: el bot toma su mejor hacha/pico, " },
            ["corta/minera até acabar e depois pega o que caiu."] = new[] { "chops/mines until it's gone and then picks up what dropped.", "tala/mina hasta terminar y después recoge lo que cayó." },
            ["Minério grande (cobre, estanho...): cada golpe da picareta do bot quebra os pedaços até essa distância (metros). 0 = um pedaço por golpe."] = new[] { "Large ore deposits (copper, tin...): each pickaxe hit from the bot breaks the pieces within this distance (meters). 0 = one piece per hit.", "Mineral grande (cobre, estaño...): cada golpe del pico del bot rompe los pedazos hasta esta distancia (metros). 0 = un pedazo por golpe." },
            ["Abre a roda de comandos do bot (seguir, ficar, casa, barco, guardar, consertar, coletar, música...). Aponta com o mouse e clica."] = new[] { "Opens the bot's command wheel (follow, stay, home, boat, store, repair, collect, music...). Point with the mouse and click.", "Abre la rueda de comandos del bot (seguir, quedarse, casa, barco, guardar, reparar, recoger, música...). Apunta con el ratón y haz clic." },
            ["O bot imita seus emotes quando está parado perto de você (acenar, rir, sentar...)."] = new[] { "The bot copies your emotes when standing near you (wave, laugh, sit...).", "El bot imita tus emotes cuando está quieto cerca de ti (saludar, reír, sentarse...)." },
            ["Quando você agacha, o bot agacha junto (anda devagar e faz menos barulho) e só ataca depois que você atacar."] = new[] { "When you crouch, the bot crouches too (moves slowly and makes less noise) and only attacks after you do.", "Cuando te agachas, el bot se agacha contigo (camina despacio y hace menos ruido) y solo ataca después de que tú ataques." },
            ["O bot te cumprimenta quando você entra no jogo (conforme a hora e quanto tempo você ficou fora)."] = new[] { "The bot greets you when you join the game (based on the time of day and how long you were away).", "El bot te saluda cuando entras al juego (según la hora y cuánto tiempo estuviste fuera)." },
            ["O bot comenta o que acontece: bioma novo, noite, chuva, caverna, chefe morto, coisa boa achada. As frases ficam em BepInEx/config/JarvisCompanion.falas.txt (pode editar)."] = new[] { "The bot comments on what happens: new biome, night, rain, caves, boss killed, good loot found. The lines are in BepInEx/config/JarvisCompanion.falas.en.txt (you can edit them).", "El bot comenta lo que pasa: bioma nuevo, noche, lluvia, cueva, jefe derrotado, algo bueno encontrado. Las frases están en BepInEx/config/JarvisCompanion.falas.es.txt (se pueden editar)." },
            ["Na primeira vez num bioma novo ou vendo um bicho perigoso, o bot dá uma dica útil."] = new[] { "The first time in a new biome or seeing a dangerous creature, the bot gives a useful tip.", "La primera vez en un bioma nuevo o al ver una criatura peligrosa, el bot da un consejo útil." },
            ["O bot avisa quando vê bicho forte (com o nome do bicho e as estrelas) e quando está sem poção com pouca vida."] = new[] { "The bot warns you when he sees a strong creature (with its name and stars) and when he's low on health without potions.", "El bot avisa cuando ve una criatura fuerte (con su nombre y estrellas) y cuando está sin poción con poca vida." },
            ["O bot avisa quando você está sem comida ou com equipamento quase quebrando, e te dá hidromel de cura (da mochila dele) quando sua vida cai muito."] = new[] { "The bot warns you when you have no food or your gear is about to break, and gives you a healing mead (from his backpack) when your health gets very low.", "El bot avisa cuando no tienes comida o tu equipo está por romperse, y te da hidromiel de curación (de su mochila) cuando tu vida baja mucho." },
            ["De vez em quando o bot vai fazer carinho nos bichos domados perto."] = new[] { "Every now and then the bot pets nearby tamed animals.", "De vez en cuando el bot acaricia a los animales domados cercanos." },
            ["Mostra uma barrinha do bot na tela: vida, stamina e as comidas dele."] = new[] { "Shows a small bot bar on screen: health, stamina and his food.", "Muestra una barrita del bot en pantalla: vida, aguante y sus comidas." },
            ["Posição da barrinha do bot: distância da borda esquerda (pixels)."] = new[] { "Bot bar position: distance from the left edge (pixels).", "Posición de la barrita del bot: distancia desde el borde izquierdo (píxeles)." },
            ["Posição da barrinha do bot: distância do topo (pixels, negativo = pra baixo)."] = new[] { "Bot bar position: distance from the top (pixels, negative = down).", "Posición de la barrita del bot: distancia desde arriba (píxeles, negativo = hacia abajo)." },
            ["Onde o /bot guardar põe as coisas. SoBausDoBot = só nos baús marcados com /bot bau. BausComItem = em qualquer baú perto que já tenha aquele item; o que nenhum tiver vai pra qualquer baú perto."] = new[] { "Where /bot store puts things. SoBausDoBot = only in chests marked with /bot chest. BausComItem = in any nearby chest that already has that item; what no chest has goes to any nearby chest.", "Dónde pone las cosas /bot store. SoBausDoBot = solo en los cofres marcados con /bot chest. BausComItem = en cualquier cofre cercano que ya tenga ese objeto; lo que ninguno tenga va a cualquier cofre cercano." },
            ["Empurra o painel 'Equipamento' mais pra direita (positivo) ou pra esquerda (negativo), em pixels."] = new[] { "Moves the 'Equipment' panel to the right (positive) or left (negative), in pixels.", "Mueve el panel 'Equipo' a la derecha (positivo) o a la izquierda (negativo), en píxeles." },
            ["Toca um som (pasta 'sons' do lado da DLL) quando o bot fala."] = new[] { "Plays a sound (folder 'sons' next to the DLL) when the bot talks.", "Toca un sonido (carpeta 'sons' junto a la DLL) cuando el bot habla." },
            ["Volume do resmungo (0 a 1)."] = new[] { "Grumble volume (0 to 1).", "Volumen del gruñido (0 a 1)." },
            ["Volume das músicas do /bot toca musica (0 a 1). As músicas ficam na pasta 'musicas' do lado da DLL."] = new[] { "Volume of the /bot play music songs (0 to 1). The songs are in the 'musicas' folder next to the DLL.", "Volumen de las canciones de /bot play music (0 a 1). Las canciones están en la carpeta 'musicas' junto a la DLL." },
            ["Mostra os balões de fala dos bots dos outros jogadores."] = new[] { "Shows the speech bubbles of other players' bots.", "Muestra los globos de diálogo de los bots de los otros jugadores." },
            ["Toca o resmungo quando o bot de outro jogador fala."] = new[] { "Plays the grumble sound when another player's bot talks.", "Toca el gruñido cuando habla el bot de otro jugador." },
            ["Toca a música do /bot toca musica dos bots dos outros jogadores (precisa ter a mesma música na sua pasta 'musicas'; quem baixou o mod pelo Thunderstore já tem)."] = new[] { "Plays the /bot play music songs of other players' bots (you need the same song in your 'musicas' folder; if you got the mod from Thunderstore you already have it).", "Toca las canciones de /bot play music de los bots de otros jugadores (necesitas la misma canción en tu carpeta 'musicas'; si bajaste el mod de Thunderstore ya la tienes)." },
        };
    }
}
