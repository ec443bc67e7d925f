/*
 * Builds OpenCASCADE test geometry (points, axes, edges, wires, swept solids, a compound and
 * primitives) and shows it through the object manager passed in at construction. Test_gp and
 * BRepPrimApiTest display each result at once in the manager's AIS context. CompoundTest instead
 * gathers shapes into a compound and hands it to the manager as a named component. Draw runs only
 * Test_gp. All three methods share nothing but the stored manager, so they can be called in any
 * order, and each call creates new objects.
 */
using TopoDS;
using Geom;
using BRepPrimAPI;
using BRepBuilderAPI;
using BRepAlgoAPI;
using GeomAPI;
using AIS;
using PrsMgr;
using BRep;
using Quantity;

namespace TelneVex
{
    /// <summary>
    /// Holds no geometry state of its own; every method rebuilds its points from literals, so
    /// repeated calls display duplicate objects.
    /// </summary>
    class OCCTests
    {
        // *********************************************************************
        // * Properties
        // *********************************************************************
        private OCCObjectManager ObjectManager { get; set; }

        // *********************************************************************
        // * Constructors
        // *********************************************************************
        // ***************************************************************************
        // * Constructor
        // ***************************************************************************
        public OCCTests(OCCObjectManager objectManager)
        {
            // No null check is made here, so a null manager only fails later, with a
            // NullReferenceException, when a test method first reaches AisContext or AddComponent.
            ObjectManager = objectManager;
        }

        // ***************************************************************************
        // * Draw
        // * Absicht: Zeichnen
        // ***************************************************************************
        public void Draw()           
        {
            // CompoundTest and BRepPrimApiTest are not reached from here and run only if a caller
            // invokes them directly.
            Test_gp();
        }

