using TelneVex.Operations;

namespace TelneVex
{
    /// <summary>
    /// Creates a Surface Patch interpolation with the given options.
    /// There are two strategies: Surface interpolation and thru sections.
    /// Both strategies support inner and outer points
    /// (for thru section the inner points needs to be set, 
    /// otherwise it creates Point/Edge/Surface triples only for the outer points 
    /// --> same result as Surface interpolation).
    /// </summary>
    public class Obj3D_PatchSurf : Obj3D
    {
        public Obj3D_PointArray Points
        {
            get; private set;
        }

        public Obj3D_Curves Curves
        {
            get;
            private set;
        }
        public Obj3D Surface
        {
            get;
            private set;
        }

        public Obj3D_LoftSurf InterpolationStrategy { get; set; } = new Obj3D_LoftSurf();
        public Obj3D_Surfaces Surfaces { get; } = new Obj3D_Surfaces();
        public double Tolerance { get; set; }
      
        public bool DisplaySidesAboveGeometry { get; set; }


        public Obj3D_PatchSurf()
        {
            Tolerance = 0.1;
        }

        public void SetData(Obj3D_PointAr3 pointAr3)
        {
            System.Exception exceptionTemp = null;
            var sectionSurfaces = new System.Collections.Generic.List<Obj3D>();
            
            // An empty input leaves the patch completely unchanged, with no components added.
            if (!pointAr3.HasPoints())
            {
                return;
            }
            // A further call replaces what the earlier one built.
            RemoveComponents(false);
            Surfaces.RemoveComponents(false);
            try
            {
                // A single section yields its surface directly and needs no sewing.
                if (pointAr3.ComponentCount == 1)
                {
                    Points = pointAr3[0];
                    Points.SetDefaultName();
                    Surface = InterpolateSurface(pointAr3[0]);
                    Surfaces.AddComponent(Surface);
                    Curves = InterpolationStrategy.Curves;
                }
                else
                {
                    Points = pointAr3;
                    Curves = new Obj3D_CurveAr2();
                    
                    foreach (Obj3D_PointAr2 pointAr2 in pointAr3)
                    {
                        Obj3D f = null;
                        try
                        {
                            // A failing section does not stop the others; only the last error is
                            // kept and rethrown after sewing.
                            f = InterpolateSurface(pointAr2);
                            if (f != null)
                            {
                                Surfaces.AddComponent2(f, false);
                            }
                        }
                        catch (System.Exception e)
                        {
                            exceptionTemp = e;
                        }
                        // One entry per section, null where the section has no surface.
                        sectionSurfaces.Add(f);
                        // The curves of the strategy are added even after a failure, so the curve
                        // list keeps one entry per section.
                        Curves.AddComponent(InterpolationStrategy.Curves);
                    }
                    SewSurfaces();        
                }

                if (exceptionTemp != null)
                {
                    throw exceptionTemp;
                }
            }
            finally
            {
                // Runs on failure too, so partial results stay visible.
                if (DisplaySidesAboveGeometry)
                {
                    if (Points is Obj3D_PointAr2)
                    {
                        AddSide(Points, Curves, Surface);
                    }
                    else if (Points is Obj3D_PointAr3)
                    {
                        for (int i = 0; i < Points.ComponentCount; i++)
                        {
                            // One curve set and one surface entry per section; the surface entry is
                            // null for a section without a surface.
                            AddSide(
                                (Obj3D_PointArray)Points[i],
                                Curves.Components[i],
                                sectionSurfaces[i]
                                );    
                        }
                    }
                    else
                    {
                        throw new System.Exception(string.Format("Obj3D_PatchSurf: Points should be of type Obj3D_PointAr2 or Obj3D_PointAr3."));
                    }
                    RenameSides(this);
                    AddComponent(Surface);
                    if (Surface != null)
                    {
                        this.Surface.Name = "Sewed surface";
                    }
                }
                else
                {
                    AddComponent(Points);
                    if (TelneVex_State.DEBUG_OBJ3D)
                    {
                        var pointsOrigin = Points.GetFirstPoints();
                        AddComponent(pointsOrigin);
                        if (pointsOrigin is Obj3D_PointAr2)
                        {
                            RenameSides(pointsOrigin);
                        }
                    }
                    AddComponent(Curves);
                    AddComponent(Surface);
                
                    // After adding the components the component names can be changed ("Side01" ...)
                    if (Points is Obj3D_PointAr3)
                    {
                        RenameSides(Points);
                        RenameSides(Curves);
                    }
                }
            }
        }
        
