namespace TelviDor.Infrastructure.Migrations;

using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

public partial class PrinterView_Replace_OrdeType : Migration {
}