        // ***************************************************************************
        // * Test_gp
        // * Absicht: Allgemein
        // ***************************************************************************
        public void Test_gp()
        {
            // Create global coordinate System at (10, 10, 10) 
            gp.gp_Pnt ptRoot = new gp.gp_Pnt(10, 10, 10);

            // Create Vector
            gp.gp_Pnt ptPosition1 = new gp.gp_Pnt(100, 100, 100);
            gp.gp_Pnt ptPosition2 = new gp.gp_Pnt(10, 100, 10);

            // Create gp_Trsf  Coordinate Systemtransformation
            // Transformer liefern leider nicht das, was man hier wohl erwarten würde
            // Funktionieren aber auch nur, wenn es eine Basis Transformation ist, ohne
            // führende Skalierung, was auch sinnvoll ist.
            gp.gp_Trsf transformer = new gp.gp_Trsf();

            // A gp_Trsf mirror about a point is a central symmetry: each point p maps to 2*ptRoot
            // - p.
            transformer.SetMirror(ptRoot);

            // Worked example: (100,100,100) mirrored through (10,10,10) gives (2*10-100, ...) =
            // (-80,-80,-80).
            gp.gp_Pnt ptPosition1_transformed = ptPosition1.Transformed( transformer);
            // (10,100,10) maps to (10,-80,10), because its x and z equal the root's and stay
            // fixed.
            gp.gp_Pnt ptPosition2_transformed = ptPosition2.Transformed( transformer);

            // ************************************
            // AIS - Points
            // ************************************
            Geom_CartesianPoint geom_point = new Geom_CartesianPoint( ptRoot);
            Geom_CartesianPoint geom_point1 = new Geom_CartesianPoint( ptPosition1);
            Geom_CartesianPoint geom_point2 = new Geom_CartesianPoint( ptPosition2);
            Geom_CartesianPoint geom_point3 = new Geom_CartesianPoint( ptPosition1_transformed);
            Geom_CartesianPoint geom_point4 = new Geom_CartesianPoint( ptPosition2_transformed);

            // This extra point at (12,12,12) sits just off the root and keeps its default color,
            // so the two can be told apart on screen.
            Geom_CartesianPoint geom_point_ins = new Geom_CartesianPoint(12, 12, 12);

            AIS_Point ais_point = new AIS_Point( geom_point);
            AIS_Point ais_point1 = new AIS_Point( geom_point1);
            AIS_Point ais_point2 = new AIS_Point( geom_point2);
            AIS_Point ais_point3 = new AIS_Point( geom_point3);
            AIS_Point ais_point4 = new AIS_Point( geom_point4);

            AIS_Point ais_point_ins = new AIS_Point( geom_point_ins);

            // Farbe einstellen
            ais_point.SetColor( new Quantity_Color( Quantity_NameOfColor.Quantity_NOC_BLACK));
            ais_point1.SetColor( new Quantity_Color( Quantity_NameOfColor.Quantity_NOC_BLUE1));
            ais_point2.SetColor( new Quantity_Color( Quantity_NameOfColor.Quantity_NOC_GRAY40));
            ais_point3.SetColor( new Quantity_Color( Quantity_NameOfColor.Quantity_NOC_GREEN2));
            ais_point4.SetColor( new Quantity_Color( Quantity_NameOfColor.Quantity_NOC_RED4));

            // Darstellen
            ObjectManager.AisContext.Display( ais_point, true);
            // Passing true makes the context redraw the viewer after each object is added.
            ObjectManager.AisContext.Display( ais_point1, true);
            ObjectManager.AisContext.Display( ais_point2, true);
            ObjectManager.AisContext.Display( ais_point3, true);
            ObjectManager.AisContext.Display( ais_point4, true);
        
            ObjectManager.AisContext.Display( ais_point_ins, true);

            // ************************************
            // AIS - Lines 
            // ************************************
            // Mirror
            // So - wir testen mal Mirror, denn dass wollen wir ja in unserer 
            // Coordinationstransformation nutzen 
            // Spiegelung Intressant !
            gp.gp_Dir dir1 = new gp.gp_Dir( 1, 0, 0);

            // All five lines share the x direction and differ only in their origin, so in the view
            // they mark the original and mirrored points.
            Geom_Line line1 = new Geom_Line( ptRoot, dir1);
            Geom_Line line2 = new Geom_Line( ptPosition1, dir1);
            Geom_Line line3 = new Geom_Line( ptPosition2, dir1);
            Geom_Line line4 = new Geom_Line( ptPosition1_transformed, dir1);
            Geom_Line line5 = new Geom_Line( ptPosition2_transformed, dir1);

            AIS_Axis ais_axis1 = new AIS_Axis( line1);
            AIS_Axis ais_axis2 = new AIS_Axis( line2);
            AIS_Axis ais_axis3 = new AIS_Axis( line3);
            AIS_Axis ais_axis4 = new AIS_Axis( line4);
            AIS_Axis ais_axis5 = new AIS_Axis( line5);

            // Only the root axis gets a custom color; the other four axes use the default.
            ais_axis1.SetColor(Obj3DContainer.RgbToColor( 204, 204, 0));

            ObjectManager.AisContext.Display( ais_axis1, true);
            ObjectManager.AisContext.Display( ais_axis2, true);
            ObjectManager.AisContext.Display( ais_axis3, true);
            ObjectManager.AisContext.Display( ais_axis4, true);
            ObjectManager.AisContext.Display( ais_axis5, true);

            // Edges - Builder
            // Wenn man im Standard arbeitet. Scheint aus etwas umständlicher
            TopoDS_Edge edgel = Operations.Topology.MakeEdge( ptRoot, ptPosition1);
            // This edge starts where edgel ends, at ptPosition1, so the two edges form a connected
            // open polyline root → p1 → p2.
            TopoDS_Edge edger = Operations.Topology.MakeEdge( ptPosition1, ptPosition2);
                  
            // Arc
            TopoDS_Edge arcLine = Operations.Topology.MakeEdge(
                new gp.gp_Circ( new gp.gp_Ax2( ptRoot, dir1), 100));

            // The circle's axis is the x direction through ptRoot, so the arc is a full circle of
            // radius 100 in the plane x = 10.
            ObjectManager.AisContext.Display(
                new AIS_Shape( arcLine), true);

            // Wire - build Kontur
            BRepBuilderAPI_MakeWire makeWire
                = new BRepBuilderAPI_MakeWire(
                    edgel,        // line
                    edger);       // line

            // Unlike the point mirror above, this transform reflects about a line, which amounts
            // to a 180° turn about the x axis through ptRoot.
            gp.gp_Ax1 axis = new gp.gp_Ax1( ptRoot, dir1);

            gp.gp_Trsf mirror = new gp.gp_Trsf();
            // With this axis (100,100,100) becomes (100,-80,-80) and (10,100,10) becomes
            // (10,-80,10), while ptRoot stays put because it lies on the axis.
            mirror.SetMirror( axis);

            BRepBuilderAPI_Transform transform = 
                new BRepBuilderAPI_Transform( makeWire.Wire(), mirror);

            // Sprung von einem Shape in ein Wire mit OCCExt_TopoDSCast
            TopoDS_Wire OWire = OCCExt.OCCExt_TopoDSCast.ToWire(transform.Shape());

            // MakeWire erwartet Edges        
            BRepBuilderAPI_MakeWire makeWire2
                = new BRepBuilderAPI_MakeWire();

            // The original wire goes in first, so the mirrored copy is attached to its existing
            // vertices.
            makeWire2.Add( 
                makeWire.Wire());   

            // The mirrored wire starts at the unchanged ptRoot, which the first wire also starts
            // at, and that shared vertex is what lets the builder join the two.
            makeWire2.Add(
                OWire);

            // Result: an open four-edge contour p2 → p1 → root → p1' → p2', symmetric about the x
            // axis through ptRoot.
            TopoDS_Wire MirrorWire = makeWire2.Wire();

            ObjectManager.AisContext.Display(
                new AIS_Shape( MirrorWire), true);

            // Prism
            // Aus dem Wire einen Prism extrahieren, entlang des Vektors
            gp.gp_Vec  prismVector = new gp.gp_Vec(0,100,10);

            // Sweeping the open contour along (0,100,10) turns each edge into a flat face, which
            // gives a folded sheet rather than a closed solid.
            BRepPrimAPI_MakePrism mp = 
                new BRepPrimAPI_MakePrism( MirrorWire, prismVector);

            ObjectManager.AisContext.Display(
                new AIS_Shape( mp.Shape()), true);

            // Revol
            // Die Kontur um die gespiegelte Achse ausdrehen
            gp.gp_Ax1  mirroredRoot = new gp.gp_Ax1( ptPosition2_transformed, dir1);

            // Without an angle argument the contour is swept through a full turn about the x axis
            // through (10,-80,10), the point-mirrored image of ptPosition2.
            BRepPrimAPI_MakeRevol revol = new BRepPrimAPI_MakeRevol(
                MirrorWire, mirroredRoot);

            ObjectManager.AisContext.Display(
                new AIS_Shape( revol.Shape()), true);
        }

