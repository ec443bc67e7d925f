// Stand-in for OpenCASCADE's Plate package (.NET binding): the thin-plate solve is not rebuilt. The
// plate keeps its constraints and, when solved, passes through them with the polynomial of fewest terms
// (monomials by rising degree, each kept when it is independent of those before); UVBox spans the constraints.
using System;
using System.Collections.Generic;
using System.Linq;
using Standard;
using gp;

namespace Plate
{
    public partial class Plate_PinpointConstraint : Standard_Transient
    {
        internal readonly gp_XY uv; internal readonly gp_XYZ value; internal readonly int iu, iv;
        public Plate_PinpointConstraint(gp_XY point2d, gp_XYZ imposedValue, int iu, int iv) { uv = point2d; value = imposedValue; this.iu = iu; this.iv = iv; }
        public gp_XY Pnt2d() => uv;
        public gp_XYZ Value() => value;
        public int Idu() => iu;
        public int Idv() => iv;
    }

    public partial class Plate_Plate : Standard_Transient
    {
        readonly List<Plate_PinpointConstraint> constraints = new List<Plate_PinpointConstraint>();
        readonly List<(int a, int b, double[] c)> terms = new List<(int, int, double[])>();
        double cu, cv, scale = 1;
        bool done;
        public Plate_Plate() { }
        public void Load(Plate_PinpointConstraint c) { constraints.Add(c); done = false; }

        /// <summary>The derivative (du, dv) of x^a y^b at (x, y).</summary>
        static double Mono(int a, int b, int du, int dv, double x, double y)
        {
            if (du > a || dv > b) return 0;
            double f = 1;
            for (int k = 0; k < du; k++) f *= a - k;
            for (int k = 0; k < dv; k++) f *= b - k;
            return f * Math.Pow(x, a - du) * Math.Pow(y, b - dv);
        }

        /// <summary>
        /// Chooses one monomial per constraint (in coordinates centred and scaled on the constraints' box), then
        /// solves for the coefficients in the least-squares sense (exactly when as many terms as constraints were found).
        /// </summary>
        public void SolveTI(int order, double anisotropy)
        {
            // The order and anisotropy arguments are ignored here, unlike OpenCASCADE, which uses
            // them to solve for a thin-plate surface of least bending energy. This stub instead
            // takes monomials by rising degree, keeping each one whose column stays independent
            // after Gram-Schmidt against those already kept. It then solves the normal equations
            // for that polynomial, which passes through the pinpoint values and derivatives.
            terms.Clear();
            int n = constraints.Count;
            done = n > 0;
            if (!done) return;
            double u0 = 0, u1 = 0, v0 = 0, v1 = 0; UVBox(ref u0, ref u1, ref v0, ref v1);
            cu = (u0 + u1) / 2; cv = (v0 + v1) / 2; scale = Math.Max(Math.Max(u1 - u0, v1 - v0) / 2, 1e-12);
            var rows = constraints.Select(c => (x: (c.uv.X() - cu) / scale, y: (c.uv.Y() - cv) / scale, c.iu, c.iv)).ToArray();
            var basis = new List<double[]>(); var cols = new List<double[]>(); var kept = new List<(int, int)>();
            for (int deg = 0; kept.Count < n && deg <= n + 4; deg++)
                for (int b = 0; b <= deg && kept.Count < n; b++)
                {
                    var col = rows.Select(r => Mono(deg - b, b, r.iu, r.iv, r.x, r.y)).ToArray();
                    var q = (double[])col.Clone();
                    for (int pass = 0; pass < 2; pass++)
                        foreach (var e in basis) { double d = q.Zip(e, (x, y) => x * y).Sum(); for (int i = 0; i < n; i++) q[i] -= d * e[i]; }
                    double len = Math.Sqrt(q.Sum(x => x * x));
                    if (len <= 1e-9 * Math.Max(1, Math.Sqrt(col.Sum(x => x * x)))) continue;
                    basis.Add(q.Select(x => x / len).ToArray()); cols.Add(col); kept.Add((deg - b, b));
                }
            int m = kept.Count;
            var rhs = constraints.Select((c, i) => new[] { c.value.X(), c.value.Y(), c.value.Z() }.Select(x => x * Math.Pow(scale, rows[i].iu + rows[i].iv)).ToArray()).ToArray();
            var ata = new double[m, m + 3];
            for (int j = 0; j < m; j++)
            {
                for (int k = 0; k < m; k++) ata[j, k] = Enumerable.Range(0, n).Sum(i => cols[j][i] * cols[k][i]);
                for (int d = 0; d < 3; d++) ata[j, m + d] = Enumerable.Range(0, n).Sum(i => cols[j][i] * rhs[i][d]);
            }
            for (int p = 0; p < m; p++)
            {   // Gauss-Jordan elimination with partial pivoting
                int best = Enumerable.Range(p, m - p).OrderByDescending(r => Math.Abs(ata[r, p])).First();
                for (int k = 0; k < m + 3; k++) { var t = ata[p, k]; ata[p, k] = ata[best, k]; ata[best, k] = t; }
                for (int r = 0; r < m; r++)
                {
                    if (r == p) continue;
                    double f = ata[r, p] / ata[p, p];
                    for (int k = p; k < m + 3; k++) ata[r, k] -= f * ata[p, k];
                }
            }
            for (int j = 0; j < m; j++) terms.Add((kept[j].Item1, kept[j].Item2, Enumerable.Range(0, 3).Select(d => ata[j, m + d] / ata[j, j]).ToArray()));
        }
        public bool IsDone() => done;
        public gp_XYZ EvaluateDerivative(gp_XY uv, int iu, int iv)
        {
            double x = (uv.X() - cu) / scale, y = (uv.Y() - cv) / scale, f = Math.Pow(scale, -(iu + iv));
            var r = new double[3];
            foreach (var (a, b, c) in terms) { double m = Mono(a, b, iu, iv, x, y) * f; for (int d = 0; d < 3; d++) r[d] += c[d] * m; }
            return new gp_XYZ(r[0], r[1], r[2]);
        }
        public gp_XYZ Evaluate(gp_XY uv) => EvaluateDerivative(uv, 0, 0);
        public void UVBox(ref double umin, ref double umax, ref double vmin, ref double vmax)
        {
            if (constraints.Count == 0) return;
            umin = constraints.Min(c => c.uv.X()); umax = constraints.Max(c => c.uv.X());
            vmin = constraints.Min(c => c.uv.Y()); vmax = constraints.Max(c => c.uv.Y());
        }
    }
}