        protected void SewSurfaces()
        {
            Sewing sew = new Sewing();
            // Edges closer than Tolerance, 0.1 by default, are joined.
            sew.Init(Tolerance);
            
            foreach (Obj3D surface in Surfaces)
            {
                sew.Add(surface);
            }
            
            Obj3D sewed = sew.Perform();
            if (sewed is ISurface)
            {
                Surface = sewed;
            }
            else
            {
                // A sewing result that is not a surface is wrapped so Surface keeps only its
                // shape.
                Surface = new Obj3D()
                {
                    Shape = sewed.Shape,
                };
            }
        }


        private void AddSide(Obj3D_PointArray points, Obj3D curves, Obj3D surface)
        {
            Obj3D sideComp = new Obj3D();
            AddComponent(sideComp);

            if (TelneVex_State.DEBUG_OBJ3D)
            {
                sideComp.AddComponent(points.GetFirstPoints());
            }
            sideComp.AddComponent(points);
            sideComp.AddComponent(curves);
            sideComp.AddComponent(surface);

            points.SetDefaultName();
            curves?.SetDefaultName();
        }

        private void RenameSides(Obj3D composite)
        {
            composite.RenameComponentsAddingIndex("Side");
        }

        private Obj3D InterpolateSurface(Obj3D_PointAr2 pointAr2)
        {
            // The strategy instance is reused, so its Curves and Surfaces describe only the latest
            // section.
            InterpolationStrategy.SetData(pointAr2);
            Obj3D_Surfaces surfs = InterpolationStrategy.Surfaces;
            
            if (surfs != null && surfs.HasComponents())
            {
                return InterpolationStrategy.Surfaces[0];
            }
            return null;
        }

        /// <summary>
        /// A V-Iso at parameter v, ranging from 0 to 1 ("always" in UV-Coordinates!). 
        /// Note that a v-value of 0 corresponds to the 2D-space u-direction of each point array and vice-versa.
        /// </summary>
        private Obj3D_Edge GetVIso(Obj3D_Face f, double v)
        {
            // Thru-section surfaces have swapped parameter directions, so the isolines are
            // exchanged.
            if (InterpolationStrategy is Obj3D_ThruSections)
            {
                return f.GetUIso(v);    
            }
            else
            {
                return f.GetVIso(v);
            }
        }
        
        /// <summary>
        /// A U-Iso at parameter u, ranging from 0 to 1.
        /// </summary>
        private Obj3D_Edge GetUIso(Obj3D_Face f, double u)
        {
            if (InterpolationStrategy is Obj3D_ThruSections)
            {
                return f.GetVIso(u);
            }
            else
            {
                return f.GetUIso(u);
            }
        }
        
        /// <summary>
        /// A V-Iso at parameter v, ranging from 0 to 1. 
        /// Note that a v-value of 0 corresponds to the 2D-space u-direction of each point array and vice-versa.
        /// </summary>
        public Obj3D_Edge GetVIso(double v)
        {
            if (Surfaces.HasComponents())
            {
                // Only the two borders, v equal to 0 or 1, are supported; any other value gives
                // null.
                if (v == 0)
                {
                    return GetVIso((Obj3D_Face)Surfaces[0], v);
                }
                if (v == 1)
                {
                    return GetVIso((Obj3D_Face)Surfaces[Surfaces.ComponentCount - 1], v);
                }
            }
            return null;
        }
        
        /// <summary>
        /// A U-Iso at parameter u, ranging from 0 to 1. 
        /// </summary>
        public Obj3D_CurveAr1 GetUIso(double u)
        {
            Obj3D_CurveAr1 curves = new Obj3D_CurveAr1();
            if (Surfaces.HasComponents())
            {
                foreach (Obj3D f in Surfaces)
                {
                    Obj3D_Face face = (Obj3D_Face)f;
                    curves.AddCurve(GetUIso(face, u));
                }
            }
            return curves;
        }

        public Obj3D_PatchSurf Splitted(int knot1, int knot2)
        {
            var returnValue = new Obj3D_PatchSurf()
            {
                InterpolationStrategy = InterpolationStrategy,
                Tolerance = Tolerance,
            };

            foreach (Obj3D comp in this.Surfaces)
            {
                Obj3D_Face face = (Obj3D_Face)comp;
                // Each face is split on its own, then the pieces are sewn into one new patch.
                returnValue.Surfaces.AddComponent(face.Splitted(knot1, knot2, true));
            }
            
            returnValue.SewSurfaces();
            
            return returnValue;
        }
    }
}
