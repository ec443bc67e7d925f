namespace TelneVex
{
    /// <summary>
    /// List of point grids (sections); the grids (Obj3D_PointAr2) are the components.
    /// </summary>
    public class Obj3D_PointAr3 : Obj3D_PointArray
    {
        public new Obj3D_PointAr2 this[int i] { get { return (Obj3D_PointAr2)Components[i]; } }

        public Obj3D_PointAr3() : base()
        {
        }

        protected override bool DoIsValidComponent(Obj3D o)
        {
            return o is Obj3D_PointAr2;
        }

        public void InsertPointAr2(int index, Obj3D_PointAr2 ar) { InsertComponent(index, ar); }

        /// <summary>
        /// False for an empty array or an empty first section.
        /// </summary>
        public bool HasPoints() { return ComponentCount != 0 && this[0].HasPoints(); }

        /// <summary>
        /// A copy in which every section has its row index i and point index n exchanged, so
        /// result[s][n][i] is this[s][i][n]. The points are shared and keep their parent.
        /// </summary>
        public Obj3D_PointAr3 GetExchanged_i_n()
        {
            Obj3D_PointAr3 result = new Obj3D_PointAr3();
            for (int s = 0; s < ComponentCount; s++)
            {
                Obj3D_PointAr2 section = this[s];
                Obj3D_PointAr2 exchanged = new Obj3D_PointAr2();
                for (int i = 0; i < section.ComponentCount; i++)
                    for (int n = 0; n < section[i].PointCount; n++)
                        exchanged[n].AddComponent2(section[i][n], false);
                result.AddComponent(exchanged);
            }
            return result;
        }

        /// <summary>
        /// The first points of each section, as one grid with a row per section.
        /// </summary>
        public override Obj3D_PointArray GetFirstPoints()
        {
            Obj3D_PointAr2 result = new Obj3D_PointAr2();
            for (int s = 0; s < ComponentCount; s++)
                result.AddPointAr1((Obj3D_PointAr1)this[s].GetFirstPoints());
            return result;
        }
    }
}
