// Stand-in for OpenCASCADE's GProp package (.NET binding): global properties accumulated from
// simplices (segments, triangles, tetrahedra) exactly: mass, centre of mass, moments of inertia.
using gp;
using Standard;

namespace GProp
{
    public partial class GProp_GProps : Standard_Transient
    {
        double mass;
        readonly double[] first = new double[3];      // integral of x
        readonly double[,] second = new double[3, 3]; // integral of x x^T

        public GProp_GProps() { }
        public double Mass() => mass;
        public gp_Pnt CentreOfMass() => mass == 0 ? new gp_Pnt() : new gp_Pnt(first[0] / mass, first[1] / mass, first[2] / mass);

        /// <summary>Moment of inertia about an axis: integral of the squared distance to it.</summary>
        public double MomentOfInertia(gp_Ax1 a)
        {
            var p = a.Location(); var d = a.Direction();
            double[] P = { p.X(), p.Y(), p.Z() }, D = { d.X(), d.Y(), d.Z() };
            double tr = 0, dmd = 0;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    double m = second[i, j] - P[i] * first[j] - first[i] * P[j] + mass * P[i] * P[j];
                    if (i == j) tr += m;
                    dmd += D[i] * m * D[j];
                }
            return tr - dmd;
        }

        public void Add(GProp_GProps other, double density = 1)
        {
            mass += density * other.mass;
            for (int i = 0; i < 3; i++) { first[i] += density * other.first[i]; for (int j = 0; j < 3; j++) second[i, j] += density * other.second[i, j]; }
        }

        /// <summary>Adds a simplex of n+1 vertices and (signed) measure: ∫x = m·S/(n+1), ∫xxᵀ = m/((n+1)(n+2))·(Σ v vᵀ + S Sᵀ).</summary>
        internal void StandIn_AddSimplex(double measure, params gp_Pnt[] v)
        {
            int k = v.Length;
            var V = new double[k][];
            var S = new double[3];
            for (int a = 0; a < k; a++) { V[a] = new[] { v[a].X(), v[a].Y(), v[a].Z() }; for (int i = 0; i < 3; i++) S[i] += V[a][i]; }
            mass += measure;
            for (int i = 0; i < 3; i++)
            {
                first[i] += measure * S[i] / k;
                for (int j = 0; j < 3; j++)
                {
                    double sum = S[i] * S[j];
                    for (int a = 0; a < k; a++) sum += V[a][i] * V[a][j];
                    second[i, j] += measure / (k * (k + 1)) * sum;
                }
            }
        }
    }
}
