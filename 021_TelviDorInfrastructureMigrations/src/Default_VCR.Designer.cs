using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Domain.Enums;
using TelviDor.Domain.ValueObjects;
using TelviDor.Domain.ValueObjects.Facebook;
using TelviDor.Domain.ValueObjects.Instagram;
using TelviDor.Domain.ValueObjects.Telegram;
using TelviDor.Domain.ValueObjects.WordPress;
using TelviDor.Domain.ValueObjects.Twitter;
using TelviDor.Domain.ValueObjects.Reddit;
using TelviDor.Infrastructure.Context;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20250214085121_Default_VCR")]
    public partial class Default_VCR : Migration
    {
    }
}
