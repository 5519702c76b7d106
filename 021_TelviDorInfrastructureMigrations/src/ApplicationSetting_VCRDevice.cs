/*
 * EF Core migration that lets an ApplicationSetting row optionally point at a VCRDevices row; Up
 * adds the integer column, indexes it and then constrains it as a foreign key, while Down undoes
 * those steps in reverse order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using TelviDor.Infrastructure.Context;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    [DbContext(typeof(TelviDorDbContext))]
    [Migration("20240924071525_ApplicationSetting_VCRDevice")]
    public partial class ApplicationSetting_VCRDevice : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing rows get null without a default value, and a setting may
            // reference no device.
            migrationBuilder.AddColumn<int>(
                name: "ExternalVCRDeviceId",
                table: "ApplicationSetting",
                type: "integer",
                nullable: true);

            // Indexes the referencing column so lookups and joins from settings to devices avoid a
            // full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_ApplicationSetting_ExternalVCRDeviceId",
                table: "ApplicationSetting",
                column: "ExternalVCRDeviceId");

            // Restrict makes deleting a VCRDevices row fail while any setting still references it,
            // instead of cascading or nulling the link.
            migrationBuilder.AddForeignKey(
                name: "FK_ApplicationSetting_VCRDevices_ExternalVCRDeviceId",
                table: "ApplicationSetting",
                column: "ExternalVCRDeviceId",
                principalTable: "VCRDevices",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The constraint is removed before the index and column, mirroring Up in reverse.
            migrationBuilder.DropForeignKey(
                name: "FK_ApplicationSetting_VCRDevices_ExternalVCRDeviceId",
                table: "ApplicationSetting");

            migrationBuilder.DropIndex(
                name: "IX_ApplicationSetting_ExternalVCRDeviceId",
                table: "ApplicationSetting");

            // Dropping the column discards every stored device link, so rolling back loses that
            // data.
            migrationBuilder.DropColumn(
                name: "ExternalVCRDeviceId",
                table: "ApplicationSetting");
        }
    }
}
