/*
 * Translates English words in a command argument array into Portuguese command words. Only the
 * second element is looked up as a command and the third as an argument, both case-insensitively;
 * other elements and unknown words are kept exactly as typed.
 */
using System;
using System.Collections.Generic;

namespace JarvisCompanion.Core
{
    public static class ComandosIngles
    {
        /// <summary>
        /// Several English synonyms map to one Portuguese command, such as stay, wait and hold to
        /// ficar.
        /// </summary>
        private static readonly Dictionary<string, string> s_comando = new Dictionary<string, string>
        {
            { "follow", "seguir" }, { "come", "seguir" },
            { "stay", "ficar" }, { "wait", "ficar" }, { "hold", "ficar" },
            { "home", "casa" }, { "base", "casa" }, { "guardhome", "casa" },
            { "collect", "coletar" }, { "loot", "coletar" }, { "pickup", "coletar" },
            { "chest", "bau" }, { "store", "guardar" }, { "deposit", "guardar" }, { "stash", "guardar" },
            { "repair", "consertar" }, { "fix", "consertar" },
            { "boat", "barco" }, { "board", "barco" }, { "embark", "barco" },
            { "leave", "sair" }, { "disembark", "sair" }, { "exit", "sair" },
            { "play", "toca" }, { "music", "musica" }, { "next", "proxima" }, { "skip", "proxima" }, { "stop", "para" },
            { "journal", "diario" }, { "diary", "diario" },
            { "photo", "pose" }, { "picture", "pose" }, { "close", "perto" }, { "near", "perto" }, { "far", "longe" },
            { "train", "treinar" }, { "training", "treinar" }, { "spar", "treinar" },
            { "cart", "carroca" }, { "pull", "carroca" }, { "release", "solta" }, { "unhitch", "solta" }, { "drop", "solta" },
            { "skills", "habilidades" }, { "skill", "habilidades" },
            { "mode", "modo" }, { "style", "estilo" },
            { "stopwork", "paratrabalho" }, { "commands", "help" }
        };

        /// <summary>
        /// Applied to the third element whatever the command is, so "mode passive" becomes "modo
        /// tranquilo".
        /// </summary>
        private static readonly Dictionary<string, string> s_argumento = new Dictionary<string, string>
        {
            { "music", "musica" }, { "songs", "musica" }, { "song", "musica" },
            { "calm", "tranquilo" }, { "passive", "tranquilo" }, { "peaceful", "tranquilo" },
            { "protect", "proteger" }, { "guard", "proteger" }, { "defend", "proteger" },
            { "hunt", "cacar" },
            { "aggressive", "agressivo" }, { "balanced", "equilibrado" }, { "defensive", "defensivo" }
        };

        public static string[] Normalizar(string[] args)
        {
            if (args == null)
            {
                return new string[0];
            }

            // Works on a copy, so the caller's array is unchanged, and index 0 is never
            // translated.
            string[] r = (string[])args.Clone();
            string v;
            // Example: a second element "Follow" becomes "seguir"; a word not in the table keeps
            // its original case.
            if (r.Length >= 2 && r[1] != null && s_comando.TryGetValue(r[1].ToLowerInvariant(), out v))
            {
                r[1] = v;
            }

            if (r.Length >= 3 && r[2] != null && s_argumento.TryGetValue(r[2].ToLowerInvariant(), out v))
            {
                r[2] = v;
            }

            return r;
        }
    }
}
