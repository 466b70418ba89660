/*
 * Plain record of a label's ID, name and timestamps; DeletedAt may be null.
 */
using System;

namespace Cybevel.TestPlanAutomation.TestPlans
{
    public class Label
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public DateTime? DeletedAt { get; set; }
    }
}
