// Stand-in for OpenCASCADE's RWStl package (.NET binding): reads real ASCII and binary STL files into
// a Poly_Triangulation, merging coincident nodes as OCCT does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using gp;
using OSD;
using Poly;

namespace RWStl
{
    public static partial class RWStl
    {
        /// <summary>The triangulation of the file, or null when it cannot be read.</summary>
        public static Poly_Triangulation ReadFile(OSD_Path path)
        {
            byte[] data;
            try { data = File.ReadAllBytes(path?.StandIn_FullPath ?? ""); } catch (Exception) { return null; }
            var tris = new List<double[]>(); // 9 coordinates per triangle
            bool binary = data.Length >= 84 && 84 + 50L * BitConverter.ToUInt32(data, 80) == data.Length;
            if (binary)
            {
                uint n = BitConverter.ToUInt32(data, 80);
                for (int t = 0; t < n; t++)
                {
                    var c = new double[9];
                    for (int k = 0; k < 9; k++) c[k] = BitConverter.ToSingle(data, 84 + 50 * t + 12 + 4 * k);
                    tris.Add(c);
                }
            }
            else
            {
                var v = new List<double>();
                foreach (var raw in Encoding.ASCII.GetString(data).Split('\n'))
                {
                    var tok = raw.Trim().Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (tok.Length == 4 && tok[0].Equals("vertex", StringComparison.OrdinalIgnoreCase))
                        for (int k = 1; k <= 3; k++)
                            v.Add(double.Parse(tok[k], NumberStyles.Float, CultureInfo.InvariantCulture));
                    else if (tok.Length >= 1 && tok[0].Equals("endfacet", StringComparison.OrdinalIgnoreCase))
                    {
                        if (v.Count == 9) tris.Add(v.ToArray());
                        v.Clear();
                    }
                }
            }
            if (tris.Count == 0) return null;
            var index = new Dictionary<Tuple<double, double, double>, int>();
            var nodes = new List<gp_Pnt>();
            var triIdx = new List<int[]>();
            foreach (var c in tris)
            {
                var ids = new int[3];
                for (int k = 0; k < 3; k++)
                {
                    var key = Tuple.Create(c[3 * k], c[3 * k + 1], c[3 * k + 2]);
                    if (!index.TryGetValue(key, out ids[k])) { nodes.Add(new gp_Pnt(key.Item1, key.Item2, key.Item3)); index[key] = ids[k] = nodes.Count; }
                }
                if (ids[0] != ids[1] && ids[1] != ids[2] && ids[0] != ids[2]) triIdx.Add(ids);
            }
            var res = new Poly_Triangulation(nodes.Count, triIdx.Count, false);
            for (int i = 0; i < nodes.Count; i++) res.SetNode(i + 1, nodes[i]);
            for (int i = 0; i < triIdx.Count; i++) res.SetTriangle(i + 1, new Poly_Triangle(triIdx[i][0], triIdx[i][1], triIdx[i][2]));
            return res;
        }
    }
}
