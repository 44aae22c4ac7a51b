/*
 * Keeps a list of chest positions per world id, treating any point within Tolerancia of a stored
 * one in the same world as the same chest. Alternar toggles a spot, Tirar removes one, DoMundo and
 * the counters query the list, and ParaTexto and DeTexto convert it to and from
 * semicolon-separated world:x:y:z entries. Both paths that add, Alternar and DeTexto, refuse a
 * point that already matches, so no two entries of one world lie within Tolerancia of each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JarvisCompanion.Core
{
    public class BausBot
    {
        public const float Tolerancia = 0.5f;
        private readonly List<KeyValuePair<long, float[]>> _baus = new List<KeyValuePair<long, float[]>>();

        public int Quantos
        {
            get { return _baus.Count; }
        }

        public int QuantosNoMundo(long mundo)
        {
            int n = 0;
            foreach (KeyValuePair<long, float[]> p in _baus)
            {
                if (p.Key == mundo)
                {
                    n++;
                }
            }

            return n;
        }

        public List<float[]> DoMundo(long mundo)
        {
            List<float[]> e = new List<float[]>();
            foreach (KeyValuePair<long, float[]> p in _baus)
            {
                if (p.Key == mundo)
                {
                    // Each array is copied so callers cannot change stored positions.
                    e.Add((float[])p.Value.Clone());
                }
            }

            return e;
        }

        /// <summary>
        /// Returns the index of the first entry of that world within Tolerancia, or -1; comparing
        /// the squared distance with Tolerancia squared avoids a square root.
        /// </summary>
        private int Indice(long mundo, float x, float y, float z)
        {
            for (int i = 0; i < _baus.Count; i++)
            {
                if (_baus[i].Key != mundo)
                {
                    continue;
                }

                float[] b = _baus[i].Value;
                float dx = b[0] - x, dy = b[1] - y, dz = b[2] - z;
                if (dx * dx + dy * dy + dz * dz <= Tolerancia * Tolerancia)
                {
                    return i;
                }
            }

            return -1;
        }

        public bool Tem(long mundo, float x, float y, float z)
        {
            return Indice(mundo, x, y, z) >= 0;
        }

        /// <summary>
        /// Returns true only when a chest was added; false means either the point was not finite or
        /// an existing nearby chest was removed.
        /// </summary>
        public bool Alternar(long mundo, float x, float y, float z)
        {
            if (!Valido(x, y, z))
            {
                return false;
            }

            int i = Indice(mundo, x, y, z);
            if (i >= 0)
            {
                _baus.RemoveAt(i);
                return false;
            }

            _baus.Add(new KeyValuePair<long, float[]>(mundo, new[] { x, y, z }));
            return true;
        }

        public bool Tirar(long mundo, float x, float y, float z)
        {
            int i = Indice(mundo, x, y, z);
            if (i < 0)
            {
                return false;
            }

            _baus.RemoveAt(i);
            return true;
        }

        private static bool Valido(float x, float y, float z)
        {
            return !float.IsNaN(x) && !float.IsNaN(y) && !float.IsNaN(z)
                && !float.IsInfinity(x) && !float.IsInfinity(y) && !float.IsInfinity(z);
        }

        /// <summary>
        /// Coordinates keep two decimals in invariant culture, so a reload can shift a point by up
        /// to 0.005, well inside Tolerancia.
        /// </summary>
        public string ParaTexto()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<long, float[]> p in _baus)
            {
                if (sb.Length > 0)
                {
                    sb.Append(';');
                }

                sb.Append(p.Key.ToString(CultureInfo.InvariantCulture)).Append(':')
                    .Append(p.Value[0].ToString("0.##", CultureInfo.InvariantCulture)).Append(':')
                    .Append(p.Value[1].ToString("0.##", CultureInfo.InvariantCulture)).Append(':')
                    .Append(p.Value[2].ToString("0.##", CultureInfo.InvariantCulture));
            }

            return sb.ToString();
        }

        public static BausBot DeTexto(string texto)
        {
            BausBot c = new BausBot();
            if (string.IsNullOrWhiteSpace(texto))
            {
                return c;
            }

            // Malformed entries, non-finite values and points matching an earlier entry are
            // skipped; "7:10:64.5:-3;7:10.2:64.5:-3" loads one chest, since the second point is
            // 0.2 away.
            foreach (string parte in texto.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] p = parte.Split(':');
                long mundo;
                float x, y, z;
                if (p.Length == 4
                    && long.TryParse(p[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out mundo)
                    && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                    && float.TryParse(p[3], NumberStyles.Float, CultureInfo.InvariantCulture, out z)
                    && Valido(x, y, z) && !c.Tem(mundo, x, y, z))
                {
                    c._baus.Add(new KeyValuePair<long, float[]>(mundo, new[] { x, y, z }));
                }
            }

            return c;
        }
    }
}
