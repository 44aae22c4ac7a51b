/*
 * Writes text files so the previous content survives as a .bak copy and unchanged content causes
 * no write, and turns arbitrary names into file names without Windows-forbidden characters.
 */
using System;
using System.IO;
using System.Text;

namespace JarvisCompanion.Core
{
    public static class BackupFile
    {
        public static void Gravar(string caminho, string conteudo)
        {
            string dir = Path.GetDirectoryName(caminho);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }

            if (File.Exists(caminho))
            {
                // Identical content returns early, so the .bak keeps the last real change.
                if (File.ReadAllText(caminho, Encoding.UTF8) == conteudo)
                {
                    return;
                }

                File.Copy(caminho, caminho + ".bak", true);
            }

            // The new text goes to a .tmp file first; the old file is deleted only after that
            // write has succeeded.
            string temp = caminho + ".tmp";
            File.WriteAllText(temp, conteudo, Encoding.UTF8);
            if (File.Exists(caminho))
            {
                File.Delete(caminho);
            }

            File.Move(temp, caminho);
        }

        public static string NomeSeguro(string nome)
        {
            if (string.IsNullOrWhiteSpace(nome))
            {
                return "sem-nome";
            }

            const string Proibidos = "<>:\"/\\|?*";
            StringBuilder sb = new StringBuilder();
            foreach (char c in nome.Trim())
            {
                // Example: " a/b?" becomes "a_b_".
                sb.Append(Proibidos.IndexOf(c) >= 0 || char.IsControl(c) ? '_' : c);
            }

            return sb.ToString();
        }
    }
}
