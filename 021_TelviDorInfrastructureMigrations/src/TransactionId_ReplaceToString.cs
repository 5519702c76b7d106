using Microsoft.EntityFrameworkCore.Migrations;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore.Infrastructure;
#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class TransactionId_ReplaceToString : Migration
    {
    }
}
