/*
 * Flattens an Obj3D tree into a list in which objects matching the filter's types, names, name
 * parts or anonymous flag are kept, but their components are cut off below a set depth. Unmatched
 * objects are added and their components are searched in turn. A matched object goes to
 * AddObj3DExcludingComponents, which adds it and its descendants down to ExcludeLevel minus one
 * levels.
 */
using System;
using System.Collections.Generic;

namespace TelneVex.Filter
{
    public class ExcludeComponentsFilter : Obj3DFilter
    {
        /// <summary>
        /// The depth count includes the matched object itself: 1 keeps only that object, and 2 also
        /// keeps its direct components. A value of 0 or less acts like 1.
        /// </summary>
        public int ExcludeLevel { get; set; }

        public ExcludeComponentsFilter() : base()
        {
            ExcludeLevel = 1;
        }

        protected override void FilterRecursive(List<Obj3D> input, List<Obj3D> currentOutput)
        {
            FilterRecursive(input, currentOutput, ExcludeLevel);
        }

        private void FilterRecursive(List<Obj3D> input, List<Obj3D> currentOutput, int locExcludeLevel)
        {
            bool isIN;
            foreach (var obj in input)
            {
                // Objects already in the output are skipped along with their subtrees, so an
                // object reached by several paths appears once.
                if (!currentOutput.Contains(obj))
                {
                    isIN = false;
                    foreach (var t in this.types)
                    {
                        if (t.IsAssignableFrom(obj.GetType()))
                        {
                            isIN = true;
                            break;
                        }
                    }

                    foreach (var n in names)
                    {
                        if (n == obj.Name)
                        {
                            isIN = true;
                            break;
                        }
                    }

                    foreach (var np in nameParts)
                    {
                        if (obj.Name.Contains(np))
                        {
                            isIN = true;
                            break;
                        }
                    }

                    if (anonymous && IsObj3DAnonymous(obj))
                        isIN = true;

                    if (isIN)
                        AddObj3DExcludingComponents(obj, currentOutput, locExcludeLevel - 1);
                    else
                    {
                        currentOutput.Add(obj);
                        FilterRecursive(obj.Components, currentOutput, locExcludeLevel);
                    }
                }
            }
        }

        private void AddObj3DExcludingComponents(Obj3D obj3D, List<Obj3D> currentOutput, int locExcludeLevel)
        {
            currentOutput.Add(obj3D);

            // Worked example: an ExcludeLevel of 2 calls this with 1, so the object's components
            // are added with 0 and their own components are dropped.
            if (locExcludeLevel > 0)
            {
                foreach (var component in obj3D)
                {
                    if (!currentOutput.Contains(component))
                        AddObj3DExcludingComponents(component, currentOutput, locExcludeLevel - 1);
                }
            }
        }
    }
}
