/*
 * Walks an Obj3D tree and returns a flat list of the objects that match none of the filter's
 * types, names, name parts or anonymous flag. Matched objects are left out, and
 * TraverseComponentsOfExcluded decides whether their components are still searched. Unmatched
 * objects are added and their components are always searched.
 */
using System;
using System.Collections.Generic;

namespace TelneVex.Filter
{
    public class ExcludeFilter : Obj3DFilter
    {
        public bool TraverseComponentsOfExcluded { get; set; }

        public ExcludeFilter()
            : base()
        {
            TraverseComponentsOfExcluded = true;
        }

        protected override void FilterRecursive(List<Obj3D> input, List<Obj3D> currentOutput)
        {
            bool isIN;
            foreach (var obj in input)
            {
                if (!currentOutput.Contains(obj))
                {
                    // The object starts as kept, and any single matching rule is enough to drop
                    // it.
                    isIN = true;
                    foreach (var t in this.types)
                    {
                        if (t.IsAssignableFrom(obj.GetType()))
                        {
                            isIN = false;
                            break;
                        }
                    }

                    foreach (var n in names)
                    {
                        if (n == obj.Name)
                        {
                            isIN = false;
                            break;
                        }
                    }

                    foreach (var np in nameParts)
                    {
                        if (obj.Name.Contains(np))
                        {
                            isIN = false;
                            break;
                        }
                    }

                    if (anonymous && IsObj3DAnonymous(obj))
                        isIN = false;

                    bool traverseComponent = true;
                    if (isIN)
                        currentOutput.Add(obj);
                    else
                        traverseComponent = TraverseComponentsOfExcluded;

                    if (traverseComponent)
                        FilterRecursive(obj.Components, currentOutput);
                }
            }
        }
    }
}
