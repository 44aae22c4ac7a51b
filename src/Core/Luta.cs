using System.Globalization;
using System.Text;

namespace JarvisCompanion.Core
{
    /// <summary>Quem o bot ataca.</summary>
    public enum ModoLuta
    {
        Tranquilo,
        Proteger,
        Cacar
    }

    /// <summary>Como o bot luta.</summary>
    public enum EstiloLuta
    {
        Agressivo,
        Equilibrado,
        Defensivo
    }

    /// <summary>
    /// Números de um jeito de lutar. Chances e vida/stamina são frações 0..1; a pausa é em segundos.
    /// </summary>
    public sealed class JeitoDeLutar
    {
        public readonly float ChanceBloquear;
        public readonly float VidaPraRecuar;
        public readonly float PausaEntreGolpes;
        public readonly float ReservaStamina;
        public readonly float ChanceGolpeForte;
        public readonly bool SoContraAtaca;

        public JeitoDeLutar(float chanceBloquear, float vidaPraRecuar, float pausaEntreGolpes,
            float reservaStamina, float chanceGolpeForte, bool soContraAtaca)
        {
            ChanceBloquear = chanceBloquear;
            VidaPraRecuar = vidaPraRecuar;
            PausaEntreGolpes = pausaEntreGolpes;
            ReservaStamina = reservaStamina;
            ChanceGolpeForte = chanceGolpeForte;
            SoContraAtaca = soContraAtaca;
        }
    }

    /// <summary>
    /// Regras de luta: nomes dos modos e estilos, quem é alvo, até onde vai atrás e o jeito de
    /// lutar de cada estilo.
    /// </summary>
    public static class Luta
    {
        // Proteger pega monstros até 10 m da âncora; caçar vai até 30 m, bichos também.
        private const float RaioProteger = 10f;
        private const float RaioCacar = 30f;

        // Fica cauteloso abaixo de 35% de vida e só sai acima de 60%, pra não ficar trocando.
        private const float EntraCauteloso = 0.35f;
        private const float SaiCauteloso = 0.6f;

        private static readonly JeitoDeLutar s_agressivo = new JeitoDeLutar(0.25f, 0.1f, 0.1f, 0.05f, 0.6f, false);
        private static readonly JeitoDeLutar s_equilibrado = new JeitoDeLutar(0.6f, 0.2f, 0.35f, 0.15f, 0.35f, false);
        private static readonly JeitoDeLutar s_defensivo = new JeitoDeLutar(0.85f, 0.3f, 0.6f, 0.25f, 0.2f, true);
        private static readonly JeitoDeLutar s_defensivoCauteloso = new JeitoDeLutar(0.95f, 0.3f, 0.8f, 0.3f, 0.1f, true);

        /// <summary>Id estável, minúsculo e sem acento (é o que o BotState salva).</summary>
        public static string Nome(ModoLuta modo)
        {
            switch (modo)
            {
                case ModoLuta.Tranquilo: return "tranquilo";
                case ModoLuta.Cacar: return "cacar";
                default: return "proteger";
            }
        }

        public static string Nome(EstiloLuta estilo)
        {
            switch (estilo)
            {
                case EstiloLuta.Agressivo: return "agressivo";
                case EstiloLuta.Defensivo: return "defensivo";
                default: return "equilibrado";
            }
        }

        /// <summary>Lê o modo em pt (com ou sem acento), en ou es. Falso se não conhece.</summary>
        public static bool LerModo(string texto, out ModoLuta modo)
        {
            switch (Normalizar(texto))
            {
                case "tranquilo":
                case "calm":
                case "passive":
                case "passivo":
                    modo = ModoLuta.Tranquilo;
                    return true;
                case "proteger":
                case "protect":
                    modo = ModoLuta.Proteger;
                    return true;
                case "cacar":
                case "hunt":
                case "cazar":
                    modo = ModoLuta.Cacar;
                    return true;
            }
            modo = ModoLuta.Proteger;
            return false;
        }

        public static bool LerEstilo(string texto, out EstiloLuta estilo)
        {
            switch (Normalizar(texto))
            {
                case "agressivo":
                case "aggressive":
                case "agresivo":
                    estilo = EstiloLuta.Agressivo;
                    return true;
                case "equilibrado":
                case "balanced":
                    estilo = EstiloLuta.Equilibrado;
                    return true;
                case "defensivo":
                case "defensive":
                    estilo = EstiloLuta.Defensivo;
                    return true;
            }
            estilo = EstiloLuta.Equilibrado;
            return false;
        }

        /// <summary>Nome pra mostrar, no idioma do jogo.</summary>
        public static string NaTela(ModoLuta modo)
        {
            switch (modo)
            {
                case ModoLuta.Tranquilo: return Tr.T("tranquilo");
                case ModoLuta.Cacar: return Tr.T("caçar");
                default: return Tr.T("proteger");
            }
        }

        public static string NaTela(EstiloLuta estilo)
        {
            switch (estilo)
            {
                case EstiloLuta.Agressivo: return Tr.T("agressivo");
                case EstiloLuta.Defensivo: return Tr.T("defensivo");
                default: return Tr.T("equilibrado");
            }
        }

        /// <summary>
        /// Vale atacar? Quem já atacou sempre vale. Tranquilo: só esses. Proteger: monstros (não
        /// bichos) até 10 m da âncora. Caçar: qualquer um até 30 m.
        /// </summary>
        public static bool EhAlvo(ModoLuta modo, float distAncora, bool animal, bool agressor)
        {
            if (agressor)
            {
                return true;
            }
            switch (modo)
            {
                case ModoLuta.Proteger: return !animal && distAncora <= RaioProteger;
                case ModoLuta.Cacar: return distAncora <= RaioCacar;
                default: return false;
            }
        }

        /// <summary>
        /// Até onde (da âncora) o bot vai atrás de um inimigo. Passa do raio de alvo do modo com
        /// folga pro alcance da arma e pra perseguição.
        /// </summary>
        public static float Coleira(ModoLuta modo)
        {
            switch (modo)
            {
                case ModoLuta.Tranquilo: return 20f;
                case ModoLuta.Cacar: return 40f;
                default: return 25f;
            }
        }

        /// <summary>Histerese na fração de vida: entra abaixo de 35%, sai acima de 60%.</summary>
        public static bool Cauteloso(bool estava, float vidaPct)
        {
            return estava ? vidaPct <= SaiCauteloso : vidaPct < EntraCauteloso;
        }

        /// <summary>O jeito do estilo; cauteloso puxa um passo pro defensivo.</summary>
        public static JeitoDeLutar JeitoAgora(EstiloLuta estilo, bool cauteloso)
        {
            switch (estilo)
            {
                case EstiloLuta.Agressivo: return cauteloso ? s_equilibrado : s_agressivo;
                case EstiloLuta.Defensivo: return cauteloso ? s_defensivoCauteloso : s_defensivo;
                default: return cauteloso ? s_defensivo : s_equilibrado;
            }
        }

        // Minúsculo, sem espaços nas pontas e sem acentos ("Caçar" -> "cacar").
        private static string Normalizar(string texto)
        {
            if (texto == null)
            {
                return "";
            }
            string d = texto.Trim().ToLowerInvariant().Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder(d.Length);
            foreach (char c in d)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
