/*
 * Tests naming and visibility rules for Obj3D objects. For naming, it covers default names per
 * type, names set with a short name and caption, renaming with indices, and name and caption
 * paths. For visibility, it separates an object's own flag from visibility along its ancestor
 * path, covers recursive and non-recursive setting, and covers the combined state of a subtree.
 * The Named and Tree helpers build new objects for each fact.
 */
using System.Linq;
using Xunit;

namespace TelneVex.Tests
{
    /// <summary>Naming rules (default names, renaming with indices, paths) and visibility rules.</summary>
    public class NamingAndVisibilityTests
    {
        private static Obj3D Named(string name) => new Obj3D { Name = name };

        /// <summary>
        /// Builds the chain root, child, grandChild and hands back the middle and leaf nodes
        /// through the out parameters.
        /// </summary>
        private static Obj3D Tree(out Obj3D child, out Obj3D grandChild)
        {
            var root = Named("root");
            child = Named("child");
            grandChild = Named("grandChild");
            root.AddComponent(child);
            child.AddComponent(grandChild);
            return root;
        }

        [Fact]
        public void DefaultNames_DependOnType()
        {
            Assert.Equal("Point", new Obj3D_Point().Name);
            Assert.Equal("Curve", new Obj3D_Line().Name);
            Assert.Equal("Surface", new Obj3D_Face().Name);
            Assert.Equal("Surface", new Obj3D_Shell().Name);
            Assert.Equal("Solid", new Obj3D_Solid().Name);
            Assert.Equal("Curves", new Obj3D_CurveAr1().Name);
            Assert.Equal("Faces", new Obj3D_Faces().Name);
            // A plain Obj3D has no default name and reads as the empty string.
            Assert.Equal("", new Obj3D().Name);
        }

        [Fact]
        public void IsDefaultName_FollowsRenameAndSetDefaultName()
        {
            var p = new Obj3D_Point();
            Assert.True(p.IsDefaultName());

            // The arguments are name, short name and caption; a caption set this way replaces the
            // default one.
            p.SetName("Tip", "T", "Tip caption");
            Assert.False(p.IsDefaultName());
            Assert.Equal("Tip caption", p.Caption);

            // Resetting to the default name also clears the short name to null and sets the
            // caption back to the type default.
            p.SetDefaultName();
            Assert.True(p.IsDefaultName());
            Assert.Null(p.ShortName);
            Assert.Equal("Point", p.Caption);
        }

        [Fact]
        public void NamedConstructor_UsesNameAsCaption()
        {
            // With the two-argument constructor, the caption takes the name.
            var o = new Obj3D("Body", "B");
            Assert.Equal("Body", o.Name);
            Assert.Equal("B", o.ShortName);
            Assert.Equal("Body", o.Caption);
        }

        [Fact]
        public void RenameComponentsAddingIndex_GivesTwoDigitIndices()
        {
            var root = Named("root");
            root.AddComponent(Named("x"));
            root.AddComponent(new Obj3D("y", "Y") { Caption = "own caption" });

            // Appends a two-digit index counted from 1. It overwrites a caption set earlier ("own
            // caption" becomes "Side02") but keeps the short name.
            root.RenameComponentsAddingIndex("Side");

            Assert.Equal(new[] { "Side01", "Side02" }, root.Components.Select(c => c.Name));
            Assert.Equal("Side02", root[1].Caption);
            Assert.Equal("Y", root[1].ShortName);
        }

        [Fact]
        public void RenameSameNameComponentsAddingIndex_OnlyIndexesDuplicates()
        {
            var root = Named("root");
            root.AddComponent(Named("Solid"));
            root.AddComponent(Named("Unique"));
            root.AddComponent(Named("Solid"));

            // Only names that occur more than once get an index, counted per name in order;
            // "Unique" keeps its name unchanged.
            root.RenameSameNameComponentsAddingIndex();

            Assert.Equal(new[] { "Solid01", "Unique", "Solid02" }, root.Components.Select(c => c.Name));
        }

