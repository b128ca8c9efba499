/*
 * Describes a patient as DALMEVO reports it, with its token, its graph URI and the experts linked
 * to it, and a named binding of a display name to a measurement node.
 */
using System.Collections.Generic;

namespace SOLRELIN.Models
{
    public class Patient
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Token { get; set; }
        public string GraphName { get; set; }
        public virtual ICollection<ApplicationUser> AttachedExperts { get; set; } = new HashSet<ApplicationUser>();
    }

    public class MeasurementBinding
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string MeasurementNode { get; set; }
    }
}
