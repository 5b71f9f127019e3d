/*
 * Sums resource counts per type in a dictionary. Adding a type already present adds its count to
 * the existing total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GartaLin.Classes;

namespace GartaLin
{
    public class ResourceSet
    {
        Dictionary<Resource.eType, int> resources = new Dictionary<Resource.eType, int>();

        public ResourceSet()
        {
        }

        public ResourceSet(Resource[] stack)
        {
            for (int i = 0; i < stack.Length; i++)
            {
                AddResource(stack[i]);
            }
        }

        public void AddResource(Resource resource)
        {
            // A type seen for the first time starts at zero. For example, two resources of one
            // type with counts 3 and 4 total 7.
            if (!resources.ContainsKey(resource.Type))
            {
                resources.Add(resource.Type, 0);
            }

            resources[resource.Type] += resource.Count;
        }
    }

}
