using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace JarvisCompanion
{
    /// <summary>
    /// Os bots tocam músicas. Arquivos .mp3, .ogg ou .wav que a pessoa põe numa pasta <b>musicas</b> ao lado
    /// da DLL do mod (a pasta é criada se não existir). Um de cada vez: nada de se embolar. Quando uma
    /// acaba, toca a outra — sorteada, mas nunca a que tava tocando agora.
    ///
    /// Cada cliente toca a SUA cópia da música com o SEU volume. Por isso o aviso passa pelo ZDO do bot
    /// (arquivo + hora de início): um cliente que chegou depois continua pegando.
    ///
    /// O áudio sai no mixer de sons do jogo, onde o bot estiver.
    /// </summary>
    public static class MusicaBot
    {
        private static AudioSource s_fonte;
        private static AudioClip s_clip;
        private static bool s_ligada;
        private static bool s_carregando;
        private static string s_ultima;
        private static BotBody s_corpoTocando;
        private static bool s_umaSo;
        private static float s_comecouEm;

        /// <summary>A pasta de músicas, pertinho da DLL.</summary>
        public static string Pasta
        {
            get
            {
                // With no directory name, the fallback makes "musicas" relative to the working
                // directory.
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(MusicaBot).Assembly.Location) ?? "", "musicas");
            }
        }
        public static bool Tocando
        {
            get { return s_ligada; }
        }
        public static bool TocandoUma
        {
            get { return s_ligada && s_umaSo; }
        }
        /// <summary>Toca UMA música só: quando ela acaba, para, sem sortear a próxima.</summary>
        public static string TocarUma(BotBody corpo)
        {
            string erro = MusicaBot.Tocar(corpo);
            // Set only after Tocar, because Tocar clears it.
            if (erro == null) { s_umaSo = true; }
            return erro;
        }

        public static string Atual
        {
            get
            {
                if (s_clip == null) { return null; }
                return s_clip.name;
            }
        }

        private static readonly List<string> s_fila = new List<string>();
        /// <summary>
        /// Nothing here removes entries, so a file that failed stays skipped for the rest of the
        /// session.
        /// </summary>
        private static readonly HashSet<string> s_ruins = new HashSet<string>();

        // As músicas que a pasta do mod tem (.mp3/.ogg/.wav) — menos as que já falharam ao abrir.
        private static List<string> Arquivos()
        {
            var achadas = new List<string>();
            try
            {
                System.IO.Directory.CreateDirectory(Pasta);
                foreach (string arquivo in System.IO.Directory.GetFiles(Pasta))
                {
                    string ext = System.IO.Path.GetExtension(arquivo).ToLowerInvariant();
                    // Paths are compared exactly as GetFiles returns them, the same form stored in
                    // s_ruins.
                    if ((ext == ".mp3" || ext == ".ogg" || ext == ".wav") && !s_ruins.Contains(arquivo)) { achadas.Add(arquivo); }
                }
            }
            catch (System.Exception exArq) { Plugin.Log.LogWarning("Música: não deu pra ler a pasta: " + exArq.Message); }
            return achadas;
        }

        /// <summary>Começa a tocar (ou troca pra outra). O nome da música aparece assim que carregar.</summary>
        public static string Tocar(BotBody corpo)
        {
            if (corpo == null) return Core.Tr.T("Seu bot não está aqui perto.");
            // Checked before s_ligada is set, so an empty folder leaves the player state as it
            // was.
            if (Arquivos().Count == 0) return Core.Tr.T("Não tem música na pasta {0}. Põe uns .mp3, .ogg ou .wav lá.", Pasta);
            s_ligada = true;
            s_umaSo = false; // tocar de novo liga o jukebox de volta depois de uma UMA só
            Proxima(corpo, "pedida");
            return null;
        }

        /// <summary>Silêncio. Avisa a rede (nome vazio no ZDO) e solta o tocador daqui.</summary>
        public static void Parar()
        {
            AvisarRede(s_corpoTocando, null);
            s_corpoTocando = null;
            s_ligada = false;
            s_umaSo = false;
            if (s_fonte) UnityEngine.Object.Destroy(s_fonte.gameObject);
            s_fonte = null;
            LiberarClip();
        }

        /// <summary>Troca pra próxima. <c>motivo</c> vai no log.</summary>
        public static void Proxima(BotBody corpo, string motivo = "pedida")
        {
            // Only one load at a time; a skip asked for during a load is dropped, not queued.
            if (s_carregando || corpo == null || Plugin.Instancia == null) return;
            if (s_clip != null) { Plugin.Log.LogInfo(string.Format("Música: troca ({0}) depois de {1:0} s de {2}.", motivo, Time.unscaledTime - s_comecouEm, Atual)); }
            string arquivo = Sortear();
            if (arquivo == null)
            {
                corpo.Falar(Core.Tr.T("Acabaram minhas músicas..."), 6f);
                Parar();
                return;
            }
            Plugin.Instancia.StartCoroutine(CarregarETocar(corpo, arquivo));
        }

        /// <summary>
        /// Tem que ser chamado de quando em quando (o BotManager chama). Repara nas duas mortes da fonte: o
        /// tocador sumiu ou a música simplesmente acabou.
        /// </summary>
        public static void Atualizar(BotBody corpo)
        {
            // While loading, s_fonte can be null; without this guard a second load would start.
            if (!s_ligada || s_carregando) return;
            if (corpo == null) { Parar(); return; }
            if (s_fonte == null) { Proxima(corpo, "tocador sumiu"); return; }
            // A non-playing source during a pause or timeScale 0 is not taken as the end of the
            // track.
            if (s_fonte.isPlaying || AudioListener.pause || Time.timeScale <= 0f) return;
            // Logo depois de começar ainda não é fim de música.
            float seg = Time.unscaledTime - s_comecouEm;
            // Clips of 3 s or less skip this grace so a finished short clip still advances.
            if (seg < 3f && s_clip != null && s_clip.length > 3f) return;

            Plugin.Log.LogInfo(string.Format("Música: acabou {0} (tocou {1:0} de {2:0} s, posição {3:0} s).", Atual, seg, s_clip ? s_clip.length : 0f, s_fonte.time));
            if (s_umaSo) { Parar(); return; } // era UMA só: acaba assim mesmo
            Proxima(corpo, "acabou");
        }

        private static string Sortear()
        {
            // The queue holds one shuffled round of the whole folder and is refilled only when
            // empty, so each file plays once per round; files added mid-round join the next round.
            if (s_fila.Count == 0)
            {
                List<string> todas = Arquivos();
                if (todas.Count == 0) return null;
                // Random.Range with ints excludes the max, so i + 1 lets j equal i.
                for (int i = todas.Count - 1; i > 0; i--) { int j = UnityEngine.Random.Range(0, i + 1); string troca = todas[i]; todas[i] = todas[j]; todas[j] = troca; }
                // A que tava tocando agora não toca duas seguidas (se for a única, toca ela mesmo).
                if (todas.Count > 1 && todas[0] == s_ultima) { string troca = todas[0]; todas[0] = todas[1]; todas[1] = troca; }
                // Repeats can only happen at the seam between rounds, which the swap above covers.
                s_fila.AddRange(todas);
            }
            string arquivo = s_fila[0];
            s_fila.RemoveAt(0);
            s_ultima = arquivo;
            return arquivo;
        }

        private static IEnumerator CarregarETocar(BotBody corpo, string arquivo)
        {
            // Set before yielding so Atualizar and Proxima stay out until the clip is ready or has
            // failed.
            s_carregando = true;
            AudioClip clip = null;
            string falha = null;
            yield return CarregarClip(arquivo, (AudioClip c, string e) => { clip = c; falha = e; });
            s_carregando = false;
            if (clip == null || clip.length <= 0f || clip.loadState == AudioDataLoadState.Failed)
            {
                // No retry here: the next Atualizar moves on once the current source is gone or
                // has ended.
                s_ruins.Add(arquivo);
                if (clip) UnityEngine.Object.Destroy(clip);
                Plugin.Log.LogWarning("Música: não abriu " + System.IO.Path.GetFileName(arquivo) + ": " + (falha ?? "arquivo vazio"));
                yield break;
            }
            if (!s_ligada || corpo == null) { UnityEngine.Object.Destroy(clip); yield break; } // o bot sumiu enquanto abria

            clip.name = NomeBonito(arquivo);
            // The old source is destroyed before LiberarClip destroys the clip it held.
            if (s_fonte) { s_fonte.Stop(); s_fonte.clip = null; UnityEngine.Object.Destroy(s_fonte.gameObject); s_fonte = null; }
            LiberarClip();
            s_clip = clip;
            var alto = new GameObject("JarvisCompanion_Musica");
            // As a child of the bot, the sound follows it and dies with it; Atualizar then sees
            // s_fonte null and loads the next track.
            alto.transform.SetParent(corpo.transform, false);
            alto.transform.localPosition = Vector3.up * 1.6f;
            s_fonte = alto.AddComponent<AudioSource>();
            s_fonte.spatialBlend = 1f;
            // With linear rolloff the track plays at full volume within 4 m and is silent at 40 m.
            s_fonte.rolloffMode = AudioRolloffMode.Linear;
            s_fonte.minDistance = 4f;
            s_fonte.maxDistance = 40f;
            // Pelo mesmo mixer dos sons dos bots (SonsBot): a música respeita o volume de SFX nas Opções do jogo.
            s_fonte.outputAudioMixerGroup = SonsBot.GrupoSfx();
            s_fonte.clip = clip;
            s_fonte.loop = false;
            s_fonte.volume = Mathf.Clamp01(Plugin.MusicaVolume.Value);
            s_fonte.Play();
            s_fonte.timeSamples = 0;
            // Taken right after Play, so this matches the start time sent to the network.
            s_comecouEm = Time.unscaledTime;
            s_corpoTocando = corpo;

            // Only the file name goes out, since every client looks it up in its own folder.
            AvisarRede(corpo, System.IO.Path.GetFileName(arquivo));
            corpo.Falar(Core.Tr.T("Cantando: {0}!", clip.name), 5f);
            Plugin.Log.LogInfo(string.Format("Música: tocando {0} ({1:0} s).", System.IO.Path.GetFileName(arquivo), clip.length));
        }

        /// <summary>Arquivo + HORA em que começou, no ZDO do bot: cliente que chegou tarde toca da hora certa.
        /// Nome VAZIO = acabou. Só o dono do bot escreve.</summary>
        public static readonly int ChaveMusica = "JarvisCompanion_musica".GetStableHashCode();
        public static readonly int ChaveMusicaInicio = "JarvisCompanion_musicaInicio".GetStableHashCode();

        private static void AvisarRede(BotBody corpo, string arquivo)
        {
            // Only the owner writes; on other clients, or when the body is gone, nothing is sent.
            if (corpo == null || !corpo.NView || !corpo.NView.IsValid() || !corpo.NView.IsOwner() || ZNet.instance == null) return;
            ZDO zdo = corpo.NView.GetZDO();
            zdo.Set(ChaveMusica, arquivo ?? "");
            // A start of 0 marks "nothing playing"; network time keeps every client on the same
            // clock.
            zdo.Set(ChaveMusicaInicio, arquivo == null ? 0L : ZNet.instance.GetTime().Ticks);
        }

        /// <summary>
        /// Carrega o arquivo de música (mp3/ogg/wav) num <see cref="AudioClip"/> descomprimido e inteiro na
        /// memória, e entrega o clipe (ou o erro) em <paramref name="pronto"/>.
        /// </summary>
        internal static IEnumerator CarregarClip(string arquivo, Action<AudioClip, string> pronto)
        {
            string ext = System.IO.Path.GetExtension(arquivo).ToLowerInvariant();
            // Any extension other than .wav or .ogg is read as MPEG.
            AudioType tipo = ext == ".wav" ? AudioType.WAV : (ext == ".ogg" ? AudioType.OGGVORBIS : AudioType.MPEG);
            AudioClip clip = null;
            string falha = null;
            string url = "file:///" + arquivo.Replace('\\', '/');
            using (UnityEngine.Networking.UnityWebRequest req = UnityEngine.Networking.UnityWebRequestMultimedia.GetAudioClip(url, tipo))
            {
                // Decompressed and not streamed, so the whole clip sits in memory and the resume
                // point in MusicaDosOutros can be set directly.
                if (req.downloadHandler is UnityEngine.Networking.DownloadHandlerAudioClip dl) { dl.compressed = false; dl.streamAudio = false; }
                yield return req.SendWebRequest();
                if (req.result != UnityEngine.Networking.UnityWebRequest.Result.Success) { falha = req.error; }
                else
                {
                    clip = UnityEngine.Networking.DownloadHandlerAudioClip.GetContent(req);
                }
            }
            if (clip != null && clip.loadState == AudioDataLoadState.Unloaded) { clip.LoadAudioData(); }
            // The caller checks for a Failed state; this only waits out Loading.
            while (clip != null && clip.loadState == AudioDataLoadState.Loading) { yield return null; }
            // Called exactly once; on failure the clip is null and falha holds the request error,
            // or null when the request succeeded.
            pronto(clip, falha);
        }

        private static void LiberarClip()
        {
            // The source is detached first so it never holds a destroyed clip.
            if (s_fonte && s_fonte.clip == s_clip) s_fonte.clip = null;
            if (s_clip != null) UnityEngine.Object.Destroy(s_clip);
            s_clip = null;
        }

        private static string NomeBonito(string arquivo)
        {
            // For example, "my_song.mp3" is shown as "my song".
            return System.IO.Path.GetFileNameWithoutExtension(arquivo).Replace('_', ' ').Trim();
        }
    }

    /// <summary>
    /// A música do bot de <b>outro</b> jogador tocando perto de você: lê o arquivo e a hora de início no
    /// ZDO do bot e toca a sua própria cópia do arquivo, a partir do ponto certo.
    ///
    /// O bot do jogador local <b>não</b> passa por aqui: o <see cref="MusicaBot"/> já toca ele.
    /// </summary>
    public class MusicaDosOutros : MonoBehaviour
    {
        /// <summary>Histerese: começa a tocar a 50 m e só para a 70 m.</summary>
        private const float DistanciaTocar = 50f;
        private const float DistanciaParar = 70f;

        private BotBody _corpo;
        private string _nome = "";
        private long _inicio;
        private AudioSource _fonte;
        private AudioClip _clip;
        private bool _carregando;
        private int _vez; // cada Parar vira a vez: a carga de antes termina, solta o pedido e não toca
        private float _proximaOlhada;
        private string _faltando; // o que eu ja reclamei que não tinha, sem ficar falando a cada 0,5 s

        void Awake()
        {
            _corpo = GetComponent<BotBody>();
        }

        void Update()
        {
            if (Time.time < _proximaOlhada) return; // o ZDO não fica mudando todo quadro: 2x por segundo basta
            _proximaOlhada = Time.time + 0.5f;

            // The local player's bot is handled by MusicaBot. Turning the option off stops
            // playback at the next check.
            if (_corpo == null || !_corpo.NView || !_corpo.NView.IsValid() || ZNet.instance == null || _corpo.EhDoJogadorLocal || !Plugin.MusicaDosOutros.Value)
            {
                Parar();
                return;
            }
            ZDO zdo = _corpo.NView.GetZDO();
            string nome = zdo.GetString(MusicaBot.ChaveMusica, "");
            long inicio = zdo.GetLong(MusicaBot.ChaveMusicaInicio, 0L);
            // The start time is part of the key, so the same file restarted by the owner restarts
            // here as well.
            if (nome != _nome || inicio != _inicio)
            {
                // Música nova (ou acabou): esquece o que estava tocando aqui e para tudo.
                Parar();
                _nome = nome ?? "";
                _inicio = inicio;
            }
            // An empty name means the owner stopped.
            if (_nome.Length == 0) return;

            // Distância de quem ouve: o jogador, senão a câmera.
            Vector3 voce = Player.m_localPlayer ? Player.m_localPlayer.transform.position : GameCamera.instance ? GameCamera.instance.transform.position : transform.position;
            float distancia = Vector3.Distance(voce, transform.position);

            // _carregando also marks "gave up" for a missing file or a finished track, so nothing
            // retries until the track changes. Walking past 70 m clears it, so coming back
            // retries.
            if (_fonte != null || _carregando)
            {
                if (distancia > DistanciaParar) { Parar(); return; }
                // Já tocando: só acompanha o volume das opções
                if (_fonte != null) _fonte.volume = Mathf.Clamp01(Plugin.MusicaVolume.Value);
                return;
            }
            // Between 50 and 70 m nothing new starts, but a track already playing keeps going.
            if (distancia > DistanciaTocar) return;
            // A negative value means the start is ahead of the local network clock, or ZNet is
            // gone; wait.
            if (SegundosDesdeOInicio() < 0f) return;
            StartCoroutine(CarregarETocar(_nome, _inicio));
        }

        private float SegundosDesdeOInicio()
        {
            if (ZNet.instance == null) return -1f;
            // Ticks are 100 ns, so a difference of 300,000,000 ticks is 30 s.
            return (float)((ZNet.instance.GetTime().Ticks - _inicio) / (double)System.TimeSpan.TicksPerSecond);
        }

        /// <summary>Abre a mesma música da pasta local e toca a partir do ponto em que o dono está.</summary>
        private IEnumerator CarregarETocar(string nome, long inicio)
        {
            // GetFileName drops any directories from the networked name, so only files directly in
            // the local folder are opened.
            string caminho = System.IO.Path.Combine(MusicaBot.Pasta, System.IO.Path.GetFileName(nome));
            if (!System.IO.File.Exists(caminho))
            {
                if (_faltando != nome) { _faltando = nome; Plugin.Log.LogInfo("Música do bot de outro jogador: não tenho " + nome + " na minha pasta 'musicas'."); }
                _carregando = true; // não tenta de novo a cada 0,5 s enquanto a música for a mesma
                yield break;
            }
            _carregando = true;
            AudioClip clip = null;
            int vez = _vez;
            yield return MusicaBot.CarregarClip(caminho, (AudioClip c, string e) => clip = c);
            if (vez == _vez) _carregando = false;
            // this == null is Unity's check for a component destroyed during the load.
            if (clip == null || clip.length <= 0f || vez != _vez || nome != _nome || inicio != _inicio || !Plugin.MusicaDosOutros.Value || this == null)
            {
                // Não abriu, parou ou a música mudou enquanto carregava, ou desligaram a opção
                if (clip) UnityEngine.Object.Destroy(clip);
                yield break;
            }

            float jatocado = SegundosDesdeOInicio();
            if (jatocado < 0f) jatocado = 0f;
            // The last second counts as finished; _carregando stays set so this start is not
            // retried.
            if (jatocado >= clip.length - 1f) // a música já acabou do lado do dono
            {
                UnityEngine.Object.Destroy(clip);
                _carregando = true;
                yield break;
            }

            _clip = clip;
            var alto = new GameObject("JarvisCompanion_MusicaDeOutro");
            alto.transform.SetParent(transform, false);
            alto.transform.localPosition = Vector3.up * 1.6f; // no peito do bot, igual o dele
            _fonte = alto.AddComponent<AudioSource>();
            _fonte.spatialBlend = 1f;
            _fonte.rolloffMode = AudioRolloffMode.Linear;
            _fonte.minDistance = 4f;
            _fonte.maxDistance = 40f;
            _fonte.outputAudioMixerGroup = SonsBot.GrupoSfx(); // volume de Sounds nas Opções do jogo também na música de outro jogador
            _fonte.clip = clip;
            _fonte.loop = false;
            _fonte.volume = Mathf.Clamp01(Plugin.MusicaVolume.Value);
            _fonte.Play();
            // Começa do ponto em que a música está no dono
            _fonte.timeSamples = Mathf.Clamp((int)(jatocado * clip.frequency), 0, clip.samples - 1);
            Plugin.Log.LogInfo(string.Format("Música do bot de {0}: {1} a partir de {2:0} s.", _corpo.NomeDono, nome, jatocado));
        }

        /// <summary>Para e solta o que estiver tocando ou carregando aqui.</summary>
        private void Parar()
        {
            _vez++; // senão uma carga antiga volta a por música que já foi embora
            _carregando = false;
            if (_fonte)
            {
                _fonte.Stop();
                _fonte.clip = null;
                UnityEngine.Object.Destroy(_fonte.gameObject);
            }
            _fonte = null;
            if (_clip) UnityEngine.Object.Destroy(_clip);
            _clip = null;
        }

        void OnDestroy()
        {
            Parar();
        }
    }
}
