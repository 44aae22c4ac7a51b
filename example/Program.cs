// The start: reads lines from a script file (argument) or stdin and plays them in the world Mundo sets up.
using System.IO;

namespace JarvisCompanion.Exemplo
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            TextReader entrada = args.Length > 0 ? File.OpenText(args[0]) : System.Console.In;
            string pasta = System.Environment.GetEnvironmentVariable("JARVIS_DADOS") ?? Path.Combine(Path.GetTempPath(), "jarvis-exemplo");
            string lingua = System.Environment.GetEnvironmentVariable("JARVIS_LINGUA") ?? "Portuguese_Brazilian";   // the game's language, as picked in Settings
            Mundo mundo = Mundo.Criar(pasta, lingua: lingua);
            string linha;
            while ((linha = entrada.ReadLine()) != null)
                mundo.Linha(linha);
            mundo.Fim();
        }
    }
}
