/*
 * Stores at most one home position per world id. Marcar sets or replaces it and ignores non-finite
 * coordinates, Onde returns a copy or null, and ParaTexto and DeTexto convert the map to and from
 * semicolon-separated world:x:y:z entries with two decimals in invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JarvisCompanion.Core
{
    public class CasasBot
    {
        private readonly Dictionary<long, float[]> _casas = new Dictionary<long, float[]>();

        public int Quantas
        {
            get { return _casas.Count; }
        }

        public bool Tem(long mundo)
        {
            return _casas.ContainsKey(mundo);
        }

        public float[] Onde(long mundo)
        {
            float[] v;
            // Returns a copy so callers cannot change the stored position; null means the world
            // has no home.
            return _casas.TryGetValue(mundo, out v) ? (float[])v.Clone() : null;
        }

        public void Marcar(long mundo, float x, float y, float z)
        {
            if (float.IsNaN(x) || float.IsNaN(y) || float.IsNaN(z)
                || float.IsInfinity(x) || float.IsInfinity(y) || float.IsInfinity(z))
            {
                return;
            }

            // Replaces any earlier home of the same world.
            _casas[mundo] = new[] { x, y, z };
        }

        public bool Tirar(long mundo)
        {
            return _casas.Remove(mundo);
        }

        public string ParaTexto()
        {
            StringBuilder sb = new StringBuilder();
            // Dictionary enumeration order is not specified, so the order of entries in the text
            // is not guaranteed.
            foreach (KeyValuePair<long, float[]> kv in _casas)
            {
                if (sb.Length > 0)
                {
                    sb.Append(';');
                }

                sb.Append(kv.Key.ToString(CultureInfo.InvariantCulture)).Append(':')
                    .Append(kv.Value[0].ToString("0.##", CultureInfo.InvariantCulture)).Append(':')
                    .Append(kv.Value[1].ToString("0.##", CultureInfo.InvariantCulture)).Append(':')
                    .Append(kv.Value[2].ToString("0.##", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        public static CasasBot DeTexto(string texto)
        {
            CasasBot c = new CasasBot();
            if (string.IsNullOrWhiteSpace(texto))
            {
                return c;
            }

            // Malformed entries are skipped; valid ones go through Marcar, so non-finite values
            // are dropped and a later entry for the same world replaces an earlier one, as in
            // "1:0:0:0;1:5:0:0", which keeps 5,0,0.
            foreach (string parte in texto.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = parte.Split(':');
                long mundo;
                float x, y, z;
                if (p.Length == 4
                    && long.TryParse(p[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out mundo)
                    && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                    && float.TryParse(p[3], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                {
                    c.Marcar(mundo, x, y, z);
                }
            }

            return c;
        }
    }
}
