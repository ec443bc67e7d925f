/*
 * Checks filters that flatten or prune an Obj3D tree, and relations that combine boolean tests on
 * edges. Most filters return a new flat container, compared by the names of its components in
 * order; FilterKeepTreeStructure instead prunes the given tree in place. The relation tests use
 * Fixed, a stub with a hand-set Value that records the last variable passed to it, to check how
 * And, Or and Not combine and forward.
 */
using System.Linq;
using TelneVex.Filter;
using TelneVex.Relations;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Tree filters (F1) and composed relations on edges (F2).</summary>
    public class FilterAndRelationTests
    {
        /// <summary>
        /// Local point helper that can also name the point; a null name leaves the default name.
        /// </summary>
        private static Obj3D_Point P(double x, double y, double z = 0, string name = null)
        {
            var p = new Obj3D_Point(x, y, z);
            if (name != null) p.Name = name;
            return p;
        }

        /// <summary>
        /// Line between two points in z = 0, named Line unless another name is given.
        /// </summary>
        private static Obj3D_Line Line(double x1, double y1, double x2, double y2, string name = "Line")
        {
            var l = new Obj3D_Line { Name = name };
            l.SetData(P(x1, y1), P(x2, y2));
            return l;
        }

        /// <summary>
        /// Each part is added with AddComponent, so the node owns it and sets its Parent.
        /// </summary>
        private static Obj3D Node(string name, params Obj3D[] parts)
        {
            var o = new Obj3D { Name = name };
            foreach (var c in parts) o.AddComponent(c);
            return o;
        }

        /// <summary>root { grp { p1, line } , p2 }</summary>
        private static Obj3D Tree() =>
            Node("root", Node("grp", P(0, 0, 0, "p1"), Line(0, 0, 1, 0, "line")), P(1, 1, 0, "p2"));

        /// <summary>
        /// Direct components only, in order; Filter results are flat, so this lists every match.
        /// </summary>
        private static string[] Names(Obj3DContainer c) => c.Components.Select(o => o.Name).ToArray();

        /// <summary>
        /// IRelation stub: Value is whatever the test sets, and SetVariable only stores its last
        /// argument so that forwarding can be observed.
        /// </summary>
        private class Fixed : IRelation
        {
            public bool Value { get; set; }
            public object Last;
            public void SetVariable(int index, object var) { Last = var; }
        }

        [Fact]
        public void F1_IncludeByType_FlatListOfMatches()
        {
            var result = new PointsInFilter().Filter(Tree());
            // Points are gathered from every depth in tree order: p1 inside grp, then p2.
            Assert.Equal(new[] { "p1", "p2" }, Names(result));
        }

        [Fact]
        public void Include_StopsDescendingAtMatch_NamesAndPartsMatch()
        {
            var f = new IncludeFilter();
            f.AddName("grp");
            // grp matches by full name and p2 by the name part 2; the match on grp stops the
            // descent, so p1 and line are not listed.
            f.AddNamePart("2");

            Assert.Equal(new[] { "grp", "p2" }, Names(f.Filter(Tree())));
        }

        [Fact]
        public void Include_AnonymousSelfOnlyMatches_ComponentsOnlyDoesNot()
        {
            var tree = Tree();
            // tree[0] is grp and tree[1] is p2.
            tree[0].AnonymousState = AnonymousState.SelfOnly;
            tree[1].AnonymousState = AnonymousState.ComponentsOnly;
            var f = new IncludeFilter();
            f.AddAnonymousObj3D();

            // Only SelfOnly counts as anonymous for the filter.
            Assert.Equal(new[] { "grp" }, Names(f.Filter(tree)));
        }

        [Fact]
        public void Include_SkipsDynamicGroupsWithTheirComponents()
        {
            var tree = Node("root", P(0, 0, 0, "p"));
            var dyn = new Obj3D_DynamicGroup();
            dyn.AddComponent2(P(5, 5, 0, "inDyn"), false);
            // The dynamic group is only listed in root and only lists its point, yet the filter
            // skips the group together with what it holds.
            tree.AddComponent2(dyn, false);

            Assert.Equal(new[] { "p" }, Names(new PointsInFilter().Filter(tree)));
        }

        [Fact]
        public void Include_RemoveType_AddTypesCopies()
        {
            var f = new IncludeFilter();
            // AddTypes copies another filter's type set, here curves only.
            f.AddTypes(new CurvesInFilter());
            Assert.Equal(new[] { "line" }, Names(f.Filter(Tree())));
            f.RemoveAllTypes();
            Assert.Empty(f.Filter(Tree()).Components);
            // With no types nothing matches, and a null root gives an empty container rather than
            // null.
            Assert.Empty(f.Filter(null).Components);
        }

        [Fact]
        public void Exclude_TraversesExcludedByDefault_OrCutsThem()
        {
            var f = new ExcludeFilter();
            f.AddName("grp");
            // By default grp itself is dropped but its components are still visited and kept, and
            // root is included.
            Assert.Equal(new[] { "root", "p1", "line", "p2" }, Names(f.Filter(Tree())));

            f.TraverseComponentsOfExcluded = false;
            // With traversal off, the whole subtree under grp is cut.
            Assert.Equal(new[] { "root", "p2" }, Names(f.Filter(Tree())));
        }

        [Fact]
        public void ExcludeComponents_KeepsMatchButCutsBelowLevel()
        {
            var f = new ExcludeComponentsFilter();
            f.AddName("grp");
            // grp stays, but its components are cut at the default level.
            Assert.Equal(new[] { "root", "grp", "p2" }, Names(f.Filter(Tree())));

            f.ExcludeLevel = 2;
            // At ExcludeLevel 2, p1 and line, one level under grp, are kept again.
            Assert.Equal(new[] { "root", "grp", "p1", "line", "p2" }, Names(f.Filter(Tree())));
        }

        [Fact]
        public void FilterOfPlainContainer_UsesComponentsAsRoots()
        {
            var c = new Obj3DContainer();
            c.AddComponent(P(0, 0, 0, "a"));
            var f = new ExcludeFilter();
            // A plain container is never a result itself; its components are filtered as roots.
            Assert.Equal(new[] { "a" }, Names(f.Filter(c)));
        }

        [Fact]
        public void FilterKeepTreeStructure_KeepsAncestorsOfMatches()
        {
            var tree = Tree();
            var f = new CurvesInFilter();

            // In place: p1 and p2 are removed, and grp stays as the ancestor of line.
            f.FilterKeepTreeStructure(tree);

            Assert.Equal(new[] { "grp" }, Names(tree));
            Assert.Equal(new[] { "line" }, Names(tree[0]));
        }

        [Fact]
        public void F2_NearEdge_BothEndsWithinDistance()
        {
            var rel = new NearEdgeByBoundaryPointsRelation();
            // Reference edge from (0,0) to (10,0) with distance 0.5.
            rel.Init(Line(0, 0, 10, 0), 0.5);

            // Both ends lie 0.1 and 0.2 from the reference, so the relation holds; next, the end
            // at y = 3 is too far, and a point is not an edge at all.
            rel.SetVariable(0, Line(1, 0.1, 4, 0.2));
            Assert.True(rel.Value);
            rel.SetVariable(0, Line(1, 0.1, 4, 3));
            Assert.False(rel.Value);
            rel.SetVariable(0, P(0, 0));
            Assert.False(rel.Value);
        }

        [Fact]
        public void And_Or_Not_CombineInputs()
        {
            var t = new Fixed { Value = true };
            var f = new Fixed { Value = false };
            var and = new AndRelation();
            var or = new OrRelation();

            // With no inputs And is true and Or is false.
            Assert.True(and.Value);
            Assert.False(or.Value);
            and.AddInput(t); and.AddInput(f);
            or.AddInput(f); or.AddInput(t);
            Assert.False(and.Value);
            Assert.True(or.Value);
            and.RemoveInput(f);
            Assert.True(and.Value);
            Assert.False(new NotRelation { Input = t }.Value);
        }

        [Fact]
        public void SetVariable_ForwardedToAllInputs()
        {
            var a = new Fixed();
            var b = new Fixed();
            var or = new OrRelation();
            or.AddInput(a);
            or.AddInput(new NotRelation { Input = b });

            // Or hands the variable to every input, and Not hands it on to its own input.
            or.SetVariable(1, "x");

            Assert.Equal("x", a.Last);
            Assert.Equal("x", b.Last);
        }
    }
}
