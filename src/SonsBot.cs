/*
 * Loads the companion's grunt sounds from a `sons` folder beside the plugin assembly and plays a
 * random one in 3D at a given transform. `Carregar` scans the folder and starts a coroutine on the
 * caller's MonoBehaviour. That coroutine decodes the files one by one into a shared clip list.
 * Until it finishes, `Tocar` picks only from the clips loaded so far. Playback uses a throwaway
 * AudioSource routed to the game's SFX mixer group, with a per-transform cooldown so one speaker
 * can't stack grunts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;

namespace JarvisCompanion
{
    /// <summary>Os grunhidos do companheiro: arquivos .ogg/.wav/.mp3 soltos na pasta sons/
    /// (pode trocar, acrescentar, tirar).</summary>
    public static class SonsBot
    {
        private static readonly List<AudioClip> s_sons = new List<AudioClip>();
        private static readonly Dictionary<int, float> s_proximo = new Dictionary<int, float>();
        private static int s_ultimo = -1;

        /// <summary>
        /// If the assembly location has no directory, this falls back to a relative `sons` path.
        /// </summary>
        public static string Pasta => Path.Combine(Path.GetDirectoryName(typeof(SonsBot).Assembly.Location) ?? "", "sons");

        public static void Carregar(MonoBehaviour dono)
        {
            try
            {
                // The folder is created even when empty. The extension test is case-insensitive,
                // so `.OGG` files are included too.
                Directory.CreateDirectory(Pasta);
                List<string> arquivos = new List<string>();
                foreach (string f in Directory.GetFiles(Pasta))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (ext == ".ogg" || ext == ".wav" || ext == ".mp3")
                        arquivos.Add(f);
                }
                if (arquivos.Count == 0)
                {
                    Plugin.Log.LogInfo("Sons do bot: nenhum arquivo em " + Pasta + " (ele só fala no balão).");
                    return;
                }
                dono.StartCoroutine(CarregarTodos(arquivos));
            }
            catch (Exception exc)
            {
                Plugin.Log.LogWarning("Sons do bot: não deu pra ler a pasta: " + exc.Message);
            }
        }

        private static IEnumerator CarregarTodos(List<string> arquivos)
        {
            foreach (string arquivo in arquivos)
            {
                string ext = Path.GetExtension(arquivo).ToLowerInvariant();
                // Anything other than `.wav` or `.mp3` is decoded as Ogg Vorbis, which matches the
                // three accepted extensions.
                AudioType tipo = ext == ".wav" ? AudioType.WAV : ext == ".mp3" ? AudioType.MPEG : AudioType.OGGVORBIS;
                using UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip("file:///" + arquivo.Replace('\\', '/'), tipo);
                yield return req.SendWebRequest();
                if (req.result != UnityWebRequest.Result.Success)
                {
                    Plugin.Log.LogWarning("Sons do bot: não abriu " + Path.GetFileName(arquivo) + ": " + req.error);
                    continue;
                }
                AudioClip clip = DownloadHandlerAudioClip.GetContent(req);
                // Clips that decode to null or zero length are skipped silently, with no warning
                // logged.
                if (clip == null || clip.length <= 0f) continue;
                clip.name = Path.GetFileNameWithoutExtension(arquivo);
                s_sons.Add(clip);
            }
            Plugin.Log.LogInfo(string.Format("Sons do bot: {0} som(ns) carregado(s) de {1}.", s_sons.Count, Pasta));
        }

        /// <summary>Toca um som dela. Não repete quase no mesmo instante pra não virar tiroteio.</summary>
        public static void Tocar(Transform boca)
        {
            if (!Plugin.SonsLigados.Value || s_sons.Count == 0 || boca == null) return;
            int chave = boca.GetInstanceID();
            // The cooldown is keyed per transform instance, so different speakers don't block each
            // other. After a sound plays, the same transform stays quiet for 1.5 seconds.
            if (s_proximo.TryGetValue(chave, out float quando) && Time.time < quando) return;
            s_proximo[chave] = Time.time + 1.5f;

            int i = UnityEngine.Random.Range(0, s_sons.Count);
            // Avoids repeating the last clip by stepping to the next one with wrap-around. For
            // example, with 3 clips and last index 2, a roll of 2 becomes (2+1)%3 = 0. `s_ultimo`
            // is shared by all speakers.
            if (s_sons.Count > 1 && i == s_ultimo) i = (i + 1) % s_sons.Count;
            s_ultimo = i;

            AudioClip clip = s_sons[i];
            GameObject alto = new GameObject("JarvisCompanion_Resmungo");
            alto.transform.SetParent(boca, false);
            // The source sits 1.6 units above the given transform and follows it as a child.
            alto.transform.localPosition = Vector3.up * 1.6f;
            AudioSource fala = alto.AddComponent<AudioSource>();
            fala.clip = clip;
            fala.volume = Mathf.Clamp01(Plugin.SonsVolume.Value);
            fala.pitch = UnityEngine.Random.Range(0.94f, 1.06f);
            fala.spatialBlend = 1f;   // 3D
            fala.rolloffMode = AudioRolloffMode.Linear;
            fala.minDistance = 2f;
            fala.maxDistance = 25f;
            fala.outputAudioMixerGroup = GrupoSfx();
            fala.Play();
            // Playback at a higher pitch finishes sooner, so the lifetime is divided by pitch. For
            // example, a 2 s clip at pitch 0.95 lasts about 2.11 s, and the object is destroyed
            // after about 2.31 s.
            UnityEngine.Object.Destroy(alto, clip.length / fala.pitch + 0.2f);
        }

        private static AudioMixerGroup s_grupoSfx;
        private static bool s_procurouGrupo;

        internal static AudioMixerGroup GrupoSfx()
        {
            // Only a successful lookup is cached. If the mixer isn't ready, null is returned and
            // the next call tries again. If no group matches "SFX", null is cached for good.
            if (s_procurouGrupo) return s_grupoSfx;
            if (AudioMan.instance == null || AudioMan.instance.m_masterMixer == null) return null;   // ainda não montou o mixer: tenta de novo depois
            s_procurouGrupo = true;
            AudioMixerGroup[] grupos = AudioMan.instance.m_masterMixer.FindMatchingGroups("SFX");
            s_grupoSfx = grupos != null && grupos.Length > 0 ? grupos[0] : null;
            return s_grupoSfx;
        }
    }
}
