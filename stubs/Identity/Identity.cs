// Stand-in for ASP.NET Identity, which is not served here: only the members this application calls.
// Users, their hashed passwords, roles and user roles are stored in the application's own database.
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.AspNet.Identity.EntityFramework;

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string UserName { get; set; }
        public string PasswordHash { get; set; }
    }

    public class IdentityRole
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; }
    }

    public class IdentityUserRole
    {
        public string UserId { get; set; }
        public string RoleId { get; set; }
    }

    public class IdentityDbContext<TUser> : DbContext where TUser : IdentityUser
    {
        public IdentityDbContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public virtual IDbSet<TUser> Users { get; set; }
        public virtual IDbSet<IdentityRole> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TUser>().ToTable("AspNetUsers");
            modelBuilder.Entity<IdentityRole>().ToTable("AspNetRoles");
            modelBuilder.Entity<IdentityUserRole>().HasKey(ur => new { ur.UserId, ur.RoleId }).ToTable("AspNetUserRoles");
        }
    }

    public class UserStore<TUser> where TUser : IdentityUser
    {
        public UserStore(DbContext context)
        {
            Context = context;
        }

        public DbContext Context { get; private set; }
    }

    public class RoleStore<TRole> where TRole : IdentityRole
    {
        public RoleStore() : this(new IdentityDbContext<IdentityUser>("DefaultConnection"))
        {
        }

        public RoleStore(DbContext context)
        {
            Context = context;
        }

        public DbContext Context { get; private set; }
    }
}

namespace Microsoft.AspNet.Identity
{
    public class IdentityResult
    {
        public bool Succeeded { get; set; }
    }

    public static class IdentityExtensions
    {
        // The log-in writes the user's Id as the name of the Forms authentication ticket.
        public static string GetUserId(this IIdentity identity)
        {
            // Unlike ASP.NET Identity, which reads the NameIdentifier claim of a ClaimsIdentity,
            // this stub returns Name.
            return identity.Name;
        }
    }

    public class UserManager<TUser> where TUser : IdentityUser
    {
        private readonly DbContext db;

        public UserManager(UserStore<TUser> store)
        {
            db = store.Context;
        }

        public IdentityResult Create(TUser user, string password)
        {
            // Unlike ASP.NET Identity, this stub runs no password or user validation, and it
            // returns a failure with no errors for a taken name.
            if (db.Set<TUser>().Any(u => u.UserName == user.UserName))
            {
                return new IdentityResult();
            }
            user.PasswordHash = Hash(password, Guid.NewGuid().ToByteArray());
            db.Set<TUser>().Add(user);
            db.SaveChanges();
            return new IdentityResult { Succeeded = true };
        }

        public IdentityResult AddToRole(string userId, string role)
        {
            string roleId = db.Set<IdentityRole>().Single(r => r.Name == role).Id;
            db.Set<IdentityUserRole>().Add(new IdentityUserRole { UserId = userId, RoleId = roleId });
            db.SaveChanges();
            return new IdentityResult { Succeeded = true };
        }

        public TUser Find(string userName, string password)
        {
            TUser user = db.Set<TUser>().FirstOrDefault(u => u.UserName == userName);
            if (user == null || Hash(password, Convert.FromBase64String(user.PasswordHash).Take(16).ToArray()) != user.PasswordHash)
            {
                return null;
            }
            return user;
        }

        // PBKDF2 of the password, stored after its random 16-byte salt.
        private static string Hash(string password, byte[] salt)
        {
            // This format differs from ASP.NET Identity's own password hashes, so a hash made by
            // one is not accepted by the other.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                return Convert.ToBase64String(salt.Concat(pbkdf2.GetBytes(32)).ToArray());
            }
        }
    }

    public class RoleManager<TRole> where TRole : IdentityRole
    {
        private readonly DbContext db;

        public RoleManager(RoleStore<TRole> store)
        {
            db = store.Context;
        }

        public bool RoleExists(string name)
        {
            return db.Set<TRole>().Any(r => r.Name == name);
        }

        public IdentityResult Create(TRole role)
        {
            // Unlike ASP.NET Identity's role validator, this stub does no duplicate-name check
            // here.
            db.Set<TRole>().Add(role);
            db.SaveChanges();
            return new IdentityResult { Succeeded = true };
        }
    }
}
