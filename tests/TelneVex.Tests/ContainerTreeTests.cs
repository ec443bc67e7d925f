/*
 * Pins down the component tree on small named nodes. AddComponent owns a child and sets its
 * Parent, while AddComponent2 with false only lists it, so one object can appear in several
 * containers but has one parent at most. Removal and replacement touch Parent only in the owning
 * container. The recursive walks go down through components and up through Parent links. Typed
 * collections such as Obj3D_PointAr1 and Obj3D_CurveAr1 add their own rules: dropping components
 * of the wrong type and numbering curve captions.
 */
using System.Linq;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Rules of the Obj3DContainer tree: add/insert/remove/replace, Parent, recursive walks.</summary>
    public class ContainerTreeTests
    {
        /// <summary>
        /// Plain Obj3D nodes can hold components themselves, and their names make failures
        /// readable.
        /// </summary>
        private static Obj3D Named(string name) => new Obj3D { Name = name };

        [Fact]
        public void AddComponent_SetsParent_AddComponent2WithoutParent_OnlyLists_NullIgnored()
        {
            var root = Named("root");
            var owned = Named("owned");
            var listed = Named("listed");
            root.AddComponent(owned);
            root.AddComponent2(listed, false);
            // A null child is skipped: no entry is added and nothing throws.
            root.AddComponent(null);

            // The list follows call order whatever the ownership.
            Assert.True(new Obj3D[] { owned, listed }.SequenceEqual(root.Components));
            Assert.Same(root, owned.Parent);
            Assert.Null(listed.Parent);
        }

        [Fact]
        public void InsertComponent_PutsAtIndexAndSetsParent()
        {
            var root = Named("root");
            var a = Named("a");
            var b = Named("b");
            root.AddComponent(a);
            root.InsertComponent(0, b);

            Assert.True(new Obj3D[] { b, a }.SequenceEqual(root.Components));
            Assert.Same(root, b.Parent);
        }

        [Fact]
        public void RemoveComponent_DetachesOnlyOwnChild()
        {
            var owner = Named("owner");
            var other = Named("other");
            var child = Named("child");
            owner.AddComponent(child);
            other.AddComponent2(child, false);

            // The listing container drops the child from its list, but the Parent link to the real
            // owner stays.
            other.RemoveComponent(child, false, false);
            Assert.Empty(other.Components);
            Assert.Same(owner, child.Parent);

            // Only the owner's removal clears Parent.
            owner.RemoveComponent(child, false, false);
            Assert.Empty(owner.Components);
            Assert.Null(child.Parent);
        }

        [Fact]
        public void RemoveComponents_ClearsListAndParents()
        {
            var root = Named("root");
            var a = Named("a");
            root.AddComponent(a);
            root.AddComponent(Named("b"));

            // Clearing also unlinks each child's Parent, as the check on a shows.
            root.RemoveComponents(true);

            Assert.False(root.HasComponents());
            Assert.Null(a.Parent);
        }

        [Fact]
        public void ReplaceComponent_KeepsIndex_IgnoresNonMember()
        {
            var root = Named("root");
            var a = Named("a");
            var b = Named("b");
            var c = Named("c");
            root.AddComponent(a);
            root.AddComponent(b);

            // c takes a's slot at index 0; a loses its Parent and c gains root.
            root.ReplaceComponent(a, c);
            Assert.True(new Obj3D[] { c, b }.SequenceEqual(root.Components));
            Assert.Null(a.Parent);
            Assert.Same(root, c.Parent);

            // Replacing an object that is not a member changes nothing.
            root.ReplaceComponent(Named("stranger"), a);
            Assert.True(new Obj3D[] { c, b }.SequenceEqual(root.Components));
        }

        [Fact]
        public void ComponentsRecursive_IsDepthFirstWithoutSelf_ContainsLooksDeep()
        {
            var root = Named("root");
            var a = Named("a");
            var a1 = Named("a1");
            var b = Named("b");
            root.AddComponent(a);
            a.AddComponent(a1);
            root.AddComponent(b);

            // Pre-order, depth first: a, then its child a1, then b; root itself is left out.
            Assert.True(new Obj3D[] { a, a1, b }.SequenceEqual(root.ComponentsRecursive));
            Assert.True(root.Contains(a1));
            // Contains excludes the container itself and looks only downward, so a sibling is not
            // found.
            Assert.False(root.Contains(root));
            Assert.False(a.Contains(b));
        }

        [Fact]
        public void ParentsRecursive_AndIsAncestorOf_FollowParentLinks()
        {
            var root = Named("root");
            var a = Named("a");
            var a1 = Named("a1");
            root.AddComponent(a);
            a.AddComponent(a1);
            var lister = Named("lister");
            lister.AddComponent2(a1, false);

            // Parents run from nearest to farthest: a, then root.
            Assert.True(new Obj3DContainer[] { a, root }.SequenceEqual(a1.GetParentsRecursive()));
            Assert.True(root.IsAncestorOf(a1));
            Assert.False(a1.IsAncestorOf(root));
            // Listing through AddComponent2 creates no ancestry.
            Assert.False(lister.IsAncestorOf(a1));
        }

        [Fact]
        public void PerformRecursive_VisitsObj3DSelfButNotPlainContainer()
        {
            var root = Named("root");
            root.AddComponent(Named("a"));
            var container = new Obj3DContainer();
            container.AddComponent(Named("x"));

            var visitedObj = new System.Collections.Generic.List<string>();
            root.PerformRecursive(o => visitedObj.Add(o.Name));
            var visitedContainer = new System.Collections.Generic.List<string>();
            container.PerformRecursive(o => visitedContainer.Add(o.Name));

            // An Obj3D visits itself first and then its components; a plain container visits only
            // its components.
            Assert.Equal(new[] { "root", "a" }, visitedObj);
            Assert.Equal(new[] { "x" }, visitedContainer);
        }

        [Fact]
        public void TypedList_DropsInvalidComponentsSilently()
        {
            var points = new Obj3D_PointAr1();
            points.AddComponent(new Obj3D_Point(1, 2, 3));
            points.AddComponent(new Obj3D_Line());
            // The plain Obj3D is not a point either, so inserting it is also dropped.
            points.InsertComponent(0, Named("plain"));

            // Only the point survives; the line and the plain node vanish without an exception.
            Assert.Equal(1, points.ComponentCount);
            Assert.IsType<Obj3D_Point>(points[0]);
        }

        [Fact]
        public void CurveCollection_NumbersOwnedDefaultNamedCurvesOnly()
        {
            var curves = new Obj3D_CurveAr1();
            var first = new Obj3D_Line();
            var named = new Obj3D_Line { Name = "Axis" };
            var listed = new Obj3D_Line();
            var second = new Obj3D_Line();
            curves.AddComponent(first);
            curves.AddComponent(named);
            curves.AddComponent2(listed, false);
            curves.AddComponent(second);

            // Owned curves with the default name are numbered by their 1-based position among all
            // entries, so second, the fourth entry, becomes Curve 4; the named curve keeps its
            // name and the listed, unowned one keeps the bare Curve.
            Assert.Equal("Curve 1", first.Caption);
            Assert.Equal("Axis", named.Caption);
            Assert.Equal("Curve", listed.Caption);
            Assert.Equal("Curve 4", second.Caption);
        }
    }
}
