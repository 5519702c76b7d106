using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    public partial class ControlGuest_And_Setting : Migration
    {
    }
}
