/*
 * Base classes for file exporters. A caller runs Init, adds objects, then calls Export, which
 * first prepares the object list and then calls the format-specific DoExport. The list-based
 * variant also adds each container's contents and expands instances into a flat list. The
 * tree-based variant keeps the hierarchy and records which objects start an instance group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelneVex.Transfer {
//---------------------------------------------------------------------------------------

public abstract class Exporter {
    /// <summary>
    /// May hold duplicates and inactive objects until Filter runs; the preparation steps replace
    /// this list.
    /// </summary>
    protected List<Obj3D>        objects   = new List<Obj3D>();
    protected string             filePath;
    protected bool               onlyVisible = true;

    public void Init(string filePath, bool onlyVisible) {
        this.filePath = filePath;
        this.onlyVisible = onlyVisible;
    }

    /// <summary>
    /// Add an 3D-Object container. The whole hierarchy will be added.
    /// </summary>
    /// <param name="container"></param>
    public void Add(Obj3DContainer container) {
        foreach (Obj3D obj in container) {
            Add(obj);
        }
    }

    public virtual void Add(Obj3D obj) {
        objects.Add(obj);
    }

    protected abstract bool DoExport();

    public bool Export() {
        PrepareExportObjects();
        return DoExport();
    }

    protected virtual void PrepareExportObjects() {
        Filter();
    }

    protected void Filter() {
        // Removes duplicates (first occurrence kept) and inactive objects, and, when onlyVisible
        // is set, objects whose path is not visible.
        objects = objects.Distinct().Where(o => o.IsActive && (!onlyVisible || o.IsPathVisible)).ToList();
    }

    protected static TCollection.TCollection_HAsciiString GetExportName(string name) {
        // Drops a leading "Components." prefix of 11 characters, so "Components.Pump" becomes
        // "Pump"; the ASCII round trip turns non-ASCII characters into '?'.
        var s = name.StartsWith("Components.") ? name.Remove(0, 11) : name;
        return new TCollection.TCollection_HAsciiString(
            Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(s)));
    }

}

//---------------------------------------------------------------------------------------

public abstract class ListBasedExporter : Exporter {
	public override void Add(Obj3D obj) {
		base.Add(obj);
		// For a container this runs Add(Obj3DContainer), which calls this override for each child,
		// so nested objects are added level by level.
		Add(obj as Obj3DContainer);
	}

	protected override void PrepareExportObjects() {
		base.PrepareExportObjects();
		// A temporary object wraps the list so Topology.GetWithInstances can expand instances; the
		// second Filter applies the active, visible and duplicate rules to what the expansion
		// returns.
		objects = Operations.Topology.GetWithInstances(new Obj3D{Components = objects}).Components;
		Filter();
	}
}

//---------------------------------------------------------------------------------------

public abstract class TreeBasedExporter : Exporter {
	/// <summary>
	/// Objects that have instances and no ancestor already in the set; Pdf3dExporter removes
	/// entries as it writes them.
	/// </summary>
	protected HashSet<Obj3D>     _instanceRoots = new HashSet<Obj3D>();

	protected override void PrepareExportObjects() {
		base.PrepareExportObjects();
		_instanceRoots.Clear();
		foreach (Obj3D o in objects) {
			// An object enters the set only if it has instances and no recorded root is its
			// ancestor, so which objects end up as roots depends on the order PerformRecursive
			// visits them.
			o.PerformRecursive(current => {
				var b = current.InstancesCount > 0;
				foreach (Obj3D r in _instanceRoots) {
					b = b && !r.IsAncestorOf(current);
				}
				if (b) _instanceRoots.Add(current);
			});
		}
	}
}

//---------------------------------------------------------------------------------------

}
