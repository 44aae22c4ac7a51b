/*
 * Plain mutable container of scene details such as time of day, rain, language, names, biome,
 * health percentages, gear, creatures, bosses, recipes and memories; it has no behavior, health
 * percentages start at 100 and most text fields start empty.
 */
using System.Collections.Generic;

namespace JarvisCompanion.Core
{
    public class ContextoIA
    {
        public bool Noite;
        public bool Chovendo;
        public string Lingua = "Portuguese_Brazilian";
        public string NomeBot = "Bot";
        public string NomeDono = "";
        public string Bioma = "";
        public int VidaBotPct = 100;
        public int VidaDonoPct = 100;
        public string Situacao = "";
        public string Equipado = "";
        public string Bichos = "";
        public string Personalidade = "Zoeiro";
        public string ChefesMortos = "";
        public string EquipadoDono = "";
        public string MochilaDono = "";
        public string Receitas = "";
        public List<string> Memorias = new List<string>();
        public string Estado = "";
        public string Spoiler = "Perguntar";
    }
}
