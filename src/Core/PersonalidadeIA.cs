namespace JarvisCompanion.Core
{
    /// <summary>Jeito de falar da IA (o nome em minúsculas vai pro ConversaIA.JeitoDe).</summary>
    public enum PersonalidadeIA
    {
        Zoeiro,
        Serio,
        Pirata,
        Rabugento,
        PuxaSaco
    }

    /// <summary>Trava de spoiler da IA (o nome em minúsculas vai pro ConversaIA.RegraDeSpoiler).</summary>
    public enum SpoilerIA
    {
        Perguntar,
        Livre,
        Nunca
    }
}
