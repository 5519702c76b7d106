/*
 * Declares a partial Entity Framework Core migration class with a parameterless constructor.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable
namespace TelviDor.Infrastructure.Migrations
{
  public partial class CallCenterOutBox_OrderAppliedVersion : Migration
  {
    /// <summary>
    /// Only calls the base Migration constructor and adds no setup.
    /// </summary>
    public CallCenterOutBox_OrderAppliedVersion()
      : base()
    {
    }
  }
}
