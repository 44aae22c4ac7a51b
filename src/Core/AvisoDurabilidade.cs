/*
 * Turns a durability percentage into one-time alerts at the marks in Marcas and at zero, with the
 * caller carrying the last announced mark between calls.
 */
namespace JarvisCompanion.Core
{
    public static class AvisoDurabilidade
    {
        public static readonly int[] Marcas = { 50, 40, 30, 20, 10 };
        public const int Nenhuma = 101;

        public static int Proximo(float porcento, int ultimo, out int novoUltimo)
        {
            novoUltimo = ultimo;

            // Going back above 50 sets Nenhuma, which re-arms every mark.
            if (porcento > 50f)
            {
                novoUltimo = Nenhuma;
                return -1;
            }

            if (porcento <= 0f)
            {
                if (ultimo > 0)
                {
                    novoUltimo = 0;
                    return 0;
                }

                return -1;
            }

            int marca = -1;
            // Marcas is descending, so the last match is the smallest mark at or above porcento:
            // 25 gives 30, and a later 22 also gives 30, which is not below ultimo, so -1.
            foreach (int m in Marcas)
            {
                if (porcento <= m)
                {
                    marca = m;
                }
            }

            if (marca >= 0 && marca < ultimo)
            {
                novoUltimo = marca;
                return marca;
            }

            return -1;
        }

        public static bool PedeConserto(int marca)
        {
            return marca >= 0 && marca <= 30;
        }
    }
}
