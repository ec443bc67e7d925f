using System;
using System.Collections.Generic;

namespace TelneVex.Filter
{
	/// <summary>
	/// Represents an abstract filter for Obj3D types.
	/// </summary>
	public abstract class Obj3DFilter
	{
	    /// <summary>
	    /// Any one condition that matches (type, exact name, name part or anonymity) counts as a
	    /// match in the derived filters.
	    /// </summary>
	    protected List<Type> types = new List<Type>();
	    protected List<string> names = new List<string>();
	    protected List<string> nameParts = new List<string>();
        protected bool anonymous = false;

        protected abstract void FilterRecursive(List<Obj3D> input, List<Obj3D> currentOutput);
        
		/// <summary>
		/// Add Type to Filter
		/// </summary>
		public void AddType(Obj3D type)
        {
            // Registers the runtime type of the given instance, not Obj3D itself.
            this.types.Add(type.GetType());
        }

		public void AddType(Type type)
        {
            this.types.Add(type);
        }
		
		public void AddTypes(Obj3DFilter filter)
		{
			this.types.AddRange(filter.types);
		}
		
		/// <summary>
		/// Remove Type from Filter
		/// </summary>
		public void RemoveType(Obj3D type)
		{
			this.types.Remove(type.GetType());
		}
		
		public void RemoveType(Type type)
		{
			this.types.Remove(type);
		} 

		/// <summary>
		/// Removes all added types.
		/// </summary>
		public void RemoveAllTypes()
		{
			this.types.Clear();
		}
		
		/// <summary>
		/// Add exact name to Filter
		/// </summary>
		public void AddName(string name)
		{
			this.names.Add(name);
		}
		
		/// <summary>
		/// Remove exact name from Filter
		/// </summary>
		public void RemoveName(string name)
		{
			this.names.Remove(name);
		}

		/// <summary>
		/// Removes all added names.
		/// </summary>
		public void RemoveAllNames()
		{
			this.names.Clear();
		}
		
		/// <summary>
		/// Add part of a name to Filter
		/// </summary>
		public void AddNamePart(string namePart)
		{
			this.nameParts.Add(namePart);
		}
		
		/// <summary>
		/// Remove part of a name from Filter
		/// </summary>
		public void RemoveNamePart(string namePart)
		{
			this.nameParts.Remove(namePart);
		}

        /// <summary>
        /// Removes all added name parts.
        /// </summary>
        public void RemoveAllNameParts()
        {
            this.nameParts.Clear();
        }

        public void AddAnonymousObj3D()
        {
            this.anonymous = true;
        }

        protected bool IsObj3DAnonymous(Obj3D o)
        {
            // Objects anonymous only through their components are not treated as anonymous.
            return o.AnonymousState == AnonymousState.SelfOnly || o.AnonymousState == AnonymousState.SelfAndComponents;
        }

        public Obj3DContainer Filter(Obj3DContainer inputContainer)
		{
            Obj3DContainer result = new Obj3DContainer();

			if(inputContainer != null)
			{
				Obj3D o = inputContainer as Obj3D;
				// A container that is itself an Obj3D is filtered as a single root, so the root
				// itself can be matched; otherwise its components are the roots.
				List<Obj3D> input = o == null? inputContainer.Components : new List<Obj3D> { o };
				
				List<Obj3D> output = new List<Obj3D>();
                FilterRecursive(input, output);   
                
                result.Components = output;
            }

            return result;
		}

        /// <summary>
        /// Removes all components of input which are not filtered.
		/// Keeps the treestructure so that filtered components keep their hierarchy.
		/// Therefore components in the treestructure will not be filtered.
        /// The complete treestructure will keep available in the result.
        /// </summary>
        /// <param name="input">Obj3D, which will be filtered.</param>
        public void FilterKeepTreeStructure(Obj3D input)
        {
            // Modifies input in place; components that are neither matched nor ancestors of a
            // match are removed.
            if (input.ComponentCount == 0) return;

            var filtered = new HashSet<Obj3D>(Filter(input).Components);
            var parentsOfFiltered = new HashSet<Obj3D>();
            foreach (var obj in filtered)
            {
                foreach (var parent in obj.GetParentsRecursive())
                {
                    // When a parent is already known, all its ancestors were added before, so the
                    // walk stops.
                    if (!parentsOfFiltered.Add(parent as Obj3D))  // Do not repeat when parent already added yet
                        break;

                    // Stops at input so that ancestors above it are not collected.
                    if (parent == input)  // End of recursion when input is reached
                        break;
                }
            }

            RemoveComponentsRecursive(input, filtered, parentsOfFiltered);
        }

		private void RemoveComponentsRecursive(Obj3D input, HashSet<Obj3D> filtered, HashSet<Obj3D> parentsOfFiltered)
		{
            // Iterates backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = input.ComponentCount - 1; i >= 0; --i)
            {
                var component = input.Components[i];
                if (filtered.Contains(component) || parentsOfFiltered.Contains(component))
                    RemoveComponentsRecursive(component, filtered, parentsOfFiltered);
                else
                    input.Components.RemoveAt(i);
            }
		}
    }
}
