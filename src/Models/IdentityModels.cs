/*
 * Defines the signed-in user, who holds patients, and the Entity Framework context on the
 * DefaultConnection database that keeps users, patients, measurement bindings and the risk model.
 */
using System.Collections.Generic;
using System.Data.Entity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace SOLRELIN.Models
{
    public class ApplicationUser : IdentityUser
    {
        /// <summary>
        /// EF pairs this with Patient.AttachedExperts into a single many-to-many relation through
        /// one join table.
        /// </summary>
        public virtual ICollection<Patient> Patients { get; set; } = new HashSet<Patient>();
    }

    public class ApplicationDbContext : IdentityDbContext<ApplicationUser>
    {
        public ApplicationDbContext() : base("DefaultConnection")
        {
        }

        public DbSet<Patient> Patients { get; set; }
        public DbSet<MeasurementBinding> MeasurementBindings { get; set; }
        public DbSet<Observable> Observables { get; set; }
        public DbSet<RiskElement> RiskElements { get; set; }
        public DbSet<RiskEvidence> RiskEvidences { get; set; }
        public DbSet<RiskFactor> RiskFactors { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base call maps the Identity tables and gives the user-role rows their two-part
            // key, without which the model has no key for them.
            base.OnModelCreating(modelBuilder);
            // An observable, evidence or element may belong to several elements, evidences or factors.
            modelBuilder.Entity<RiskElement>().HasMany(re => re.Observables).WithMany();
            modelBuilder.Entity<RiskEvidence>().HasMany(re => re.Observables).WithMany();
            modelBuilder.Entity<RiskFactor>().HasMany(rf => rf.RiskEvidences).WithMany();
            modelBuilder.Entity<RiskFactor>().HasMany(rf => rf.Sources).WithMany();
        }
    }
}
