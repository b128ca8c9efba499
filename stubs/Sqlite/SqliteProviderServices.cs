// Stand-in EF6 provider for SQLite, since the project's SQL Server cannot run here: System.Data.SQLite.EF6
// writes the SQL, Microsoft.Data.Sqlite runs it on the system's libsqlite3, and migrations get SQLite DDL.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;
using System.Data.SQLite.EF6;
using Microsoft.Data.Sqlite;

namespace SqliteEF6
{
    public class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        internal static readonly DbProviderServices SqlWriter =
            (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));

        private SqliteProviderServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(
                () => new SqliteMigrationSqlGenerator(), "Microsoft.Data.Sqlite"));
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree tree)
        {
            return new SqliteCommandDefinition(SqlWriter.CreateCommandDefinition(manifest, tree).CreateCommand());
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "ISO8601";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlWriter.GetProviderManifest(manifestToken);
        }

        // SQLite makes the file when the connection opens.
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return true;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
        }
    }

    internal class SqliteCommandDefinition : DbCommandDefinition
    {
        private readonly DbCommand prototype;

        public SqliteCommandDefinition(DbCommand prototype)
        {
            this.prototype = prototype;
        }

        public override DbCommand CreateCommand()
        {
            var command = new SqliteCommand(prototype.CommandText.Replace("last_rows_affected()", "changes()"));
            foreach (DbParameter p in prototype.Parameters)
            {
                command.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value) { DbType = p.DbType });
            }
            return command;
        }
    }

    internal class SqliteMigrationSqlGenerator : MigrationSqlGenerator
    {
        /// <summary>
        /// Unlike EF's SQL Server migration generator, which handles column, drop, rename and raw
        /// SQL operations, this one writes only table, index and history statements and throws
        /// NotSupportedException for anything else, so a migration that alters an existing table
        /// fails here.
        /// </summary>
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            ProviderManifest = SqliteProviderServices.Instance.GetProviderManifest(providerManifestToken);
            var operations = migrationOperations.ToList();
            var sql = new List<string>();
            foreach (MigrationOperation operation in operations)
            {
                if (operation is CreateTableOperation table)
                {
                    // SQLite cannot add a foreign key to an existing table, so each one goes into its table.
                    var keys = operations.OfType<AddForeignKeyOperation>().Where(fk => fk.DependentTable == table.Name)
                        .Select(fk => "FOREIGN KEY (" + Columns(fk.DependentColumns) + ") REFERENCES " + Name(fk.PrincipalTable)
                            + " (" + Columns(fk.PrincipalColumns) + ")" + (fk.CascadeDelete ? " ON DELETE CASCADE" : ""));
                    var columns = table.Columns.Select(c => "[" + c.Name + "] " + (c.IsIdentity ? "integer PRIMARY KEY AUTOINCREMENT"
                        : ProviderManifest.GetStoreType(c.TypeUsage).EdmType.Name + (c.IsNullable == false ? " NOT NULL" : "")));
                    if (!table.Columns.Any(c => c.IsIdentity))
                    {
                        columns = columns.Concat(new[] { "PRIMARY KEY (" + Columns(table.PrimaryKey.Columns) + ")" });
                    }
                    sql.Add("CREATE TABLE " + Name(table.Name) + " (" + string.Join(", ", columns.Concat(keys)) + ")");
                }
                else if (operation is CreateIndexOperation index)
                {
                    // Index names are global in SQLite, so they take their table's name.
                    sql.Add("CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX [" + Name(index.Table).Trim('[', ']') + "_" + index.Name
                        + "] ON " + Name(index.Table) + " (" + Columns(index.Columns) + ")");
                }
                else if (operation is HistoryOperation history)
                {
                    // A migration statement has no parameters, so the values are written as literals.
                    foreach (DbModificationCommandTree tree in history.CommandTrees)
                    {
                        DbCommand command = SqliteProviderServices.SqlWriter.CreateCommandDefinition(ProviderManifest, tree).CreateCommand();
                        string text = command.CommandText;
                        foreach (DbParameter p in command.Parameters.Cast<DbParameter>().OrderByDescending(p => p.ParameterName.Length))
                        {
                            text = text.Replace(p.ParameterName, Literal(p.Value));
                        }
                        sql.Add(text);
                    }
                }
                else if (!(operation is AddForeignKeyOperation))
                {
                    throw new NotSupportedException(operation.GetType().Name);
                }
            }
            return sql.Select(s => new MigrationStatement { Sql = s }).ToList();
        }

        private static string Name(string table)
        {
            return "[" + table.Substring(table.IndexOf('.') + 1) + "]";
        }

        private static string Columns(IEnumerable<string> columns)
        {
            return string.Join(", ", columns.Select(c => "[" + c + "]"));
        }

        private static string Literal(object value)
        {
            if (value is byte[] bytes)
            {
                return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
            }
            return value is string text ? "'" + text.Replace("'", "''") + "'" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