        // ***************************************************************************
        // * CompoundTest
        // * Absicht: Allgemein
        // ***************************************************************************
        public void CompoundTest()           
        {
            // Es ist ein Compound, welches extrem variabel ist
            TopoDS_Builder b = new BRep_Builder();

            // The compound starts empty and is filled by the builder below; only compo is handed
            // to the manager at the end.
            TopoDS_Compound compo = new TopoDS_Compound();
            TopoDS_Shape shape = compo;

            // MakeCompound initialises the empty compound so that the builder's Add calls have a
            // container to put shapes into.
            b.MakeCompound( ref compo);

            // Create global coordinate System at (10, 10, 10) 
            gp.gp_Pnt ptRoot = new gp.gp_Pnt(10, 10, 10);

            // Create Vector
            gp.gp_Pnt ptPosition1 = new gp.gp_Pnt(100, 100, 100);
            // The points, transform and lines set up below repeat those in Test_gp but are not
            // displayed or added to the compound here.
            gp.gp_Pnt ptPosition2 = new gp.gp_Pnt(10, 100, 10);

            // Create gp_Trsf  Coordinate Systemtransformation
            // Transformer liefern leider nicht das, was man hier wohl erwarten würde
            // Funktionieren aber auch nur, wenn es eine Basis Transformation ist, ohne
            // führende Skalierung, was auch sinnvoll ist.
            gp.gp_Trsf transformer = new gp.gp_Trsf();

            // Central symmetry again: ptPosition1 maps to (-80,-80,-80) and ptPosition2 to
            // (10,-80,10).
            transformer.SetMirror(ptRoot);

            gp.gp_Pnt ptPosition1_transformed = ptPosition1.Transformed( transformer);
            gp.gp_Pnt ptPosition2_transformed = ptPosition2.Transformed( transformer);

            // ************************************
            // Punkte
            // ************************************
            Geom_CartesianPoint geom_point0 = new Geom_CartesianPoint( ptRoot);
            Geom_CartesianPoint geom_point1 = new Geom_CartesianPoint( ptPosition1);
            Geom_CartesianPoint geom_point2 = new Geom_CartesianPoint( ptPosition2);
            Geom_CartesianPoint geom_point3 = new Geom_CartesianPoint( ptPosition1_transformed);
            Geom_CartesianPoint geom_point4 = new Geom_CartesianPoint( ptPosition2_transformed);

            // ************************************
            // AIS - Linien zu Darstellung der Achsen
            // ************************************
            // Mirror
            // So - wir testen mal Mirror, denn dass wollen wir ja in unserer 
            // Coordinationstransformation nutzen 
            // Spiegelung Intressant !
            gp.gp_Dir dir1 = new gp.gp_Dir( 1, 0, 0);

            // These lines are built but not used afterwards in this method.
            Geom_Line line1 = new Geom_Line( ptRoot, dir1);
            Geom_Line line2 = new Geom_Line( ptPosition1, dir1);
            Geom_Line line3 = new Geom_Line( ptPosition2, dir1);
            Geom_Line line4 = new Geom_Line( ptPosition1_transformed, dir1);
            Geom_Line line5 = new Geom_Line( ptPosition2_transformed, dir1);
                  
            // ************************************
            // Und nu gehts los
            // ************************************
            // Sphere Length
            b.Add( ref shape,
              new BRepBuilderAPI_MakeFace(
              new gp.gp_Sphere(
              new gp.gp_Ax3( 
                    new gp.gp_Pnt( 1, 0, 0), 
                    new gp.gp_Dir( 1, 0, 0)), 1000)).Shape());
            

            // Sehr geil - so kann man eine Fläche generieren
            GeomAPI_PointsToBSplineSurface api = new GeomAPI_PointsToBSplineSurface();

            // Teste Daten ...
            Obj3D_PointAr2 ptAr = new Obj3D_PointAr2();
            // The four points fill a 2×2 grid, indexed row then column, which is the smallest grid
            // a surface can be interpolated through.
            Obj3D_Point pt;

            pt = new Obj3D_Point( 1, 1, 1);
            ptAr.InsertPoint( 0, 0, pt);

            pt = new Obj3D_Point( 1, 2, 1);
            ptAr.InsertPoint( 0, 1, pt);

            pt = new Obj3D_Point( 4, -1, 2);
            ptAr.InsertPoint( 1, 0, pt);
            pt = new Obj3D_Point( 4, 1, 3);
            ptAr.InsertPoint( 1, 1, pt);

            // The fitted surface passes through all four grid points; it is read back through
            // api.Surface() below.
            api.Interpolate( ptAr.TColgp_Array2OfPnt);

            // Generierung eine Shell zur Darstellung 
            // ergibt aber keine Fläche, denn damit lassen
            // sich nacher keine Ops machen
            b.Add( ref shape,
              new BRepBuilderAPI_MakeShell(
              api.Surface()).Shape());

            // Unlike the other tests, the result is registered as a named component, leaving its
            // display to the manager.
            this.ObjectManager.AddComponent( 
                new Obj3D(){Name = "TestCompound", Shape = compo});
        }

        // ***************************************************************************
        // * BRepPrimApiTest
        // * Absicht: Punkte
        // ***************************************************************************
        public void BRepPrimApiTest()           
        {
            // Shpere 
            BRepPrimAPI_MakeSphere ms = new BRepPrimAPI_MakeSphere( 100);

            // The sphere has radius 100 and is centred at the origin.
            ObjectManager.AisContext.Display(
                new AIS_Shape( ms.Shape()), true);

            // Box
            gp.gp_Pnt point = new gp.gp_Pnt(10, 10, 10);
            gp.gp_Pnt point1 = new gp.gp_Pnt(100, 100, 100);
            gp.gp_Pnt point2 = new gp.gp_Pnt(10, 100, 10);

            // Box
            BRepPrimAPI_MakeBox mbox = new BRepPrimAPI_MakeBox(
                point,
                point1);

            // The box spans the two opposite corners (10,10,10) and (100,100,100), giving 90 units
            // along each axis.
            ObjectManager.AisContext.Display(
                new AIS_Shape( mbox.Shape()), true);
        }
    }
}
