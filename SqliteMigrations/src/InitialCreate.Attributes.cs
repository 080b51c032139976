using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Aldator.Modules.WebService.DataLayer.EfCode;

#nullable disable

namespace SqliteMigrations.Migrations;

/// <inheritdoc />
[DbContext(typeof(DataContext))]
[Migration("20250807215958_InitialCreate")]
public partial class InitialCreate : Migration;