        [Fact]
        public void RenameBy_TakesOverNameShortNameCaptionAndIndex()
        {
            var curves = new Obj3D_CurveAr1();
            curves.AddComponent(new Obj3D_Line());
            var numbered = new Obj3D_Line();
            curves.AddComponent(numbered);
            var copy = Named("other");

            // numbered is the second component of curves, so the copied caption carries index 2
            // ("Curve 2") while the name stays the type default.
            copy.RenameBy(numbered);

            Assert.Equal("Curve", copy.Name);
            Assert.Equal("Curve 2", copy.Caption);
        }

        [Fact]
        public void RenameComponentsAccordingOriginalIndex_RenamesPairwise()
        {
            var original = Named("o");
            original.AddComponent(Named("A"));
            var target = Named("t");
            target.AddComponent(Named("x"));
            target.AddComponent(Named("y"));

            // Component i of the target takes the name of component i of the original; components
            // beyond the original's count keep their own names.
            target.RenameComponentsAccordingOriginalIndex(original);

            Assert.Equal(new[] { "A", "y" }, target.Components.Select(c => c.Name));
        }

        [Fact]
        public void NamePath_JoinsNamesFromRootAndSkipsEmptyNames()
        {
            var root = new Obj3D();
            var body = new Obj3D { Name = "Body", Caption = "Body 1" };
            var face = new Obj3D { Name = "Face" };
            root.AddComponent(body);
            body.AddComponent(face);

            // The unnamed root is left out of both paths. The caption path uses "Body 1" for body,
            // and face, which has no caption set, reads as Face.
            Assert.Equal("Body.Face", face.NamePath);
            Assert.Equal("Body 1.Face", face.CaptionPath);
        }

        [Fact]
        public void OrderComponentsByCaption_SortsInPlace()
        {
            var root = Named("root");
            root.AddComponent(Named("b"));
            root.AddComponent(Named("a"));
            // Keeps the list reference so the test can show the sort reorders that same list and
            // does not replace it.
            var list = root.Components;

            root.OrderComponentsByCaption();

            Assert.Same(list, root.Components);
            Assert.Equal(new[] { "a", "b" }, root.Components.Select(c => c.Name));
        }

        [Fact]
        public void IsPathVisible_IsFalseUnderHiddenAncestor()
        {
            var root = Tree(out var child, out var grandChild);
            // The first argument is visibility and the second is recursion; only child's own flag
            // is cleared here.
            child.SetVisible(false, false);

            // grandChild's own flag stays true, but IsPathVisible also looks at ancestors and
            // finds child hidden.
            Assert.True(grandChild.Visible);
            Assert.False(grandChild.IsPathVisible);
            Assert.True(root.IsPathVisible);
        }

        [Fact]
        public void SetVisible_RecursiveReachesDescendants_NonRecursiveDoesNot()
        {
            var root = Tree(out var child, out var grandChild);
            // A non-recursive call leaves the children's flags unchanged.
            root.SetVisible(false, false);
            Assert.True(child.Visible);

            root.SetVisible(false, true);
            Assert.False(child.Visible);
            Assert.False(grandChild.Visible);
        }

        [Fact]
        public void GetVisibilityState_ReportsVisibleMixedOrInvisible()
        {
            var root = Tree(out var child, out var grandChild);
            Assert.Equal(VisibilityState.Visible, root.GetVisibilityState());

            // One hidden leaf makes the root report mixed visibility, while the leaf alone reports
            // invisible.
            grandChild.SetVisible(false, false);
            Assert.Equal(VisibilityState.MixedVisibility, root.GetVisibilityState());
            Assert.Equal(VisibilityState.Invisible, grandChild.GetVisibilityState());

            root.SetVisible(false, true);
            Assert.Equal(VisibilityState.Invisible, root.GetVisibilityState());
        }

        [Fact]
        public void AnonymousGroup_IgnoresVisibility_AndRefusesAName()
        {
            var group = new Obj3D_AnonymousGroup();
            // An anonymous group keeps its visible flag whatever SetVisible is given, and its
            // named constructor throws.
            group.SetVisible(false, false);

            Assert.True(group.Visible);
            Assert.ThrowsAny<System.Exception>(() => new Obj3D_AnonymousGroup("name", "n"));
        }
    }
}
