using System;
using System.Collections.Generic;

namespace TelneVex.Filter
{
    /// <summary>
    /// Traverses all components recursive and includes only the Obj3D that match one of the conditions, that are set in this filter class. When a condition is set, that applies recursive to the next components.
    /// </summary>
    public class IncludeFilter : Obj3DFilter
    {
        protected override void FilterRecursive(List<Obj3D> input, List<Obj3D> currentOutput)
        {
            bool isIn;
            foreach (var obj in input)
            {
                // Dynamic groups (exact type only) are skipped along with their components.
                if (!currentOutput.Contains(obj) && obj.GetType() != typeof(Obj3D_DynamicGroup))
                {
                    isIn = false;
                    foreach (var t in this.types)
                    {
                        if (t.IsAssignableFrom(obj.GetType()))
                        {
                            isIn = true;
                            break;
                        }
                    }

                    foreach (var n in names)
                    {
                        if (n == obj.Name)
                        {
                            isIn = true;
                            break;
                        }
                    }

                    foreach (var np in nameParts)
                    {
                        if (obj.Name.Contains(np))
                        {
                            isIn = true;
                            break;
                        }
                    }

                    if (anonymous && IsObj3DAnonymous(obj))
                        isIn = true;

                    if (isIn)
                        currentOutput.Add(obj);
                    else
                        FilterRecursive(obj.Components, currentOutput);
                }
            }
        }
    }
}
