/*
 * Declares a partial Entity Framework Core migration class whose empty constructor adds nothing
 * beyond the base Migration constructor.
 */
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace TelviDor.Infrastructure.Migrations;

public partial class Account_Hide : Migration {
    public Account_Hide() { }
}
