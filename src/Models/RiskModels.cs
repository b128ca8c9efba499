/*
 * Mirrors DALMEVO's risk model: observables; risk elements and evidences that each list their
 * observables; and risk factors that link evidences, one target element and several source
 * elements.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLRELIN.Models
{
    // The seed numbers these rows itself, so their keys are not store-generated.
    public class Observable
    {
        /// <summary>
        /// With no generated value, a row added without setting Id is saved with 0, so a second
        /// such row clashes on the key.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Node { get; set; }
    }

    public class RiskElement
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Node { get; set; }
        public string Type { get; set; }
        public virtual ICollection<Observable> Observables { get; set; } = new HashSet<Observable>();
    }

    public class RiskEvidence
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Node { get; set; }
        public string RatioType { get; set; }
        public virtual ICollection<Observable> Observables { get; set; } = new HashSet<Observable>();
    }

    public class RiskFactor
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int Id { get; set; }
        public string Node { get; set; }
        public string AssociationType { get; set; }
        public virtual ICollection<RiskEvidence> RiskEvidences { get; set; } = new HashSet<RiskEvidence>();
        /// <summary>
        /// An ordinary optional reference, so a factor saved without a target keeps a null key.
        /// </summary>
        public virtual RiskElement Target { get; set; }
        public virtual ICollection<RiskElement> Sources { get; set; } = new HashSet<RiskElement>();
    }
}
