/*
 * Named, indexed cable owning an ordered fiber list that starts empty, so callers add or replace
 * fibers by position.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.TestElements.Structured
{
    public class Cable
    {
        public Cable(string name, int index)
        {
            this.Name = name;
            this.Index = index;
            this.Fibers = new List<Fiber>();
        }

        public string Name { get; private set; }

        public int Index { get; private set; }

        /// <summary>
        /// JsonInclude lets the serializer use the private setter.
        /// </summary>
        [JsonInclude]
        public List<Fiber> Fibers { get; private set; }
    }
}
