using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using PrivaNo.Data;

#nullable disable

namespace PrivaNo.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20260302190121_AddCajaMultiCaja")]
    public partial class AddCajaMultiCaja : Migration
    {
    }
}
