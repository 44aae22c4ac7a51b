namespace JarvisCompanion.Core
{
    /// <summary>Quanto sobrou de uma comida. Cresce conforme acaba (o AvisoComida compara com &gt;).</summary>
    public enum NivelComida
    {
        Normal,
        Metade,
        Acabando,
        Acabou
    }
}
