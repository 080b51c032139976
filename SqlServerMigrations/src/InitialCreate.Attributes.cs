using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Aldator.Modules.WebService.DataLayer.EfCode;

#nullable disable

namespace SqlServerMigrations.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20250807220056_InitialCreate")]
    public partial class InitialCreate : Migration
    {
    }
}
