using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace TelviDor.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class Baseline : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Accounts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Balance = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    StartingBalance = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    IsMain = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    HidenAccount = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Accounts", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "AppDevices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    DeviceType = table.Column<int>(type: "integer", nullable: false),
                    Count = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppDevices", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Customers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FIO = table.Column<string>(type: "text", nullable: true),
                    PhoneNumber = table.Column<string>(type: "text", nullable: true),
                    Email = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Customers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "CustomerScreenMedias",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Path = table.Column<string>(type: "text", nullable: true),
                    Hash = table.Column<string>(type: "text", nullable: true),
                    MediaType = table.Column<int>(type: "integer", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    Duration = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomerScreenMedias", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "CustomerScreenSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BackgroundPath = table.Column<string>(type: "text", nullable: true),
                    DisplayChange = table.Column<bool>(type: "boolean", nullable: false),
                    DisplayDiscount = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomerScreenSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Delivers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Price = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Delivers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "DeliveryAggregatorsSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    IsEnabled = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeliveryAggregatorsSetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "DeliveryPrices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeliveryPrices", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "HallLayoutGlobalSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EmptyBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    EmptyForegroundColor = table.Column<string>(type: "text", nullable: true),
                    EmptyBorderBrushColor = table.Column<string>(type: "text", nullable: true),
                    HasOrderBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    HasOrderForegroundColor = table.Column<string>(type: "text", nullable: true),
                    HasOrderBorderBrushColor = table.Column<string>(type: "text", nullable: true),
                    BusyBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    BusyForegroundColor = table.Column<string>(type: "text", nullable: true),
                    BusyBorderBrushColor = table.Column<string>(type: "text", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HallLayoutGlobalSetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Halls",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Percent = table.Column<decimal>(type: "numeric(10,5)", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Halls", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "IngredientCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IngredientCategories", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "IngredientMovementAggregate",
                columns: table => new
                {
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: false),
                    IncomeQuantity = table.Column<decimal>(type: "numeric", nullable: false),
                    OutcomeQuantity = table.Column<decimal>(type: "numeric", nullable: false),
                    IncomeAmount = table.Column<decimal>(type: "numeric", nullable: false),
                    OutcomeAmount = table.Column<decimal>(type: "numeric", nullable: false),
                    InventoryCount = table.Column<decimal>(type: "numeric", nullable: false),
                    Remainder = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateTable(
                name: "KioskMedia",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Hash = table.Column<string>(type: "text", nullable: true),
                    Path = table.Column<string>(type: "text", nullable: true),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    Duration = table.Column<int>(type: "integer", nullable: false),
                    MediaType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KioskMedia", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "KitchenAndDistributionUISetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    OrderTypeBackgroundColorInKitchenView = table.Column<string>(type: "text", nullable: true),
                    OrderTypeTextColorInKitchenView = table.Column<string>(type: "text", nullable: true),
                    OrderTypeBackgroundColorInDistributionView = table.Column<string>(type: "text", nullable: true),
                    OrderTypeTextColorInDistributionView = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KitchenAndDistributionUISetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LoyaltyAllowedOrderTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyAllowedOrderTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "LoyaltyCashbackSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IsEnabled = table.Column<bool>(type: "boolean", nullable: false),
                    EarnPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    EarnUnlim = table.Column<bool>(type: "boolean", nullable: false),
                    EarnDailyMaxAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: true),
                    EarnDailyMaxChecks = table.Column<int>(type: "integer", nullable: true),
                    RedeemUnlim = table.Column<bool>(type: "boolean", nullable: false),
                    RedeemDailyMaxAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: true),
                    RedeemDailyMaxChecks = table.Column<int>(type: "integer", nullable: true),
                    MaxRedeemPercentPerOrder = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    MinOrderAmountForEarn = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    MinOrderAmountForRedeem = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    LastSyncedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyCashbackSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "MarketPlaceGroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    Hash = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    LastSyncedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MarketPlaceGroups", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "MxikPrefixes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Value = table.Column<string>(type: "text", nullable: true),
                    Title = table.Column<string>(type: "text", nullable: true),
                    CashRestricted = table.Column<bool>(type: "boolean", nullable: false),
                    ScanNotRequired = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MxikPrefixes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "OrderNumberProviders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    StartNumber = table.Column<int>(type: "integer", nullable: false),
                    EndNumber = table.Column<int>(type: "integer", nullable: false),
                    SendTax = table.Column<bool>(type: "boolean", nullable: false),
                    AlwaysOn = table.Column<bool>(type: "boolean", nullable: false),
                    GroupNumber = table.Column<string>(type: "text", nullable: true),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    Mode = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderNumberProviders", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "OrderTypePercents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    PercentWithPhoneNumber = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PercentWithoutPhoneNumber = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderTypePercents", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PaymentTransactionCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IsMain = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentTransactionCategories", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PreOrderSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Notify = table.Column<bool>(type: "boolean", nullable: false),
                    NotifyBefore = table.Column<TimeSpan>(type: "interval", nullable: false),
                    ReNotificationInterval = table.Column<TimeSpan>(type: "interval", nullable: false),
                    UnableToPostponeLeftTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    AutoAccept = table.Column<bool>(type: "boolean", nullable: false),
                    AutoAcceptBeforeReservedAt = table.Column<TimeSpan>(type: "interval", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreOrderSetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PrinterKitchenSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OthersFontSize = table.Column<int>(type: "integer", nullable: false),
                    OthersFontType = table.Column<int>(type: "integer", nullable: false),
                    OrderTypeFontType = table.Column<int>(type: "integer", nullable: false),
                    OrderTypeFontSize = table.Column<int>(type: "integer", nullable: false),
                    OrderNumberFontSize = table.Column<int>(type: "integer", nullable: false),
                    OrderNumberFontType = table.Column<int>(type: "integer", nullable: false),
                    ProductFontSize = table.Column<int>(type: "integer", nullable: false),
                    ProductFontType = table.Column<int>(type: "integer", nullable: false),
                    PrintHallTitle = table.Column<bool>(type: "boolean", nullable: false),
                    SplitCanceledCheque = table.Column<bool>(type: "boolean", nullable: false),
                    DisplayGuestIdentity = table.Column<bool>(type: "boolean", nullable: false),
                    PrintComboItems = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrinterKitchenSetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PrinterPlaces",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PrinterName = table.Column<string>(type: "text", nullable: true),
                    Title = table.Column<string>(type: "text", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrinterPlaces", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "PrinterSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    HeaderText = table.Column<string>(type: "text", nullable: true),
                    FooterText = table.Column<string>(type: "text", nullable: true),
                    LogoPathBottom = table.Column<string>(type: "text", nullable: true),
                    LogoPathTop = table.Column<string>(type: "text", nullable: true),
                    ShowLogoBottom = table.Column<bool>(type: "boolean", nullable: false),
                    ShowLogoTop = table.Column<bool>(type: "boolean", nullable: false),
                    ShowOrderNumber = table.Column<bool>(type: "boolean", nullable: false),
                    ShowPhoneNumberInsteadOfOrderNumber = table.Column<bool>(type: "boolean", nullable: false),
                    HeaderPhoneNumberTextFontSize = table.Column<double>(type: "double precision", nullable: false),
                    HeaderPhoneNumberFontWeight = table.Column<int>(type: "integer", nullable: false),
                    HeaderFontSize = table.Column<double>(type: "double precision", nullable: false),
                    HeaderFontWeight = table.Column<int>(type: "integer", nullable: false),
                    FooterFontSize = table.Column<double>(type: "double precision", nullable: false),
                    FooterFontWeight = table.Column<int>(type: "integer", nullable: false),
                    OrderNumberFontSize = table.Column<double>(type: "double precision", nullable: false),
                    OrderNumberFontWeight = table.Column<int>(type: "integer", nullable: false),
                    LogoTopHeigth = table.Column<double>(type: "double precision", nullable: false),
                    LogoTopWidth = table.Column<double>(type: "double precision", nullable: false),
                    LogoBottomHeigth = table.Column<double>(type: "double precision", nullable: false),
                    LogoBottomWidth = table.Column<double>(type: "double precision", nullable: false),
                    ShowServicePercentage = table.Column<bool>(type: "boolean", nullable: false),
                    ShowWorkerCreatedName = table.Column<bool>(type: "boolean", nullable: false),
                    ShowDebtInfo = table.Column<bool>(type: "boolean", nullable: false),
                    ShowServicePercentageTitle = table.Column<bool>(type: "boolean", nullable: false),
                    ShowPaymentsType = table.Column<bool>(type: "boolean", nullable: false),
                    SplitTakeAwayAndTableOrder = table.Column<bool>(type: "boolean", nullable: false),
                    DisplayCashierName = table.Column<bool>(type: "boolean", nullable: false),
                    QuavonoText = table.Column<string>(type: "text", nullable: true),
                    QuavonoTextFontSize = table.Column<double>(type: "double precision", nullable: false),
                    QuavonoTextFontWeight = table.Column<int>(type: "integer", nullable: false),
                    ItemsFontSize = table.Column<double>(type: "double precision", nullable: false),
                    ItemsFontWeight = table.Column<int>(type: "integer", nullable: false),
                    TotalsFontSize = table.Column<double>(type: "double precision", nullable: false),
                    TotalsFontWeight = table.Column<int>(type: "integer", nullable: false),
                    ItemVerticalMargin = table.Column<double>(type: "double precision", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrinterSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ProductCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    Image = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    InSale = table.Column<bool>(type: "boolean", nullable: false),
                    ProductsPerRow = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ImageHash = table.Column<string>(type: "text", nullable: true),
                    ParentCategoryId = table.Column<int>(type: "integer", nullable: true),
                    CategoryType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductCategories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductCategories_ProductCategories_ParentCategoryId",
                        column: x => x.ParentCategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ProductGroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    CanBeUsedInOrder = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Hash = table.Column<string>(type: "text", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductGroups", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Providers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    PhoneNumber = table.Column<string>(type: "text", nullable: true),
                    Balance = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    OrganizationName = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Providers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "QrchikSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    OrgId = table.Column<string>(type: "text", nullable: true),
                    HostUrl = table.Column<string>(type: "text", nullable: true),
                    WebSocketUrl = table.Column<string>(type: "text", nullable: true),
                    Token = table.Column<string>(type: "text", nullable: true),
                    PrechequeTimeout = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_QrchikSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "RemovedEntities",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EntityId = table.Column<int>(type: "integer", nullable: false),
                    Entity = table.Column<string>(type: "text", nullable: true),
                    RemovedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemovedEntities", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ReportDebtAggregation",
                columns: table => new
                {
                    ReportDay = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Debt = table.Column<decimal>(type: "numeric", nullable: false),
                    PayedDebt = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateTable(
                name: "ReportIngredientHistoryDetailDto2",
                columns: table => new
                {
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    Income = table.Column<decimal>(type: "numeric", nullable: false),
                    Outcome = table.Column<decimal>(type: "numeric", nullable: false),
                    Id = table.Column<int>(type: "integer", nullable: false),
                    SelfPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: false),
                    WarehouseTitle = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateTable(
                name: "ReportPaymentAggregation",
                columns: table => new
                {
                    ReportDay = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Cash = table.Column<decimal>(type: "numeric", nullable: false),
                    Card = table.Column<decimal>(type: "numeric", nullable: false),
                    Cashless = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateTable(
                name: "ReportPersonalOrderAggregation",
                columns: table => new
                {
                    ReportDay = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Total = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                });

            migrationBuilder.CreateTable(
                name: "Services",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Icps = table.Column<string>(type: "text", nullable: true),
                    BarCode = table.Column<string>(type: "text", nullable: true),
                    PackageCode = table.Column<string>(type: "text", nullable: true),
                    PackageCodeRu = table.Column<string>(type: "text", nullable: true),
                    PackageCodeUz = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    UseServicePercentage = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Services", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SmsConfig",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    BaseUrl = table.Column<string>(type: "text", nullable: true),
                    Login = table.Column<string>(type: "text", nullable: true),
                    PasswordHash = table.Column<string>(type: "text", nullable: true),
                    Originator = table.Column<string>(type: "text", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    MaxSmsPerPhonePerHour = table.Column<int>(type: "integer", nullable: false),
                    MaxSmsPerDay = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SmsConfig", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SmsTemplates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Template = table.Column<string>(type: "text", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SmsTemplates", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "StopListOutboxes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    ProductName = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric", nullable: false),
                    IsUnlimited = table.Column<bool>(type: "boolean", nullable: false),
                    Timestamp = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Sent = table.Column<bool>(type: "boolean", nullable: false),
                    SentAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StopListOutboxes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SuggestionComments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Priortiy = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SuggestionComments", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SynchronizationChangedModels",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    HttpMethod = table.Column<string>(type: "text", nullable: true),
                    Url = table.Column<string>(type: "text", nullable: true),
                    JsonModel = table.Column<string>(type: "text", nullable: true),
                    Sended = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedOnLineNumber = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    SendedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SynchronizationChangedModels", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SynchronizationSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Url = table.Column<string>(type: "text", nullable: true),
                    CanSync = table.Column<bool>(type: "boolean", nullable: false),
                    FillTable = table.Column<bool>(type: "boolean", nullable: false),
                    SyncCategoriesAndProducts = table.Column<bool>(type: "boolean", nullable: false),
                    SyncIngredeints = table.Column<bool>(type: "boolean", nullable: false),
                    SyncRecipesAndItems = table.Column<bool>(type: "boolean", nullable: false),
                    SyncWorkers = table.Column<bool>(type: "boolean", nullable: false),
                    SyncOrders = table.Column<bool>(type: "boolean", nullable: false),
                    SyncCustomersAndAddressess = table.Column<bool>(type: "boolean", nullable: false),
                    SyncHallsAndTables = table.Column<bool>(type: "boolean", nullable: false),
                    SyncProviders = table.Column<bool>(type: "boolean", nullable: false),
                    SyncIncomesAndItems = table.Column<bool>(type: "boolean", nullable: false),
                    SyncShifts = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SynchronizationSetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Tariffs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tariffs", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "TelegramSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SendCheques = table.Column<bool>(type: "boolean", nullable: false),
                    SendCanceledCheques = table.Column<bool>(type: "boolean", nullable: false),
                    SendChequesWhenShiftClosed = table.Column<bool>(type: "boolean", nullable: false),
                    SendOrderItems = table.Column<bool>(type: "boolean", nullable: false),
                    TelegramIds = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TelegramSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "TillaSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IsEnabled = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TillaSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "TvControlsStyle",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    WaitingOrdersBackgroundColorRGB = table.Column<string>(type: "text", nullable: true),
                    WaitingOrderNumberPaddingLTRB = table.Column<string>(type: "text", nullable: true),
                    WaitingOrderNumberFontAttribute = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrderNumberFontSize = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrderNumberTextColorRGB = table.Column<string>(type: "text", nullable: true),
                    ReadyOrderNumberPaddingLTRB = table.Column<string>(type: "text", nullable: true),
                    ReadyOrderNumberFontAttribute = table.Column<int>(type: "integer", nullable: false),
                    ReadyOrderNumberFontSize = table.Column<int>(type: "integer", nullable: false),
                    ReadyOrderNumberTextColorRGB = table.Column<string>(type: "text", nullable: true),
                    ReadyOrderNumberBackgroundColorRGB = table.Column<string>(type: "text", nullable: true),
                    CurrentOrderNumberBackgroundColorRGB = table.Column<string>(type: "text", nullable: true),
                    CurrentOrderNumberTextColorRGB = table.Column<string>(type: "text", nullable: true),
                    CurrentOrderNumberPaddingLTRB = table.Column<string>(type: "text", nullable: true),
                    CurrentOrderNumberFontSize = table.Column<int>(type: "integer", nullable: false),
                    CurrentOrderNumberFontAttribute = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrdersDisplayCount = table.Column<int>(type: "integer", nullable: false),
                    ReadyOrdersDisplayCount = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrdersControlWidth = table.Column<string>(type: "text", nullable: true),
                    CurrentOrderControlHeight = table.Column<string>(type: "text", nullable: true),
                    WaitingOrdersColumnsCount = table.Column<int>(type: "integer", nullable: false),
                    ReadyOrdersColumnsCount = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrdersHeaderText = table.Column<string>(type: "text", nullable: true),
                    ReadyOrdersHeaderText = table.Column<string>(type: "text", nullable: true),
                    CurrentOrdersHeaderText = table.Column<string>(type: "text", nullable: true),
                    WaitingOrdersHeaderTextFontSize = table.Column<int>(type: "integer", nullable: false),
                    ReadyOrdersTextHeaderFontSize = table.Column<int>(type: "integer", nullable: false),
                    CurrentOrdersTextHeaderFontSize = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrdersTextHeaderFontAttribute = table.Column<int>(type: "integer", nullable: false),
                    ReadyOrdersTextHeaderFontAttribute = table.Column<int>(type: "integer", nullable: false),
                    CurrentOrderNumberTextHeaderFontAttribute = table.Column<int>(type: "integer", nullable: false),
                    WaitingOrderNumberTextHeaderColorRGB = table.Column<string>(type: "text", nullable: true),
                    CurrentOrderNumberTextHeaderColorRGB = table.Column<string>(type: "text", nullable: true),
                    ReadyOrderNumberTextHeaderColorRGB = table.Column<string>(type: "text", nullable: true),
                    OrderLiveTimeInMinutes = table.Column<int>(type: "integer", nullable: false),
                    SoundPath = table.Column<string>(type: "text", nullable: true),
                    TvType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TvControlsStyle", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "UnitTypes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SystemUnitType = table.Column<int>(type: "integer", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UnitTypes", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "VCRDevices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Token = table.Column<string>(type: "text", nullable: true),
                    IpAddress = table.Column<string>(type: "text", nullable: true),
                    Url = table.Column<string>(type: "text", nullable: true),
                    Login = table.Column<string>(type: "text", nullable: true),
                    HashedPassword = table.Column<string>(type: "text", nullable: true),
                    IdentifyOnlyByToken = table.Column<bool>(type: "boolean", nullable: false),
                    MerchantId = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VCRDevices", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "VCRSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ServiceIcps = table.Column<string>(type: "text", nullable: true),
                    ServiceTitle = table.Column<string>(type: "text", nullable: true),
                    ServicePackageCode = table.Column<string>(type: "text", nullable: true),
                    ServiceBarcode = table.Column<string>(type: "text", nullable: true),
                    DeliverPackageCode = table.Column<string>(type: "text", nullable: true),
                    DeliverIcps = table.Column<string>(type: "text", nullable: true),
                    DeliverBarcode = table.Column<string>(type: "text", nullable: true),
                    DeliverTitle = table.Column<string>(type: "text", nullable: true),
                    UseVAT = table.Column<bool>(type: "boolean", nullable: false),
                    VATPercent = table.Column<decimal>(type: "numeric(5,2)", nullable: false),
                    CompanyName = table.Column<string>(type: "text", nullable: true),
                    CompnayAddress = table.Column<string>(type: "text", nullable: true),
                    CompnayINN = table.Column<string>(type: "text", nullable: true),
                    Latitude = table.Column<float>(type: "real", nullable: false),
                    Longitude = table.Column<float>(type: "real", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    VCR = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VCRSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Warehouses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    IsMain = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    CompanyId = table.Column<string>(type: "text", nullable: true),
                    OrgCode = table.Column<string>(type: "text", nullable: true),
                    CompanyName = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Warehouses", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "WebEvnovikSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PrintersSynced = table.Column<bool>(type: "boolean", nullable: false),
                    SyncedOrderServiceItem = table.Column<bool>(type: "boolean", nullable: false),
                    SyncedHallsAndTables = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebEvnovikSetting", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "WebEvnovikSettingsKV",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Key = table.Column<string>(type: "text", nullable: true),
                    Value = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WebEvnovikSettingsKV", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "WorkerPercentSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MinimumOrdersCount = table.Column<int>(type: "integer", nullable: false),
                    OrderValue = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PercentageOrders = table.Column<double>(type: "double precision", nullable: false),
                    MinimumOrderValue = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Premium = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerPercentSettings", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "WorkerPersonalOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerCreatedId = table.Column<int>(type: "integer", nullable: true),
                    WorkerClosedId = table.Column<int>(type: "integer", nullable: true),
                    CompId = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Closed = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    TotalDiscount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DiscountPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    OrderNumber = table.Column<string>(type: "text", nullable: true),
                    IsCanceled = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerPersonalOrders", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Workers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: true),
                    Code = table.Column<string>(type: "text", nullable: true),
                    SwipeCardCode = table.Column<string>(type: "text", nullable: true),
                    Percent = table.Column<int>(type: "integer", nullable: false),
                    PhoneNumber = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    ImagePath = table.Column<string>(type: "text", nullable: true),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ImageHash = table.Column<string>(type: "text", nullable: true),
                    Courier_CarTittle = table.Column<string>(type: "text", nullable: true),
                    Courier_CarPlateNumber = table.Column<string>(type: "text", nullable: true),
                    CanCloseShift = table.Column<bool>(type: "boolean", nullable: false),
                    CanOpenShift = table.Column<bool>(type: "boolean", nullable: false),
                    CanMakeAsReadyOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanRemoveOrderItem = table.Column<bool>(type: "boolean", nullable: false),
                    CanUpdateClosedIncome = table.Column<bool>(type: "boolean", nullable: false),
                    CanPrintOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanCancelOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanCompleteOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanSwapTable = table.Column<bool>(type: "boolean", nullable: false),
                    CanEditOrderOpenedNotMyself = table.Column<bool>(type: "boolean", nullable: false),
                    CanPrintOrCancelOrCompleteSomeoneOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanMakeOnTheWay = table.Column<bool>(type: "boolean", nullable: false),
                    CanChangeServicePercentage = table.Column<bool>(type: "boolean", nullable: false),
                    CanSeeReport = table.Column<bool>(type: "boolean", nullable: false),
                    CanModifyPayedDebt = table.Column<bool>(type: "boolean", nullable: false),
                    CanSetTax = table.Column<bool>(type: "boolean", nullable: false),
                    CanCreateOrderWithDebt = table.Column<bool>(type: "boolean", nullable: false),
                    CanModifyOrderBeignOrderLocked = table.Column<bool>(type: "boolean", nullable: false),
                    CanSeeSetting = table.Column<bool>(type: "boolean", nullable: false),
                    HaveAccessToWorkers = table.Column<bool>(type: "boolean", nullable: false),
                    HaveAccessToOrderTypePercent = table.Column<bool>(type: "boolean", nullable: false),
                    CanRestoreOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanSetDiscount = table.Column<bool>(type: "boolean", nullable: false),
                    CanOperateWithQuavono = table.Column<bool>(type: "boolean", nullable: false),
                    CanOperateWithPreOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanSplitOrderItems = table.Column<bool>(type: "boolean", nullable: false),
                    CanMoveOrderItemsToAnotherOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanSplitOrderBetweenGuests = table.Column<bool>(type: "boolean", nullable: false),
                    CanUnionOrders = table.Column<bool>(type: "boolean", nullable: false),
                    CanSeperateOrders = table.Column<bool>(type: "boolean", nullable: false),
                    CanOperateWithPrepayments = table.Column<bool>(type: "boolean", nullable: false),
                    CanCloseOrOpenZReport = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    TransactionsAccess = table.Column<bool>(type: "boolean", nullable: false),
                    CanViewShiftData = table.Column<bool>(type: "boolean", nullable: false),
                    ControlGuestCount = table.Column<bool>(type: "boolean", nullable: false),
                    CanChangeMenu = table.Column<bool>(type: "boolean", nullable: false),
                    CanStopService = table.Column<bool>(type: "boolean", nullable: false),
                    CanStartService = table.Column<bool>(type: "boolean", nullable: false),
                    CanSetService = table.Column<bool>(type: "boolean", nullable: false),
                    CanCancelOrRestoreService = table.Column<bool>(type: "boolean", nullable: false),
                    HasOperationCommandsAccess = table.Column<bool>(type: "boolean", nullable: false),
                    CanCloseApplication = table.Column<bool>(type: "boolean", nullable: false),
                    CanChangeWaiter = table.Column<bool>(type: "boolean", nullable: false),
                    CanCancelQuavonoPayment = table.Column<bool>(type: "boolean", nullable: false),
                    CanWorkWithStopList = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessTakeAway = table.Column<bool>(type: "boolean", nullable: false),
                    CanWorkerWithReturnOrder = table.Column<bool>(type: "boolean", nullable: false),
                    CanWorkerWithTakeAwayInTable = table.Column<bool>(type: "boolean", nullable: false),
                    CanChangeClosedOrderPayment = table.Column<bool>(type: "boolean", nullable: false),
                    CanSendSms = table.Column<bool>(type: "boolean", nullable: false),
                    CanMangeProductLabel = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Workers", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "YandexMapTokens",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Token = table.Column<string>(type: "text", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    UsedToday = table.Column<int>(type: "integer", nullable: false),
                    DailyLimit = table.Column<int>(type: "integer", nullable: false),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ResetAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsDisabled = table.Column<bool>(type: "boolean", nullable: false),
                    LastUsed = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    xmin = table.Column<uint>(type: "xid", rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_YandexMapTokens", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "CancelReasons",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    ShouldWriteOffStock = table.Column<bool>(type: "boolean", nullable: false),
                    RequiresComment = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    AccountId = table.Column<int>(type: "integer", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CancelReasons", x => x.Id);
                    table.ForeignKey(
                        name: "FK_CancelReasons_Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PaymentMethods",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    TitleInCheque = table.Column<string>(type: "text", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    AccountId = table.Column<int>(type: "integer", nullable: false),
                    GuidId = table.Column<string>(type: "text", nullable: true),
                    IsAvailableOnPos = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    IsFiscal = table.Column<bool>(type: "boolean", nullable: false),
                    IsFiscalizedExternally = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentMethods", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PaymentMethods_Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "CustomerAddresses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Address = table.Column<string>(type: "text", nullable: true),
                    CustomerId = table.Column<int>(type: "integer", nullable: false),
                    Location_Latitude = table.Column<string>(type: "text", nullable: true),
                    Location_Longitude = table.Column<string>(type: "text", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    DeliveryPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    AddressComment = table.Column<string>(type: "text", nullable: true),
                    FloorNumber = table.Column<string>(type: "text", nullable: true),
                    FlatNumber = table.Column<string>(type: "text", nullable: true),
                    Entrance = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomerAddresses", x => x.Id);
                    table.ForeignKey(
                        name: "FK_CustomerAddresses_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "HallLayouts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    HallId = table.Column<int>(type: "integer", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    LastUpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ExcludeTerminalsId = table.Column<string>(type: "text", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HallLayouts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_HallLayouts_Halls_HallId",
                        column: x => x.HallId,
                        principalTable: "Halls",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MarketPlaceCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    InSale = table.Column<bool>(type: "boolean", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    MarketPlaceGroupId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MarketPlaceCategories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MarketPlaceCategories_MarketPlaceGroups_MarketPlaceGroupId",
                        column: x => x.MarketPlaceGroupId,
                        principalTable: "MarketPlaceGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PaymentTransactionCategoryItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    TransactionCategoryType = table.Column<int>(type: "integer", nullable: false),
                    PaymentTransactionCategoryId = table.Column<int>(type: "integer", nullable: false),
                    DisplayInTheCash = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentTransactionCategoryItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PaymentTransactionCategoryItems_PaymentTransactionCategorie~",
                        column: x => x.PaymentTransactionCategoryId,
                        principalTable: "PaymentTransactionCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LoyaltyExcludedCategories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CategoryId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyExcludedCategories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LoyaltyExcludedCategories_ProductCategories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "KioskUISetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CategorySelectedColor = table.Column<string>(type: "text", nullable: true),
                    NumericUpDownBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    NumericUpDownForegroundColor = table.Column<string>(type: "text", nullable: true),
                    ConfirmButtonBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    ConfirmButtonForegroundColor = table.Column<string>(type: "text", nullable: true),
                    RejectButtonBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    RejectButtonForegroundColor = table.Column<string>(type: "text", nullable: true),
                    FooterBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    FooterForegroundColor = table.Column<string>(type: "text", nullable: true),
                    CartListBoxLineColor = table.Column<string>(type: "text", nullable: true),
                    RoundedPlusButtonBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    RoundedPlusButtonForegroundColor = table.Column<string>(type: "text", nullable: true),
                    RoundedMinusButtonBackgroundColor = table.Column<string>(type: "text", nullable: true),
                    RoundedMinusButtonForegroundColor = table.Column<string>(type: "text", nullable: true),
                    ModalImageLogo = table.Column<string>(type: "text", nullable: true),
                    ModalImageLogoHash = table.Column<string>(type: "text", nullable: true),
                    ModalImageLogoHeight = table.Column<int>(type: "integer", nullable: false),
                    ModalImageLogoWidth = table.Column<int>(type: "integer", nullable: false),
                    HeaderImageLogo = table.Column<string>(type: "text", nullable: true),
                    HeaderImageLogoHash = table.Column<string>(type: "text", nullable: true),
                    HeaderImageLogoHeight = table.Column<int>(type: "integer", nullable: false),
                    HeaderImageLogoWidth = table.Column<int>(type: "integer", nullable: false),
                    HeaderImageHorizontalAlignment = table.Column<int>(type: "integer", nullable: false),
                    HeaderTitle = table.Column<string>(type: "text", nullable: true),
                    PriceForegroundColor = table.Column<string>(type: "text", nullable: true),
                    InactivityPeriodInSeconds = table.Column<int>(type: "integer", nullable: false),
                    ProductGroupId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KioskUISetting", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KioskUISetting_ProductGroups_ProductGroupId",
                        column: x => x.ProductGroupId,
                        principalTable: "ProductGroups",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ProductCategoryGroupItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    TitleRu = table.Column<string>(type: "text", nullable: true),
                    TitleEn = table.Column<string>(type: "text", nullable: true),
                    TitleUz = table.Column<string>(type: "text", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    CategoryId = table.Column<int>(type: "integer", nullable: false),
                    ParentCategoryId = table.Column<int>(type: "integer", nullable: true),
                    ProductGroupId = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    ForceActive = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductCategoryGroupItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductCategoryGroupItems_ProductCategories_CategoryId",
                        column: x => x.CategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductCategoryGroupItems_ProductCategories_ParentCategoryId",
                        column: x => x.ParentCategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ProductCategoryGroupItems_ProductGroups_ProductGroupId",
                        column: x => x.ProductGroupId,
                        principalTable: "ProductGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RateSchedules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TimingStep = table.Column<TimeSpan>(type: "interval", nullable: false),
                    TimingMode = table.Column<int>(type: "integer", nullable: false),
                    MinimumDuration = table.Column<TimeSpan>(type: "interval", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ServiceId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RateSchedules", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RateSchedules_Services_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "Services",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Tables",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: true),
                    HallId = table.Column<int>(type: "integer", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ChannelId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    ServiceId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tables", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Tables_Halls_HallId",
                        column: x => x.HallId,
                        principalTable: "Halls",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Tables_Services_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "Services",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TariffModifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IsRequired = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    TariffId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TariffModifications", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TariffModifications_Tariffs_TariffId",
                        column: x => x.TariffId,
                        principalTable: "Tariffs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Ingredients",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    MinRemainderLimit = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    MaxPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    UnitTypeId = table.Column<int>(type: "integer", nullable: true),
                    Icps = table.Column<string>(type: "text", nullable: true),
                    BarCode = table.Column<string>(type: "text", nullable: true),
                    PackageCode = table.Column<string>(type: "text", nullable: true),
                    IngredientType = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    NotifyOutOfLimit = table.Column<bool>(type: "boolean", nullable: false),
                    UseScalesForInventory = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    WeightPerUnitKg = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    AverageSelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Ingredients", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Ingredients_UnitTypes_UnitTypeId",
                        column: x => x.UnitTypeId,
                        principalTable: "UnitTypes",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ApplicationSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SumOnlyClosedOrderInReport = table.Column<bool>(type: "boolean", nullable: false),
                    PrintComboItems = table.Column<bool>(type: "boolean", nullable: false),
                    LockOrderAfterChequePrinted = table.Column<bool>(type: "boolean", nullable: false),
                    IncludeDeliverPrice = table.Column<bool>(type: "boolean", nullable: false),
                    AutoCalculateProductSelfPrice = table.Column<bool>(type: "boolean", nullable: false),
                    SortBy = table.Column<int>(type: "integer", nullable: false),
                    OrderBy = table.Column<int>(type: "integer", nullable: false),
                    MobileAppBackgroundImagePath = table.Column<string>(type: "text", nullable: true),
                    AutoCompleteExternalOrder = table.Column<bool>(type: "boolean", nullable: false),
                    GroupingNewOrderItemsInCookingScreen = table.Column<bool>(type: "boolean", nullable: false),
                    ApplicationCashboxType = table.Column<int>(type: "integer", nullable: false),
                    PrintShiftInfromationWhenItsOpened = table.Column<bool>(type: "boolean", nullable: false),
                    ShiftClosedData = table.Column<int>(type: "integer", nullable: false),
                    PrintShiftOrderInfromationWhenItsClosed = table.Column<bool>(type: "boolean", nullable: false),
                    CanCloseShiftIfAnyOrderOpenState = table.Column<bool>(type: "boolean", nullable: false),
                    CartVersion = table.Column<int>(type: "integer", nullable: false),
                    AutoNavigateNewCompleteOrderView = table.Column<bool>(type: "boolean", nullable: false),
                    PrintFiskalChequeInstedDefault = table.Column<bool>(type: "boolean", nullable: false),
                    СompletedOrderRestoreRestrictionHours = table.Column<int>(type: "integer", nullable: false),
                    CloseAndOpenZReportInFiskal = table.Column<bool>(type: "boolean", nullable: false),
                    IsQuavonoSettingConfigurated = table.Column<bool>(type: "boolean", nullable: false),
                    DayTransitionInReports = table.Column<TimeSpan>(type: "interval", nullable: false),
                    ExternalVCRDeviceId = table.Column<int>(type: "integer", nullable: true),
                    EnableWriteCommentPerOrderItem = table.Column<bool>(type: "boolean", nullable: false),
                    MenuUIVersion = table.Column<int>(type: "integer", nullable: false),
                    IsPieceSaleByWeightProhibited = table.Column<bool>(type: "boolean", nullable: false),
                    PrintSuccessfulQuavonoPaymentReceipt = table.Column<bool>(type: "boolean", nullable: false),
                    UseStopList = table.Column<bool>(type: "boolean", nullable: false),
                    ResetOrderNumbersWhenShiftClosed = table.Column<bool>(type: "boolean", nullable: false),
                    ClearStopListWhenShiftClosed = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerShiftPrintItemSortType = table.Column<int>(type: "integer", nullable: false),
                    TableClickStrategy = table.Column<int>(type: "integer", nullable: false),
                    UseFiskalPreCheque = table.Column<bool>(type: "boolean", nullable: false),
                    IsMandatoryMarkingScanDeferredAllowed = table.Column<bool>(type: "boolean", nullable: false),
                    IsCatering = table.Column<bool>(type: "boolean", nullable: false),
                    UseNewCustomerSelection = table.Column<bool>(type: "boolean", nullable: false),
                    AskGuestCountOnNewTableOrder = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApplicationSetting", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ApplicationSetting_VCRDevices_ExternalVCRDeviceId",
                        column: x => x.ExternalVCRDeviceId,
                        principalTable: "VCRDevices",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Products",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    SelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    InSale = table.Column<bool>(type: "boolean", nullable: false),
                    ProductCategoryId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    Icps = table.Column<string>(type: "text", nullable: true),
                    BarCode = table.Column<string>(type: "text", nullable: true),
                    IsCombo = table.Column<bool>(type: "boolean", nullable: false),
                    PackageCode = table.Column<string>(type: "text", nullable: true),
                    PackageCodeRu = table.Column<string>(type: "text", nullable: true),
                    PackageCodeUz = table.Column<string>(type: "text", nullable: true),
                    UseInServicePercentage = table.Column<bool>(type: "boolean", nullable: false),
                    UseLabel = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    BarCodePrinterId = table.Column<int>(type: "integer", nullable: false),
                    IsCatchWeight = table.Column<bool>(type: "boolean", nullable: false),
                    Coefficient = table.Column<double>(type: "double precision", nullable: false),
                    ImageHash = table.Column<string>(type: "text", nullable: true),
                    Description = table.Column<string>(type: "text", nullable: true),
                    PrintProductPropertyItem = table.Column<int>(type: "integer", nullable: false),
                    MeasureUnit = table.Column<int>(type: "integer", nullable: false),
                    Measure = table.Column<decimal>(type: "numeric(10,5)", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true),
                    OwnerType = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    ProductType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Products", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Products_ProductCategories_ProductCategoryId",
                        column: x => x.ProductCategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Products_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "WorkerPercentSettingItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IncreasedPercentage = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerPercentSettingId = table.Column<int>(type: "integer", nullable: false),
                    OrderType = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerPercentSettingItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WorkerPercentSettingItems_WorkerPercentSettings_WorkerPerce~",
                        column: x => x.WorkerPercentSettingId,
                        principalTable: "WorkerPercentSettings",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Incomes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    WorkerCanceledId = table.Column<int>(type: "integer", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IncomeStatus = table.Column<int>(type: "integer", nullable: false),
                    ProviderId = table.Column<int>(type: "integer", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Incomes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Incomes_Providers_ProviderId",
                        column: x => x.ProviderId,
                        principalTable: "Providers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Incomes_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Incomes_Workers_WorkerCanceledId",
                        column: x => x.WorkerCanceledId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Incomes_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InventoryWriteoffs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    InventoryStatus = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InventoryWriteoffs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffs_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffs_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffs_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LabelUpdateLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RequestedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    RequestedByWorkerId = table.Column<int>(type: "integer", nullable: false),
                    IsCompleted = table.Column<bool>(type: "boolean", nullable: false),
                    TotalProductsChecked = table.Column<int>(type: "integer", nullable: false),
                    TotalProductsChanged = table.Column<int>(type: "integer", nullable: false),
                    ChangedProductIds = table.Column<string>(type: "text", nullable: true),
                    ErrorMessage = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LabelUpdateLogs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LabelUpdateLogs_Workers_RequestedByWorkerId",
                        column: x => x.RequestedByWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Movements",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    AcceptedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    AcceptedWorkerId = table.Column<int>(type: "integer", nullable: true),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    FromWarehouseId = table.Column<int>(type: "integer", nullable: true),
                    ToWarehouseId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Movements", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Movements_Warehouses_FromWarehouseId",
                        column: x => x.FromWarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Movements_Warehouses_ToWarehouseId",
                        column: x => x.ToWarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Movements_Workers_AcceptedWorkerId",
                        column: x => x.AcceptedWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Movements_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "ReadyProductCreations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReadyProductCreations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReadyProductCreations_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "SemiProductCreationContainers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    AcceptedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    FromWarehouseId = table.Column<int>(type: "integer", nullable: true),
                    ToWarehouseId = table.Column<int>(type: "integer", nullable: true),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    AcceptedWorkerId = table.Column<int>(type: "integer", nullable: true),
                    WorkerCanceledId = table.Column<int>(type: "integer", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SemiProductCreationContainers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SemiProductCreationContainers_Warehouses_FromWarehouseId",
                        column: x => x.FromWarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_SemiProductCreationContainers_Warehouses_ToWarehouseId",
                        column: x => x.ToWarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_SemiProductCreationContainers_Workers_AcceptedWorkerId",
                        column: x => x.AcceptedWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_SemiProductCreationContainers_Workers_WorkerCanceledId",
                        column: x => x.WorkerCanceledId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_SemiProductCreationContainers_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Shifts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TotalCash = table.Column<decimal>(type: "numeric", nullable: false),
                    TotalCard = table.Column<decimal>(type: "numeric", nullable: false),
                    CreatedShiftWorkerId = table.Column<int>(type: "integer", nullable: false),
                    ClosedShiftWorkerId = table.Column<int>(type: "integer", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Closed = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Shifts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Shifts_Workers_ClosedShiftWorkerId",
                        column: x => x.ClosedShiftWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Shifts_Workers_CreatedShiftWorkerId",
                        column: x => x.CreatedShiftWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "StopListDocuments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    State = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    WorkerId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StopListDocuments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_StopListDocuments_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_StopListDocuments_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Terminals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Token = table.Column<string>(type: "text", nullable: true),
                    DeviceName = table.Column<string>(type: "text", nullable: true),
                    DisplayShortName = table.Column<string>(type: "text", nullable: true),
                    LastIpAddress = table.Column<string>(type: "text", nullable: true),
                    LastActiveAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    Balance = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ConnectionId = table.Column<string>(type: "text", nullable: true),
                    AcceptPreOrderNotification = table.Column<bool>(type: "boolean", nullable: false),
                    AcceptQuavonoPaymentNotification = table.Column<bool>(type: "boolean", nullable: false),
                    AcceptAwaitingTableOrderNotification = table.Column<bool>(type: "boolean", nullable: false),
                    AcceptDeliveryAggregatorNotification = table.Column<bool>(type: "boolean", nullable: false),
                    IsKDS = table.Column<bool>(type: "boolean", nullable: false),
                    KDSProductIds = table.Column<int[]>(type: "integer[]", nullable: true),
                    KDSComboProductIds = table.Column<int[]>(type: "integer[]", nullable: true),
                    KDSComboProductsJson = table.Column<string>(type: "text", nullable: true),
                    KDSPrintProductIds = table.Column<int[]>(type: "integer[]", nullable: true),
                    LastOutboxSequence = table.Column<long>(type: "bigint", nullable: false),
                    AppVersion = table.Column<string>(type: "text", nullable: true),
                    UpdateStage = table.Column<int>(type: "integer", nullable: false),
                    LastUpdateRequestedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Theme = table.Column<string>(type: "text", nullable: true),
                    LocalSettings = table.Column<string>(type: "text", nullable: true),
                    LocalSettingsUpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    OSName = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    OSVersion = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    OSFamily = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    DeviceType = table.Column<int>(type: "integer", nullable: false),
                    LastLoginAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    LastLoginWorkerId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Terminals", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Terminals_Workers_LastLoginWorkerId",
                        column: x => x.LastLoginWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "WorkerPermissions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerPermissions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WorkerPermissions_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LoyaltyAllowedPaymentMethods",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyAllowedPaymentMethods", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LoyaltyAllowedPaymentMethods_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "HallLayoutsSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    HallLayoutId = table.Column<int>(type: "integer", nullable: false),
                    Height = table.Column<double>(type: "double precision", nullable: false),
                    Width = table.Column<double>(type: "double precision", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HallLayoutsSetting", x => x.Id);
                    table.ForeignKey(
                        name: "FK_HallLayoutsSetting_HallLayouts_HallLayoutId",
                        column: x => x.HallLayoutId,
                        principalTable: "HallLayouts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RateScheduleIntervals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Day = table.Column<int>(type: "integer", nullable: false),
                    Start = table.Column<TimeSpan>(type: "interval", nullable: false),
                    End = table.Column<TimeSpan>(type: "interval", nullable: false),
                    RateScheduleId = table.Column<int>(type: "integer", nullable: false),
                    TariffId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RateScheduleIntervals", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RateScheduleIntervals_RateSchedules_RateScheduleId",
                        column: x => x.RateScheduleId,
                        principalTable: "RateSchedules",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RateScheduleIntervals_Tariffs_TariffId",
                        column: x => x.TariffId,
                        principalTable: "Tariffs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "HallLayoutElements",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    HallLayoutId = table.Column<int>(type: "integer", nullable: false),
                    TableId = table.Column<int>(type: "integer", nullable: true),
                    Type = table.Column<int>(type: "integer", nullable: false),
                    Style = table.Column<int>(type: "integer", nullable: false),
                    Seats = table.Column<int>(type: "integer", nullable: false),
                    Content = table.Column<string>(type: "text", nullable: true),
                    X = table.Column<double>(type: "double precision", nullable: false),
                    Y = table.Column<double>(type: "double precision", nullable: false),
                    Width = table.Column<double>(type: "double precision", nullable: false),
                    Height = table.Column<double>(type: "double precision", nullable: false),
                    Rotation = table.Column<double>(type: "double precision", nullable: false),
                    ZIndex = table.Column<int>(type: "integer", nullable: false),
                    BackgroundColor = table.Column<string>(type: "text", nullable: true),
                    ForegroundColor = table.Column<string>(type: "text", nullable: true),
                    BorderColor = table.Column<string>(type: "text", nullable: true),
                    CornerRadius = table.Column<int>(type: "integer", nullable: false),
                    CornerThickness = table.Column<int>(type: "integer", nullable: false),
                    FontSize = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HallLayoutElements", x => x.Id);
                    table.ForeignKey(
                        name: "FK_HallLayoutElements_HallLayouts_HallLayoutId",
                        column: x => x.HallLayoutId,
                        principalTable: "HallLayouts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_HallLayoutElements_Tables_TableId",
                        column: x => x.TableId,
                        principalTable: "Tables",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "TableStates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IsTableBussy = table.Column<bool>(type: "boolean", nullable: false),
                    TableModelId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TableStates", x => x.Id);
                    table.ForeignKey(
                        name: "FK_TableStates_Tables_TableModelId",
                        column: x => x.TableModelId,
                        principalTable: "Tables",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "IngredientCategoryIngredinets",
                columns: table => new
                {
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    IngredientCategoryId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IngredientCategoryIngredinets", x => new { x.IngredientCategoryId, x.IngredientId });
                    table.ForeignKey(
                        name: "FK_IngredientCategoryIngredinets_IngredientCategories_Ingredie~",
                        column: x => x.IngredientCategoryId,
                        principalTable: "IngredientCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IngredientCategoryIngredinets_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "IngredientPackings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    BarCode = table.Column<string>(type: "text", nullable: true),
                    Coefficient = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Netto = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Brutto = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Tare = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IngredientPackings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IngredientPackings_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "IngredientSelfPrices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Date = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ModelType = table.Column<int>(type: "integer", nullable: false),
                    ModelId = table.Column<int>(type: "integer", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IngredientSelfPrices", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IngredientSelfPrices_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IngredientSelfPrices_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "IngredientWarehouses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    LastUpdated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Count = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IngredientWarehouses", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IngredientWarehouses_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IngredientWarehouses_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "IngredientWriteoffs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    WriteoffAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    WriteoffCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerCanceledId = table.Column<int>(type: "integer", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    IngredientSelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IngredientWriteoffs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IngredientWriteoffs_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IngredientWriteoffs_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_IngredientWriteoffs_Workers_WorkerCanceledId",
                        column: x => x.WorkerCanceledId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_IngredientWriteoffs_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "FavoriteProducts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FavoriteProducts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_FavoriteProducts_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "KioskProductPackageSetting",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MinimumOrderAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ProductBagId = table.Column<int>(type: "integer", nullable: true),
                    AutoAddOneBagProductsIdList = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KioskProductPackageSetting", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KioskProductPackageSetting_Products_ProductBagId",
                        column: x => x.ProductBagId,
                        principalTable: "Products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "KioskSuggestionProducts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    SuggestionProductsIdList = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KioskSuggestionProducts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KioskSuggestionProducts_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LoyaltyExcludedProducts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyExcludedProducts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LoyaltyExcludedProducts_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MarketPlaceProducts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    InSale = table.Column<bool>(type: "boolean", nullable: false),
                    IsComboOrIsParent = table.Column<bool>(type: "boolean", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: true),
                    MarketPlaceCategoryId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MarketPlaceProducts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MarketPlaceProducts_MarketPlaceCategories_MarketPlaceCatego~",
                        column: x => x.MarketPlaceCategoryId,
                        principalTable: "MarketPlaceCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MarketPlaceProducts_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PrinterPlaceProduct",
                columns: table => new
                {
                    PrinterPlacesId = table.Column<int>(type: "integer", nullable: false),
                    ProductsId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrinterPlaceProduct", x => new { x.PrinterPlacesId, x.ProductsId });
                    table.ForeignKey(
                        name: "FK_PrinterPlaceProduct_PrinterPlaces_PrinterPlacesId",
                        column: x => x.PrinterPlacesId,
                        principalTable: "PrinterPlaces",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrinterPlaceProduct_Products_ProductsId",
                        column: x => x.ProductsId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductComboItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Count = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ComboItemId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductComboItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductComboItems_Products_ComboItemId",
                        column: x => x.ComboItemId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductComboItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductGroupItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    TitleRu = table.Column<string>(type: "text", nullable: true),
                    TitleUz = table.Column<string>(type: "text", nullable: true),
                    TitleEn = table.Column<string>(type: "text", nullable: true),
                    DescriptionRu = table.Column<string>(type: "text", nullable: true),
                    DescriptionUz = table.Column<string>(type: "text", nullable: true),
                    DescriptionEn = table.Column<string>(type: "text", nullable: true),
                    ProductGroupId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    ForceActive = table.Column<bool>(type: "boolean", nullable: false),
                    SynchronizeWithCurrentProduct = table.Column<bool>(type: "boolean", nullable: false),
                    ProductCategoryGroupItemId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductGroupItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductGroupItems_ProductCategoryGroupItems_ProductCategory~",
                        column: x => x.ProductCategoryGroupItemId,
                        principalTable: "ProductCategoryGroupItems",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_ProductGroupItems_ProductGroups_ProductGroupId",
                        column: x => x.ProductGroupId,
                        principalTable: "ProductGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductGroupItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductModifierGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    ModifierCategoryId = table.Column<int>(type: "integer", nullable: false),
                    MinAmount = table.Column<int>(type: "integer", nullable: false),
                    MaxAmount = table.Column<int>(type: "integer", nullable: false),
                    FreeAmount = table.Column<int>(type: "integer", nullable: false),
                    Required = table.Column<bool>(type: "boolean", nullable: false),
                    ChildModifiersHaveMinMaxRestrictions = table.Column<bool>(type: "boolean", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductModifierGroup", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductModifierGroup_ProductCategories_ModifierCategoryId",
                        column: x => x.ModifierCategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductModifierGroup_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductPhotos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    PhotoPath = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductPhotos", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductPhotos_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductPriceSchedules",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FromTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    ToTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    NewPrice = table.Column<decimal>(type: "numeric", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductPriceSchedules", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductPriceSchedules_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductPriceSchedules_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductPrinterPlaces",
                columns: table => new
                {
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    PrinterPlaceId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductPrinterPlaces", x => new { x.ProductId, x.PrinterPlaceId });
                    table.ForeignKey(
                        name: "FK_ProductPrinterPlaces_PrinterPlaces_PrinterPlaceId",
                        column: x => x.PrinterPlaceId,
                        principalTable: "PrinterPlaces",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductPrinterPlaces_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductsStopList",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    Remainder = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    LastUpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerUpdatedId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductsStopList", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductsStopList_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductsStopList_Workers_WorkerUpdatedId",
                        column: x => x.WorkerUpdatedId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ReadyProductRemovings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Count = table.Column<decimal>(type: "numeric", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReadyProductRemovings", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReadyProductRemovings_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ReadyProductRemovings_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ReadyProductWarehouses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    LastUpdated = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    IsActive = table.Column<bool>(type: "boolean", nullable: false),
                    Remainder = table.Column<decimal>(type: "numeric", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReadyProductWarehouses", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReadyProductWarehouses_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Recipes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: true),
                    IngredientId = table.Column<int>(type: "integer", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    TotalYield = table.Column<decimal>(type: "numeric(10,5)", nullable: false),
                    PortionYield = table.Column<decimal>(type: "numeric(10,5)", nullable: false),
                    WriteOffMethod = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Recipes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Recipes_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Recipes_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "RecipeSnapshoots",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FromDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ToDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ProductId = table.Column<int>(type: "integer", nullable: true),
                    IngredientId = table.Column<int>(type: "integer", nullable: true),
                    PortionYield = table.Column<decimal>(type: "numeric", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecipeSnapshoots", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RecipeSnapshoots_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_RecipeSnapshoots_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "WorkerPersonalOrderItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    WorkerPersonalOrderId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Count = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    GroupNumber = table.Column<int>(type: "integer", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CompletedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    StartedCookingAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    OrderItemState = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerPersonalOrderItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WorkerPersonalOrderItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WorkerPersonalOrderItems_WorkerPersonalOrders_WorkerPersona~",
                        column: x => x.WorkerPersonalOrderId,
                        principalTable: "WorkerPersonalOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_WorkerPersonalOrderItems_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "DidoxDocument",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    DidoxId = table.Column<string>(type: "text", nullable: true),
                    Name = table.Column<string>(type: "text", nullable: true),
                    HasMarking = table.Column<bool>(type: "boolean", nullable: false),
                    IncomeId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DidoxDocument", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DidoxDocument_Incomes_IncomeId",
                        column: x => x.IncomeId,
                        principalTable: "Incomes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InventoryWriteoffHistories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InventoryWriteoffId = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InventoryWriteoffHistories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffHistories_InventoryWriteoffs_InventoryWrit~",
                        column: x => x.InventoryWriteoffId,
                        principalTable: "InventoryWriteoffs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffHistories_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InventoryWriteoffItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InventoryWriteoffId = table.Column<int>(type: "integer", nullable: false),
                    IngredientSelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ActualCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WarehouseCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WriteoffCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InventoryWriteoffItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffItems_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffItems_InventoryWriteoffs_InventoryWriteoff~",
                        column: x => x.InventoryWriteoffId,
                        principalTable: "InventoryWriteoffs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ReadyProductCreationItem",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Count = table.Column<decimal>(type: "numeric", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    ReadyProductCreationId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReadyProductCreationItem", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReadyProductCreationItem_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ReadyProductCreationItem_ReadyProductCreations_ReadyProduct~",
                        column: x => x.ReadyProductCreationId,
                        principalTable: "ReadyProductCreations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "SemiProductCreations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ContainerQuantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PortionYield = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    SemiProductCreationContainerId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SemiProductCreations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SemiProductCreations_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SemiProductCreations_SemiProductCreationContainers_SemiProd~",
                        column: x => x.SemiProductCreationContainerId,
                        principalTable: "SemiProductCreationContainers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PaymentTransactions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PaymentTransactionType = table.Column<int>(type: "integer", nullable: false),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: true),
                    PaymentTransactionCategoryItemId = table.Column<int>(type: "integer", nullable: false),
                    CreatedWorkerId = table.Column<int>(type: "integer", nullable: false),
                    AssignedToWorkerId = table.Column<int>(type: "integer", nullable: true),
                    ShiftId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentTransactions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PaymentTransactions_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PaymentTransactions_PaymentTransactionCategoryItems_Payment~",
                        column: x => x.PaymentTransactionCategoryItemId,
                        principalTable: "PaymentTransactionCategoryItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PaymentTransactions_Shifts_ShiftId",
                        column: x => x.ShiftId,
                        principalTable: "Shifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PaymentTransactions_Workers_AssignedToWorkerId",
                        column: x => x.AssignedToWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PaymentTransactions_Workers_CreatedWorkerId",
                        column: x => x.CreatedWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProviderPaymentTransactions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    ShiftId = table.Column<int>(type: "integer", nullable: false),
                    ProviderId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProviderPaymentTransactions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProviderPaymentTransactions_Providers_ProviderId",
                        column: x => x.ProviderId,
                        principalTable: "Providers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProviderPaymentTransactions_Shifts_ShiftId",
                        column: x => x.ShiftId,
                        principalTable: "Shifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProviderPaymentTransactions_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "StopListDocumentItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Quantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    StopListDocumentId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StopListDocumentItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_StopListDocumentItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_StopListDocumentItems_StopListDocuments_StopListDocumentId",
                        column: x => x.StopListDocumentId,
                        principalTable: "StopListDocuments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "KDSOutboxMessages",
                columns: table => new
                {
                    Id = table.Column<long>(type: "bigint", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TerminalId = table.Column<int>(type: "integer", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    MessageType = table.Column<int>(type: "integer", nullable: false),
                    Payload = table.Column<string>(type: "text", nullable: true),
                    SequenceNumber = table.Column<long>(type: "bigint", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DeliveredAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KDSOutboxMessages", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KDSOutboxMessages_Terminals_TerminalId",
                        column: x => x.TerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "WorkerShifts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TotalCash = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TotalCard = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TotalCashless = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    CashAtEndOfShift = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    CashAtStartOfShift = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Closed = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerClosedId = table.Column<int>(type: "integer", nullable: true),
                    TerminalId = table.Column<int>(type: "integer", nullable: true),
                    Difference = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ShiftDifferenceType = table.Column<int>(type: "integer", nullable: false),
                    FiskalZReportId = table.Column<int>(type: "integer", nullable: true),
                    IsMigrated = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkerShifts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_WorkerShifts_Terminals_TerminalId",
                        column: x => x.TerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_WorkerShifts_Workers_WorkerClosedId",
                        column: x => x.WorkerClosedId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_WorkerShifts_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "IncomeItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    IncomedQuantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    IncomeId = table.Column<int>(type: "integer", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientMaxPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    VatRate = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    IngredientPackingId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_IncomeItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_IncomeItems_Incomes_IncomeId",
                        column: x => x.IncomeId,
                        principalTable: "Incomes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IncomeItems_IngredientPackings_IngredientPackingId",
                        column: x => x.IngredientPackingId,
                        principalTable: "IngredientPackings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_IncomeItems_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_IncomeItems_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MovementItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TotalQuantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    MovementId = table.Column<int>(type: "integer", nullable: false),
                    IngredientPackingId = table.Column<int>(type: "integer", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MovementItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MovementItems_IngredientPackings_IngredientPackingId",
                        column: x => x.IngredientPackingId,
                        principalTable: "IngredientPackings",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_MovementItems_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MovementItems_Movements_MovementId",
                        column: x => x.MovementId,
                        principalTable: "Movements",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MarketPlaceModifierGroups",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    MarketPlaceProductId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MarketPlaceModifierGroups", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MarketPlaceModifierGroups_MarketPlaceProducts_MarketPlacePr~",
                        column: x => x.MarketPlaceProductId,
                        principalTable: "MarketPlaceProducts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ProductModifier",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductModifierGroupId = table.Column<int>(type: "integer", nullable: false),
                    ModifierProductId = table.Column<int>(type: "integer", nullable: false),
                    MinAmount = table.Column<int>(type: "integer", nullable: false),
                    MaxAmount = table.Column<int>(type: "integer", nullable: false),
                    DefaultAmount = table.Column<int>(type: "integer", nullable: false),
                    FreeAmount = table.Column<int>(type: "integer", nullable: false),
                    HideIfDefaultAmount = table.Column<bool>(type: "boolean", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProductModifier", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ProductModifier_ProductModifierGroup_ProductModifierGroupId",
                        column: x => x.ProductModifierGroupId,
                        principalTable: "ProductModifierGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ProductModifier_Products_ModifierProductId",
                        column: x => x.ModifierProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RecipeItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    QuantityInPackaging = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ColdPreparationLoss = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    HotPreparationLoss = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Gross = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Net = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Yield = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    RecipeId = table.Column<int>(type: "integer", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecipeItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RecipeItems_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RecipeItems_Recipes_RecipeId",
                        column: x => x.RecipeId,
                        principalTable: "Recipes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RecipeItemSnapshoots",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    QuantityInPackaging = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ColdPreparationLoss = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    HotPreparationLoss = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    RecipeSnapshootId = table.Column<int>(type: "integer", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RecipeItemSnapshoots", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RecipeItemSnapshoots_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RecipeItemSnapshoots_RecipeSnapshoots_RecipeSnapshootId",
                        column: x => x.RecipeSnapshootId,
                        principalTable: "RecipeSnapshoots",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "InventoryWriteoffItemHistories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    InventoryWriteoffHistoryId = table.Column<int>(type: "integer", nullable: false),
                    ActualCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WarehouseCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WriteoffCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InventoryWriteoffItemHistories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffItemHistories_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_InventoryWriteoffItemHistories_InventoryWriteoffHistories_I~",
                        column: x => x.InventoryWriteoffHistoryId,
                        principalTable: "InventoryWriteoffHistories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "SemiProductCreationItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    RecipeCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TotalCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    SemiProductCreationId = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SemiProductCreationItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SemiProductCreationItems_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SemiProductCreationItems_SemiProductCreations_SemiProductCr~",
                        column: x => x.SemiProductCreationId,
                        principalTable: "SemiProductCreations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AccountTransactions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ToAccountId = table.Column<int>(type: "integer", nullable: true),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    TransactionModelId = table.Column<int>(type: "integer", nullable: true),
                    TransactionModelType = table.Column<int>(type: "integer", nullable: false),
                    WorkerShiftId = table.Column<int>(type: "integer", nullable: true),
                    FromWorkerShiftId = table.Column<int>(type: "integer", nullable: true),
                    DataJson = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    TransactionDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TransactionType = table.Column<int>(type: "integer", nullable: false),
                    State = table.Column<int>(type: "integer", nullable: false),
                    PaymentTransactionCategoryItemId = table.Column<int>(type: "integer", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    AccountId = table.Column<int>(type: "integer", nullable: true),
                    WorkerUpdatedId = table.Column<int>(type: "integer", nullable: true),
                    xmin = table.Column<uint>(type: "xid", rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AccountTransactions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AccountTransactions_Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactions_Accounts_ToAccountId",
                        column: x => x.ToAccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactions_PaymentTransactionCategoryItems_Payment~",
                        column: x => x.PaymentTransactionCategoryItemId,
                        principalTable: "PaymentTransactionCategoryItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AccountTransactions_WorkerShifts_FromWorkerShiftId",
                        column: x => x.FromWorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_AccountTransactions_WorkerShifts_WorkerShiftId",
                        column: x => x.WorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_AccountTransactions_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactions_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactions_Workers_WorkerUpdatedId",
                        column: x => x.WorkerUpdatedId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Orders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ItemTotal = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TotalDiscount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    LoyaltyDiscount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    VATTotal = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Change = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Cashback = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ServiceItemCost = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ServicePercentage = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WaiterId = table.Column<int>(type: "integer", nullable: true),
                    WaiterPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerCreatedPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerClosedPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerCreateId = table.Column<int>(type: "integer", nullable: true),
                    WorkerCloseId = table.Column<int>(type: "integer", nullable: true),
                    CompId = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Closed = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CourierId = table.Column<int>(type: "integer", nullable: true),
                    DeliverStart = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    DeliverEnd = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CustomerId = table.Column<int>(type: "integer", nullable: true),
                    TableModelId = table.Column<int>(type: "integer", nullable: true),
                    AwaitingEmptyTable = table.Column<bool>(type: "boolean", nullable: false),
                    CustomerAddressId = table.Column<int>(type: "integer", nullable: true),
                    ShiftId = table.Column<int>(type: "integer", nullable: true),
                    WorkerShiftId = table.Column<int>(type: "integer", nullable: true),
                    DiscountPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DiscountAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ExternalOrderId = table.Column<string>(type: "text", nullable: true),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    ChequePrinted = table.Column<bool>(type: "boolean", nullable: false),
                    OrderNumber = table.Column<string>(type: "text", nullable: true),
                    IsOrderReady = table.Column<bool>(type: "boolean", nullable: false),
                    GuestCount = table.Column<int>(type: "integer", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    OnlineOrderId = table.Column<int>(type: "integer", nullable: true),
                    FoodPointId = table.Column<int>(type: "integer", nullable: false),
                    OrderStatus = table.Column<int>(type: "integer", nullable: false),
                    SendedToTax = table.Column<bool>(type: "boolean", nullable: false),
                    IsCanceled = table.Column<bool>(type: "boolean", nullable: false),
                    DeliverPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DeliveryPriceIncluded = table.Column<bool>(type: "boolean", nullable: false),
                    RestoredForOrderNumber = table.Column<bool>(type: "boolean", nullable: false),
                    ToTheDoor = table.Column<bool>(type: "boolean", nullable: false),
                    ProductGroupId = table.Column<int>(type: "integer", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    Restored = table.Column<bool>(type: "boolean", nullable: false),
                    IdempotencyId = table.Column<string>(type: "text", nullable: true),
                    ParentOrderId = table.Column<int>(type: "integer", nullable: true),
                    HasService = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedTerminalId = table.Column<int>(type: "integer", nullable: true),
                    LastUpdatedTerminalId = table.Column<int>(type: "integer", nullable: true),
                    IsUnioned = table.Column<bool>(type: "boolean", nullable: false),
                    UnionedTablesIdList = table.Column<string>(type: "jsonb", nullable: true),
                    StockVersion = table.Column<int>(type: "integer", nullable: false),
                    LastAppliedVersion = table.Column<int>(type: "integer", nullable: false),
                    UnionedMainOrderId = table.Column<int>(type: "integer", nullable: true),
                    CancelReasonId = table.Column<int>(type: "integer", nullable: true),
                    ShouldWriteOffStock = table.Column<bool>(type: "boolean", nullable: false),
                    CancelComment = table.Column<string>(type: "text", nullable: true),
                    ExternalOrder = table.Column<int>(type: "integer", nullable: false),
                    ExternalName = table.Column<string>(type: "text", nullable: true),
                    ExternalPaymentStatus = table.Column<int>(type: "integer", nullable: false),
                    HasExternalPayment = table.Column<bool>(type: "boolean", nullable: false),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Orders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Orders_CancelReasons_CancelReasonId",
                        column: x => x.CancelReasonId,
                        principalTable: "CancelReasons",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_CustomerAddresses_CustomerAddressId",
                        column: x => x.CustomerAddressId,
                        principalTable: "CustomerAddresses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_ProductGroups_ProductGroupId",
                        column: x => x.ProductGroupId,
                        principalTable: "ProductGroups",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Shifts_ShiftId",
                        column: x => x.ShiftId,
                        principalTable: "Shifts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Tables_TableModelId",
                        column: x => x.TableModelId,
                        principalTable: "Tables",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Terminals_CreatedTerminalId",
                        column: x => x.CreatedTerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Terminals_LastUpdatedTerminalId",
                        column: x => x.LastUpdatedTerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_WorkerShifts_WorkerShiftId",
                        column: x => x.WorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Workers_CourierId",
                        column: x => x.CourierId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Orders_Workers_WaiterId",
                        column: x => x.WaiterId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "Mark",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductType = table.Column<int>(type: "integer", nullable: false),
                    Kiz = table.Column<string>(type: "text", nullable: true),
                    Nomupak = table.Column<string>(type: "text", nullable: true),
                    IncomeItemId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Mark", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Mark_IncomeItems_IncomeItemId",
                        column: x => x.IncomeItemId,
                        principalTable: "IncomeItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "MarketPlaceModifiers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Title = table.Column<string>(type: "text", nullable: true),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Priority = table.Column<int>(type: "integer", nullable: false),
                    IsDeleted = table.Column<bool>(type: "boolean", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    MarketPlaceModifierGroupId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MarketPlaceModifiers", x => x.Id);
                    table.ForeignKey(
                        name: "FK_MarketPlaceModifiers_MarketPlaceModifierGroups_MarketPlaceM~",
                        column: x => x.MarketPlaceModifierGroupId,
                        principalTable: "MarketPlaceModifierGroups",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_MarketPlaceModifiers_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AccountTransactionHistories",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    AccountTransactionId = table.Column<int>(type: "integer", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UpdatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    TransactionDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TransactionType = table.Column<int>(type: "integer", nullable: false),
                    State = table.Column<int>(type: "integer", nullable: false),
                    PaymentTransactionCategoryItemId = table.Column<int>(type: "integer", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: true),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    AccountId = table.Column<int>(type: "integer", nullable: true),
                    WorkerUpdatedId = table.Column<int>(type: "integer", nullable: true),
                    xmin = table.Column<uint>(type: "xid", rowVersion: true, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AccountTransactionHistories", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AccountTransactionHistories_AccountTransactions_AccountTran~",
                        column: x => x.AccountTransactionId,
                        principalTable: "AccountTransactions",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactionHistories_Accounts_AccountId",
                        column: x => x.AccountId,
                        principalTable: "Accounts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactionHistories_PaymentTransactionCategoryItems~",
                        column: x => x.PaymentTransactionCategoryItemId,
                        principalTable: "PaymentTransactionCategoryItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AccountTransactionHistories_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_AccountTransactionHistories_Workers_WorkerUpdatedId",
                        column: x => x.WorkerUpdatedId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "CallCenterOrdersOutbox",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    WebEvnovikOrderId = table.Column<int>(type: "integer", nullable: false),
                    Version = table.Column<int>(type: "integer", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Handled = table.Column<bool>(type: "boolean", nullable: false),
                    HandeledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    ErrorCode = table.Column<int>(type: "integer", nullable: false),
                    ErrorMessage = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CallCenterOrdersOutbox", x => x.Id);
                    table.ForeignKey(
                        name: "FK_CallCenterOrdersOutbox_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "DeliveryDetails",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    AggregatorType = table.Column<int>(type: "integer", nullable: false),
                    ExternalOrderId = table.Column<string>(type: "text", nullable: true),
                    ExternalDisplayId = table.Column<string>(type: "text", nullable: true),
                    Stage = table.Column<int>(type: "integer", nullable: false),
                    PaymentType = table.Column<string>(type: "text", nullable: true),
                    ProductPaid = table.Column<bool>(type: "boolean", nullable: false),
                    CommentToOrigin = table.Column<string>(type: "text", nullable: true),
                    CommentToDestination = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeliveryDetails", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DeliveryDetails_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "KioskOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    IdempotencyId = table.Column<string>(type: "text", nullable: true),
                    State = table.Column<int>(type: "integer", nullable: false),
                    PaymentUncertain = table.Column<bool>(type: "boolean", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    LastPaymentAttemptAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PaidAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    FulfilledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KioskOrders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_KioskOrders_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "LoyaltyRedemptions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    ProviderType = table.Column<int>(type: "integer", nullable: false),
                    ExternalRedemptionId = table.Column<string>(type: "text", nullable: true),
                    PointsRedeemed = table.Column<int>(type: "integer", nullable: false),
                    RemainingBalance = table.Column<int>(type: "integer", nullable: false),
                    AmountEquivalent = table.Column<int>(type: "integer", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    IdempotencyKey = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ExternalReversalId = table.Column<string>(type: "text", nullable: true),
                    ReversalIdempotencyKey = table.Column<string>(type: "text", nullable: true),
                    ReversalReason = table.Column<string>(type: "text", nullable: true),
                    ReversedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoyaltyRedemptions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_LoyaltyRedemptions_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderComments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Content = table.Column<string>(type: "text", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CommentType = table.Column<int>(type: "integer", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderComments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderComments_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderDebts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    DueDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    CustomerId = table.Column<int>(type: "integer", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    FullyPaid = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderDebts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderDebts_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderDebts_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderDebts_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RecipeSnapshootId = table.Column<int>(type: "integer", nullable: true),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    WorkerPercent = table.Column<decimal>(type: "numeric(8,3)", nullable: false),
                    UseInServicePercentage = table.Column<bool>(type: "boolean", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    VATPercent = table.Column<decimal>(type: "numeric(5,2)", nullable: false),
                    SelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    MovedFromOrderAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    IsCombo = table.Column<bool>(type: "boolean", nullable: false),
                    FromOrderId = table.Column<int>(type: "integer", nullable: true),
                    xmin = table.Column<uint>(type: "xid", rowVersion: true, nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Count = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: true),
                    GroupNumber = table.Column<int>(type: "integer", nullable: false),
                    IsTakeAway = table.Column<bool>(type: "boolean", nullable: false),
                    GuestIdentity = table.Column<int>(type: "integer", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Labels = table.Column<string[]>(type: "text[]", nullable: true),
                    OrderItemState = table.Column<int>(type: "integer", nullable: false),
                    StartedCookingAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CompletedDateAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    CreatedTerminalId = table.Column<int>(type: "integer", nullable: true),
                    LastUpdatedTerminalId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderItems_Orders_FromOrderId",
                        column: x => x.FromOrderId,
                        principalTable: "Orders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderItems_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderItems_RecipeSnapshoots_RecipeSnapshootId",
                        column: x => x.RecipeSnapshootId,
                        principalTable: "RecipeSnapshoots",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderItems_Terminals_CreatedTerminalId",
                        column: x => x.CreatedTerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderItems_Terminals_LastUpdatedTerminalId",
                        column: x => x.LastUpdatedTerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderItems_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "OrderOutComes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: true),
                    WorkerPersonalOrderId = table.Column<int>(type: "integer", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    Entity = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderOutComes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderOutComes_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderOutComes_WorkerPersonalOrders_WorkerPersonalOrderId",
                        column: x => x.WorkerPersonalOrderId,
                        principalTable: "WorkerPersonalOrders",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "OrderPayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PaymentAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    IsPrepay = table.Column<bool>(type: "boolean", nullable: false),
                    IsExternal = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderPayments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderPayments_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderPayments_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderReturns",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    ReturnDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CanceledDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    Reason = table.Column<string>(type: "text", nullable: true),
                    ReturnToWarehouse = table.Column<bool>(type: "boolean", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    CreatedById = table.Column<int>(type: "integer", nullable: false),
                    CanceledById = table.Column<int>(type: "integer", nullable: true),
                    WorkerShiftId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderReturns", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderReturns_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderReturns_WorkerShifts_WorkerShiftId",
                        column: x => x.WorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderReturns_Workers_CanceledById",
                        column: x => x.CanceledById,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderReturns_Workers_CreatedById",
                        column: x => x.CreatedById,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderServiceItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false),
                    Cost = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    IsStarted = table.Column<bool>(type: "boolean", nullable: false),
                    TimeLimit = table.Column<TimeSpan>(type: "interval", nullable: true),
                    ElapsedTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    MinimumDuration = table.Column<TimeSpan>(type: "interval", nullable: true),
                    ServiceId = table.Column<int>(type: "integer", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    WorkerStartedId = table.Column<int>(type: "integer", nullable: false),
                    WorkerStoppedId = table.Column<int>(type: "integer", nullable: true),
                    IsCanceled = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerCanceledId = table.Column<int>(type: "integer", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    ArticulId = table.Column<int>(type: "integer", nullable: false),
                    UseServicePercentage = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderServiceItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderServiceItems_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderServiceItems_Services_ServiceId",
                        column: x => x.ServiceId,
                        principalTable: "Services",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderServiceItems_Workers_WorkerCanceledId",
                        column: x => x.WorkerCanceledId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderServiceItems_Workers_WorkerStartedId",
                        column: x => x.WorkerStartedId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderServiceItems_Workers_WorkerStoppedId",
                        column: x => x.WorkerStoppedId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "OrderVCRSales",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    GeneratedId = table.Column<string>(type: "text", nullable: true),
                    VCRDeviceId = table.Column<int>(type: "integer", nullable: true),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    State = table.Column<int>(type: "integer", nullable: false),
                    QrCodeURL = table.Column<string>(type: "text", nullable: true),
                    QrPath = table.Column<string>(type: "text", nullable: true),
                    TerminalId = table.Column<string>(type: "text", nullable: true),
                    FiscalSign = table.Column<string>(type: "text", nullable: true),
                    ResponseId = table.Column<string>(type: "text", nullable: true),
                    RecipeNumber = table.Column<string>(type: "text", nullable: true),
                    DateTime = table.Column<string>(type: "text", nullable: true),
                    DataJson = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderVCRSales", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderVCRSales_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderVCRSales_VCRDevices_VCRDeviceId",
                        column: x => x.VCRDeviceId,
                        principalTable: "VCRDevices",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "PreOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ReservedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DiscountPercent = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DiscountAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DiscountTotal = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DeliveryPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ServicePercentage = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    DeliveryPriceIncluded = table.Column<bool>(type: "boolean", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: true),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    State = table.Column<int>(type: "integer", nullable: false),
                    OrderType = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    CustomerId = table.Column<int>(type: "integer", nullable: true),
                    CustomerAddressId = table.Column<int>(type: "integer", nullable: true),
                    TableModelId = table.Column<int>(type: "integer", nullable: true),
                    WorkerShiftId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreOrders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PreOrders_CustomerAddresses_CustomerAddressId",
                        column: x => x.CustomerAddressId,
                        principalTable: "CustomerAddresses",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PreOrders_Customers_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PreOrders_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PreOrders_Tables_TableModelId",
                        column: x => x.TableModelId,
                        principalTable: "Tables",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PreOrders_WorkerShifts_WorkerShiftId",
                        column: x => x.WorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PreOrders_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PreOrders_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "QRPaymentOrder",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    PaymentAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_QRPaymentOrder", x => x.Id);
                    table.ForeignKey(
                        name: "FK_QRPaymentOrder_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_QRPaymentOrder_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "QuavonoOrders",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EvnovikOrderId = table.Column<string>(type: "text", nullable: true),
                    QuavonoOrderId = table.Column<string>(type: "text", nullable: true),
                    CheckoutUrl = table.Column<string>(type: "text", nullable: true),
                    ShortLink = table.Column<string>(type: "text", nullable: true),
                    Transaction = table.Column<string>(type: "text", nullable: true),
                    PermormTime = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Status = table.Column<string>(type: "text", nullable: true),
                    PaymentSystem = table.Column<string>(type: "text", nullable: true),
                    PaymentId = table.Column<int>(type: "integer", nullable: false),
                    CardType = table.Column<string>(type: "text", nullable: true),
                    OTP = table.Column<string>(type: "text", nullable: true),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    QuavonoMethod = table.Column<int>(type: "integer", nullable: false),
                    Handled = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_QuavonoOrders", x => x.Id);
                    table.ForeignKey(
                        name: "FK_QuavonoOrders_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ReadyProductOutComes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReadyProductOutComes", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReadyProductOutComes_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RemovedOrderItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CancelReasonId = table.Column<int>(type: "integer", nullable: true),
                    ShouldWriteOffStock = table.Column<bool>(type: "boolean", nullable: false),
                    CancelComment = table.Column<string>(type: "text", nullable: true),
                    RemovedState = table.Column<int>(type: "integer", nullable: false),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    RemovedDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Count = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: true),
                    GroupNumber = table.Column<int>(type: "integer", nullable: false),
                    IsTakeAway = table.Column<bool>(type: "boolean", nullable: false),
                    GuestIdentity = table.Column<int>(type: "integer", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    Labels = table.Column<string[]>(type: "text[]", nullable: true),
                    OrderItemState = table.Column<int>(type: "integer", nullable: false),
                    StartedCookingAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    CompletedDateAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true),
                    CreatedTerminalId = table.Column<int>(type: "integer", nullable: true),
                    LastUpdatedTerminalId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemovedOrderItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RemovedOrderItems_CancelReasons_CancelReasonId",
                        column: x => x.CancelReasonId,
                        principalTable: "CancelReasons",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_RemovedOrderItems_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RemovedOrderItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RemovedOrderItems_Terminals_CreatedTerminalId",
                        column: x => x.CreatedTerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_RemovedOrderItems_Terminals_LastUpdatedTerminalId",
                        column: x => x.LastUpdatedTerminalId,
                        principalTable: "Terminals",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_RemovedOrderItems_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "SmsLogs",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TransactionId = table.Column<string>(type: "text", nullable: true),
                    Body = table.Column<string>(type: "text", nullable: false),
                    SendedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    ErrorMessage = table.Column<string>(type: "text", nullable: true),
                    PhoneNumber = table.Column<string>(type: "text", nullable: false),
                    Success = table.Column<bool>(type: "boolean", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SmsLogs", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SmsLogs_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    table.ForeignKey(
                        name: "FK_SmsLogs_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "YandexOrderDetail",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EatsId = table.Column<string>(type: "text", nullable: true),
                    Platform = table.Column<string>(type: "text", nullable: true),
                    CancelComment = table.Column<string>(type: "text", nullable: true),
                    Discriminator = table.Column<int>(type: "integer", nullable: false),
                    Change = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    OrderId = table.Column<int>(type: "integer", nullable: false),
                    CourierArrivementDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    DeliveryDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ClientArrivementDate = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PickupCode = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_YandexOrderDetail", x => x.Id);
                    table.ForeignKey(
                        name: "FK_YandexOrderDetail_Orders_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Orders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PayedOrderDebts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Created = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    OrderDebtId = table.Column<int>(type: "integer", nullable: false),
                    WorkerShiftId = table.Column<int>(type: "integer", nullable: true),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: false),
                    NeedSync = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PayedOrderDebts", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PayedOrderDebts_OrderDebts_OrderDebtId",
                        column: x => x.OrderDebtId,
                        principalTable: "OrderDebts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PayedOrderDebts_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PayedOrderDebts_WorkerShifts_WorkerShiftId",
                        column: x => x.WorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PayedOrderDebts_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderComboItem",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderItemId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Qty = table.Column<decimal>(type: "numeric(16,5)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderComboItem", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderComboItem_OrderItems_OrderItemId",
                        column: x => x.OrderItemId,
                        principalTable: "OrderItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderComboItem_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderItemModifier",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderItemId = table.Column<int>(type: "integer", nullable: false),
                    ModifierProductId = table.Column<int>(type: "integer", nullable: false),
                    ProductModifierGroupId = table.Column<int>(type: "integer", nullable: true),
                    ModifierCategoryId = table.Column<int>(type: "integer", nullable: true),
                    HideAmount = table.Column<bool>(type: "boolean", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    FreeAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WasDefault = table.Column<bool>(type: "boolean", nullable: false),
                    HideOnPrint = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderItemModifier", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderItemModifier_OrderItems_OrderItemId",
                        column: x => x.OrderItemId,
                        principalTable: "OrderItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderItemModifier_ProductCategories_ModifierCategoryId",
                        column: x => x.ModifierCategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderItemModifier_ProductModifierGroup_ProductModifierGroup~",
                        column: x => x.ProductModifierGroupId,
                        principalTable: "ProductModifierGroup",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderItemModifier_Products_ModifierProductId",
                        column: x => x.ModifierProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderOutComeItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    LossCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    TotalConsumeCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ColdPreparationLoss = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    HotPreparationLoss = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    OrderOutComeId = table.Column<int>(type: "integer", nullable: false),
                    IngredientId = table.Column<int>(type: "integer", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderOutComeItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderOutComeItems_Ingredients_IngredientId",
                        column: x => x.IngredientId,
                        principalTable: "Ingredients",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderOutComeItems_OrderOutComes_OrderOutComeId",
                        column: x => x.OrderOutComeId,
                        principalTable: "OrderOutComes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderOutComeItems_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "OrderReturnIngredientLines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderReturnId = table.Column<int>(type: "integer", nullable: false),
                    IngredientWarehouseId = table.Column<int>(type: "integer", nullable: false),
                    TotalConsumeCount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    SelfPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderReturnIngredientLines", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderReturnIngredientLines_IngredientWarehouses_IngredientW~",
                        column: x => x.IngredientWarehouseId,
                        principalTable: "IngredientWarehouses",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderReturnIngredientLines_OrderReturns_OrderReturnId",
                        column: x => x.OrderReturnId,
                        principalTable: "OrderReturns",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderReturnLines",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderReturnId = table.Column<int>(type: "integer", nullable: false),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Quantity = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WarehouseId = table.Column<int>(type: "integer", nullable: true),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderReturnLines", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderReturnLines_OrderReturns_OrderReturnId",
                        column: x => x.OrderReturnId,
                        principalTable: "OrderReturns",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderReturnLines_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderReturnLines_Warehouses_WarehouseId",
                        column: x => x.WarehouseId,
                        principalTable: "Warehouses",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "OrderReturnPayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderReturnId = table.Column<int>(type: "integer", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderReturnPayments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderReturnPayments_OrderReturns_OrderReturnId",
                        column: x => x.OrderReturnId,
                        principalTable: "OrderReturns",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderReturnPayments_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "OrderServiceItemIntervals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false),
                    Cost = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    ModificationPrice = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    StartedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CompletedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    ElapsedTime = table.Column<TimeSpan>(type: "interval", nullable: false),
                    OrderServiceItemId = table.Column<int>(type: "integer", nullable: false),
                    TariffId = table.Column<int>(type: "integer", nullable: false),
                    TariffModificationId = table.Column<int>(type: "integer", nullable: true),
                    IsCanceled = table.Column<bool>(type: "boolean", nullable: false),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderServiceItemIntervals", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderServiceItemIntervals_OrderServiceItems_OrderServiceIte~",
                        column: x => x.OrderServiceItemId,
                        principalTable: "OrderServiceItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderServiceItemIntervals_TariffModifications_TariffModific~",
                        column: x => x.TariffModificationId,
                        principalTable: "TariffModifications",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_OrderServiceItemIntervals_Tariffs_TariffId",
                        column: x => x.TariffId,
                        principalTable: "Tariffs",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_OrderServiceItemIntervals_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                });

            migrationBuilder.CreateTable(
                name: "OrderVCRRefunds",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    OrderVCRSaleId = table.Column<int>(type: "integer", nullable: false),
                    QrCodeURL = table.Column<string>(type: "text", nullable: true),
                    QrPath = table.Column<string>(type: "text", nullable: true),
                    TerminalId = table.Column<string>(type: "text", nullable: true),
                    FiscalSign = table.Column<string>(type: "text", nullable: true),
                    ResponseId = table.Column<string>(type: "text", nullable: true),
                    RecipeNumber = table.Column<string>(type: "text", nullable: true),
                    DateTime = table.Column<string>(type: "text", nullable: true),
                    DataJson = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderVCRRefunds", x => x.Id);
                    table.ForeignKey(
                        name: "FK_OrderVCRRefunds_OrderVCRSales_OrderVCRSaleId",
                        column: x => x.OrderVCRSaleId,
                        principalTable: "OrderVCRSales",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PreOrderItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Count = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    GroupNumber = table.Column<int>(type: "integer", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    Comment = table.Column<string>(type: "text", nullable: true),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    UseInServicePercentage = table.Column<bool>(type: "boolean", nullable: false),
                    PreOrderId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreOrderItems", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PreOrderItems_PreOrders_PreOrderId",
                        column: x => x.PreOrderId,
                        principalTable: "PreOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PreOrderItems_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PrePayments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CreatedAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: false),
                    CanceledAt = table.Column<DateTime>(type: "timestamp without time zone", nullable: true),
                    PaymentAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WorkerId = table.Column<int>(type: "integer", nullable: false),
                    WorkerShiftId = table.Column<int>(type: "integer", nullable: false),
                    CanceledWorkerShiftId = table.Column<int>(type: "integer", nullable: true),
                    CanceledWorkerId = table.Column<int>(type: "integer", nullable: true),
                    PreOrderId = table.Column<int>(type: "integer", nullable: false),
                    State = table.Column<int>(type: "integer", nullable: false),
                    PaymentMethodId = table.Column<int>(type: "integer", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrePayments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PrePayments_PaymentMethods_PaymentMethodId",
                        column: x => x.PaymentMethodId,
                        principalTable: "PaymentMethods",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrePayments_PreOrders_PreOrderId",
                        column: x => x.PreOrderId,
                        principalTable: "PreOrders",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrePayments_WorkerShifts_CanceledWorkerShiftId",
                        column: x => x.CanceledWorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PrePayments_WorkerShifts_WorkerShiftId",
                        column: x => x.WorkerShiftId,
                        principalTable: "WorkerShifts",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PrePayments_Workers_CanceledWorkerId",
                        column: x => x.CanceledWorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PrePayments_Workers_WorkerId",
                        column: x => x.WorkerId,
                        principalTable: "Workers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ReadyProductOutComeItem",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ProductId = table.Column<int>(type: "integer", nullable: false),
                    Count = table.Column<decimal>(type: "numeric", nullable: false),
                    ReadyProductOutComeId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReadyProductOutComeItem", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReadyProductOutComeItem_Products_ProductId",
                        column: x => x.ProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ReadyProductOutComeItem_ReadyProductOutComes_ReadyProductOu~",
                        column: x => x.ReadyProductOutComeId,
                        principalTable: "ReadyProductOutComes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "RemovedOrderItemModifier",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RemovedOrderItemId = table.Column<int>(type: "integer", nullable: false),
                    ModifierProductId = table.Column<int>(type: "integer", nullable: false),
                    ProductModifierGroupId = table.Column<int>(type: "integer", nullable: true),
                    ModifierCategoryId = table.Column<int>(type: "integer", nullable: true),
                    HideAmount = table.Column<bool>(type: "boolean", nullable: false),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    FreeAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    WasDefault = table.Column<bool>(type: "boolean", nullable: false),
                    HideOnPrint = table.Column<bool>(type: "boolean", nullable: false),
                    SyncId = table.Column<Guid>(type: "uuid", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RemovedOrderItemModifier", x => x.Id);
                    table.ForeignKey(
                        name: "FK_RemovedOrderItemModifier_ProductCategories_ModifierCategory~",
                        column: x => x.ModifierCategoryId,
                        principalTable: "ProductCategories",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_RemovedOrderItemModifier_ProductModifierGroup_ProductModifi~",
                        column: x => x.ProductModifierGroupId,
                        principalTable: "ProductModifierGroup",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_RemovedOrderItemModifier_Products_ModifierProductId",
                        column: x => x.ModifierProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RemovedOrderItemModifier_RemovedOrderItems_RemovedOrderItem~",
                        column: x => x.RemovedOrderItemId,
                        principalTable: "RemovedOrderItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PreOrderItemModifier",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PreOrderItemId = table.Column<int>(type: "integer", nullable: false),
                    ModifierProductId = table.Column<int>(type: "integer", nullable: false),
                    ProductModifierGroupId = table.Column<int>(type: "integer", nullable: true),
                    Price = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    Amount = table.Column<decimal>(type: "numeric(16,5)", nullable: false),
                    FreeAmount = table.Column<decimal>(type: "numeric(16,5)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PreOrderItemModifier", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PreOrderItemModifier_PreOrderItems_PreOrderItemId",
                        column: x => x.PreOrderItemId,
                        principalTable: "PreOrderItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PreOrderItemModifier_ProductModifierGroup_ProductModifierGr~",
                        column: x => x.ProductModifierGroupId,
                        principalTable: "ProductModifierGroup",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_PreOrderItemModifier_Products_ModifierProductId",
                        column: x => x.ModifierProductId,
                        principalTable: "Products",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_AccountId",
                table: "AccountTransactionHistories",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_AccountTransactionId",
                table: "AccountTransactionHistories",
                column: "AccountTransactionId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_PaymentTransactionCategoryItemId",
                table: "AccountTransactionHistories",
                column: "PaymentTransactionCategoryItemId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_SyncId",
                table: "AccountTransactionHistories",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_WorkerId",
                table: "AccountTransactionHistories",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactionHistories_WorkerUpdatedId",
                table: "AccountTransactionHistories",
                column: "WorkerUpdatedId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_AccountId",
                table: "AccountTransactions",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_CanceledWorkerId",
                table: "AccountTransactions",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_FromWorkerShiftId",
                table: "AccountTransactions",
                column: "FromWorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_PaymentTransactionCategoryItemId",
                table: "AccountTransactions",
                column: "PaymentTransactionCategoryItemId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_SyncId",
                table: "AccountTransactions",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_ToAccountId",
                table: "AccountTransactions",
                column: "ToAccountId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_WorkerId",
                table: "AccountTransactions",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_WorkerShiftId",
                table: "AccountTransactions",
                column: "WorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_AccountTransactions_WorkerUpdatedId",
                table: "AccountTransactions",
                column: "WorkerUpdatedId");

            migrationBuilder.CreateIndex(
                name: "IX_AppDevices_DeviceType",
                table: "AppDevices",
                column: "DeviceType",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ApplicationSetting_ExternalVCRDeviceId",
                table: "ApplicationSetting",
                column: "ExternalVCRDeviceId");

            migrationBuilder.CreateIndex(
                name: "IX_CallCenterOrdersOutbox_OrderId",
                table: "CallCenterOrdersOutbox",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_CancelReasons_AccountId",
                table: "CancelReasons",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_CancelReasons_SyncId",
                table: "CancelReasons",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CustomerAddresses_CustomerId",
                table: "CustomerAddresses",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_DeliveryAggregatorsSetting_Type",
                table: "DeliveryAggregatorsSetting",
                column: "Type",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DeliveryDetails_OrderId",
                table: "DeliveryDetails",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DidoxDocument_DidoxId",
                table: "DidoxDocument",
                column: "DidoxId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_DidoxDocument_IncomeId",
                table: "DidoxDocument",
                column: "IncomeId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_FavoriteProducts_ProductId",
                table: "FavoriteProducts",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutElements_HallLayoutId_TableId",
                table: "HallLayoutElements",
                columns: new[] { "HallLayoutId", "TableId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutElements_SyncId",
                table: "HallLayoutElements",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutElements_TableId",
                table: "HallLayoutElements",
                column: "TableId");

            migrationBuilder.CreateIndex(
                name: "IX_HallLayouts_HallId",
                table: "HallLayouts",
                column: "HallId");

            migrationBuilder.CreateIndex(
                name: "IX_HallLayouts_SyncId",
                table: "HallLayouts",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutsSetting_HallLayoutId",
                table: "HallLayoutsSetting",
                column: "HallLayoutId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_HallLayoutsSetting_SyncId",
                table: "HallLayoutsSetting",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_IncomeItems_IncomeId",
                table: "IncomeItems",
                column: "IncomeId");

            migrationBuilder.CreateIndex(
                name: "IX_IncomeItems_IngredientId",
                table: "IncomeItems",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_IncomeItems_IngredientPackingId",
                table: "IncomeItems",
                column: "IngredientPackingId");

            migrationBuilder.CreateIndex(
                name: "IX_IncomeItems_WorkerId",
                table: "IncomeItems",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_Incomes_ProviderId",
                table: "Incomes",
                column: "ProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_Incomes_WarehouseId",
                table: "Incomes",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_Incomes_WorkerCanceledId",
                table: "Incomes",
                column: "WorkerCanceledId");

            migrationBuilder.CreateIndex(
                name: "IX_Incomes_WorkerId",
                table: "Incomes",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientCategoryIngredinets_IngredientId",
                table: "IngredientCategoryIngredinets",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientPackings_IngredientId",
                table: "IngredientPackings",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_Ingredients_UnitTypeId",
                table: "Ingredients",
                column: "UnitTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientSelfPrices_IngredientId",
                table: "IngredientSelfPrices",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientSelfPrices_WarehouseId",
                table: "IngredientSelfPrices",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientWarehouses_IngredientId",
                table: "IngredientWarehouses",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientWarehouses_WarehouseId",
                table: "IngredientWarehouses",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientWriteoffs_IngredientId",
                table: "IngredientWriteoffs",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientWriteoffs_WarehouseId",
                table: "IngredientWriteoffs",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientWriteoffs_WorkerCanceledId",
                table: "IngredientWriteoffs",
                column: "WorkerCanceledId");

            migrationBuilder.CreateIndex(
                name: "IX_IngredientWriteoffs_WorkerId",
                table: "IngredientWriteoffs",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffHistories_InventoryWriteoffId",
                table: "InventoryWriteoffHistories",
                column: "InventoryWriteoffId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffHistories_WorkerId",
                table: "InventoryWriteoffHistories",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffItemHistories_IngredientId",
                table: "InventoryWriteoffItemHistories",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffItemHistories_InventoryWriteoffHistoryId",
                table: "InventoryWriteoffItemHistories",
                column: "InventoryWriteoffHistoryId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffItems_IngredientId",
                table: "InventoryWriteoffItems",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffItems_InventoryWriteoffId",
                table: "InventoryWriteoffItems",
                column: "InventoryWriteoffId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffs_CanceledWorkerId",
                table: "InventoryWriteoffs",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffs_WarehouseId",
                table: "InventoryWriteoffs",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_InventoryWriteoffs_WorkerId",
                table: "InventoryWriteoffs",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_KDSOutboxMessages_TerminalId",
                table: "KDSOutboxMessages",
                column: "TerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_KioskOrders_OrderId",
                table: "KioskOrders",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_KioskProductPackageSetting_ProductBagId",
                table: "KioskProductPackageSetting",
                column: "ProductBagId");

            migrationBuilder.CreateIndex(
                name: "IX_KioskSuggestionProducts_ProductId",
                table: "KioskSuggestionProducts",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_KioskUISetting_ProductGroupId",
                table: "KioskUISetting",
                column: "ProductGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_LabelUpdateLogs_RequestedByWorkerId",
                table: "LabelUpdateLogs",
                column: "RequestedByWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_LoyaltyAllowedPaymentMethods_PaymentMethodId",
                table: "LoyaltyAllowedPaymentMethods",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_LoyaltyExcludedCategories_CategoryId",
                table: "LoyaltyExcludedCategories",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_LoyaltyExcludedProducts_ProductId",
                table: "LoyaltyExcludedProducts",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_LoyaltyRedemptions_OrderId",
                table: "LoyaltyRedemptions",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Mark_IncomeItemId",
                table: "Mark",
                column: "IncomeItemId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_MarketPlaceCategories_MarketPlaceGroupId",
                table: "MarketPlaceCategories",
                column: "MarketPlaceGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketPlaceModifierGroups_MarketPlaceProductId",
                table: "MarketPlaceModifierGroups",
                column: "MarketPlaceProductId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketPlaceModifiers_MarketPlaceModifierGroupId",
                table: "MarketPlaceModifiers",
                column: "MarketPlaceModifierGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketPlaceModifiers_ProductId",
                table: "MarketPlaceModifiers",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketPlaceProducts_MarketPlaceCategoryId",
                table: "MarketPlaceProducts",
                column: "MarketPlaceCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_MarketPlaceProducts_ProductId",
                table: "MarketPlaceProducts",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_MovementItems_IngredientId",
                table: "MovementItems",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_MovementItems_IngredientPackingId",
                table: "MovementItems",
                column: "IngredientPackingId");

            migrationBuilder.CreateIndex(
                name: "IX_MovementItems_MovementId",
                table: "MovementItems",
                column: "MovementId");

            migrationBuilder.CreateIndex(
                name: "IX_Movements_AcceptedWorkerId",
                table: "Movements",
                column: "AcceptedWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_Movements_CanceledWorkerId",
                table: "Movements",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_Movements_FromWarehouseId",
                table: "Movements",
                column: "FromWarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_Movements_ToWarehouseId",
                table: "Movements",
                column: "ToWarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_MxikPrefixes_Value",
                table: "MxikPrefixes",
                column: "Value",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderComboItem_OrderItemId",
                table: "OrderComboItem",
                column: "OrderItemId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderComboItem_ProductId",
                table: "OrderComboItem",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderComments_OrderId",
                table: "OrderComments",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderDebts_CustomerId",
                table: "OrderDebts",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderDebts_OrderId",
                table: "OrderDebts",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderDebts_WorkerId",
                table: "OrderDebts",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItemModifier_ModifierCategoryId",
                table: "OrderItemModifier",
                column: "ModifierCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItemModifier_ModifierProductId",
                table: "OrderItemModifier",
                column: "ModifierProductId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItemModifier_OrderItemId",
                table: "OrderItemModifier",
                column: "OrderItemId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItemModifier_ProductModifierGroupId",
                table: "OrderItemModifier",
                column: "ProductModifierGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_CreatedTerminalId",
                table: "OrderItems",
                column: "CreatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_FromOrderId",
                table: "OrderItems",
                column: "FromOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_LastUpdatedTerminalId",
                table: "OrderItems",
                column: "LastUpdatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_OrderId",
                table: "OrderItems",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_ProductId",
                table: "OrderItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_RecipeSnapshootId",
                table: "OrderItems",
                column: "RecipeSnapshootId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderItems_WorkerId",
                table: "OrderItems",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderOutComeItems_IngredientId",
                table: "OrderOutComeItems",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderOutComeItems_OrderOutComeId",
                table: "OrderOutComeItems",
                column: "OrderOutComeId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderOutComeItems_WarehouseId",
                table: "OrderOutComeItems",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderOutComes_OrderId",
                table: "OrderOutComes",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderOutComes_WorkerPersonalOrderId",
                table: "OrderOutComes",
                column: "WorkerPersonalOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderPayments_OrderId",
                table: "OrderPayments",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderPayments_PaymentMethodId",
                table: "OrderPayments",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnIngredientLines_IngredientWarehouseId",
                table: "OrderReturnIngredientLines",
                column: "IngredientWarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnIngredientLines_OrderReturnId",
                table: "OrderReturnIngredientLines",
                column: "OrderReturnId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnLines_OrderReturnId",
                table: "OrderReturnLines",
                column: "OrderReturnId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnLines_ProductId",
                table: "OrderReturnLines",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnLines_WarehouseId",
                table: "OrderReturnLines",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnPayments_OrderReturnId",
                table: "OrderReturnPayments",
                column: "OrderReturnId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturnPayments_PaymentMethodId",
                table: "OrderReturnPayments",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturns_CanceledById",
                table: "OrderReturns",
                column: "CanceledById");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturns_CreatedById",
                table: "OrderReturns",
                column: "CreatedById");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturns_OrderId",
                table: "OrderReturns",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderReturns_WorkerShiftId",
                table: "OrderReturns",
                column: "WorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_CancelReasonId",
                table: "Orders",
                column: "CancelReasonId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_CourierId",
                table: "Orders",
                column: "CourierId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_CreatedTerminalId",
                table: "Orders",
                column: "CreatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_CustomerAddressId",
                table: "Orders",
                column: "CustomerAddressId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_CustomerId",
                table: "Orders",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_LastUpdatedTerminalId",
                table: "Orders",
                column: "LastUpdatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_OnlineOrderId",
                table: "Orders",
                column: "OnlineOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_ProductGroupId",
                table: "Orders",
                column: "ProductGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_ShiftId",
                table: "Orders",
                column: "ShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_TableModelId",
                table: "Orders",
                column: "TableModelId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_WaiterId",
                table: "Orders",
                column: "WaiterId");

            migrationBuilder.CreateIndex(
                name: "IX_Orders_WorkerShiftId",
                table: "Orders",
                column: "WorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItemIntervals_CanceledWorkerId",
                table: "OrderServiceItemIntervals",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItemIntervals_OrderServiceItemId",
                table: "OrderServiceItemIntervals",
                column: "OrderServiceItemId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItemIntervals_TariffId",
                table: "OrderServiceItemIntervals",
                column: "TariffId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItemIntervals_TariffModificationId",
                table: "OrderServiceItemIntervals",
                column: "TariffModificationId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItems_OrderId",
                table: "OrderServiceItems",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItems_ServiceId",
                table: "OrderServiceItems",
                column: "ServiceId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItems_WorkerCanceledId",
                table: "OrderServiceItems",
                column: "WorkerCanceledId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItems_WorkerStartedId",
                table: "OrderServiceItems",
                column: "WorkerStartedId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderServiceItems_WorkerStoppedId",
                table: "OrderServiceItems",
                column: "WorkerStoppedId");

            migrationBuilder.CreateIndex(
                name: "IX_OrderVCRRefunds_OrderVCRSaleId",
                table: "OrderVCRRefunds",
                column: "OrderVCRSaleId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderVCRSales_OrderId",
                table: "OrderVCRSales",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_OrderVCRSales_VCRDeviceId",
                table: "OrderVCRSales",
                column: "VCRDeviceId");

            migrationBuilder.CreateIndex(
                name: "IX_PayedOrderDebts_OrderDebtId",
                table: "PayedOrderDebts",
                column: "OrderDebtId");

            migrationBuilder.CreateIndex(
                name: "IX_PayedOrderDebts_PaymentMethodId",
                table: "PayedOrderDebts",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_PayedOrderDebts_WorkerId",
                table: "PayedOrderDebts",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PayedOrderDebts_WorkerShiftId",
                table: "PayedOrderDebts",
                column: "WorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentMethods_AccountId",
                table: "PaymentMethods",
                column: "AccountId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentTransactionCategoryItems_PaymentTransactionCategoryId",
                table: "PaymentTransactionCategoryItems",
                column: "PaymentTransactionCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentTransactions_AssignedToWorkerId",
                table: "PaymentTransactions",
                column: "AssignedToWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentTransactions_CreatedWorkerId",
                table: "PaymentTransactions",
                column: "CreatedWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentTransactions_PaymentMethodId",
                table: "PaymentTransactions",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentTransactions_PaymentTransactionCategoryItemId",
                table: "PaymentTransactions",
                column: "PaymentTransactionCategoryItemId");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentTransactions_ShiftId",
                table: "PaymentTransactions",
                column: "ShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrderItemModifier_ModifierProductId",
                table: "PreOrderItemModifier",
                column: "ModifierProductId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrderItemModifier_PreOrderItemId",
                table: "PreOrderItemModifier",
                column: "PreOrderItemId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrderItemModifier_ProductModifierGroupId",
                table: "PreOrderItemModifier",
                column: "ProductModifierGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrderItems_PreOrderId",
                table: "PreOrderItems",
                column: "PreOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrderItems_ProductId",
                table: "PreOrderItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_CanceledWorkerId",
                table: "PreOrders",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_CustomerAddressId",
                table: "PreOrders",
                column: "CustomerAddressId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_CustomerId",
                table: "PreOrders",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_OrderId",
                table: "PreOrders",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_SyncId",
                table: "PreOrders",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_TableModelId",
                table: "PreOrders",
                column: "TableModelId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_WorkerId",
                table: "PreOrders",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PreOrders_WorkerShiftId",
                table: "PreOrders",
                column: "WorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_CanceledWorkerId",
                table: "PrePayments",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_CanceledWorkerShiftId",
                table: "PrePayments",
                column: "CanceledWorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_PaymentMethodId",
                table: "PrePayments",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_PreOrderId",
                table: "PrePayments",
                column: "PreOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_SyncId",
                table: "PrePayments",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_WorkerId",
                table: "PrePayments",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_PrePayments_WorkerShiftId",
                table: "PrePayments",
                column: "WorkerShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_PrinterPlaceProduct_ProductsId",
                table: "PrinterPlaceProduct",
                column: "ProductsId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductCategories_ParentCategoryId",
                table: "ProductCategories",
                column: "ParentCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductCategories_SyncId",
                table: "ProductCategories",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProductCategoryGroupItems_CategoryId",
                table: "ProductCategoryGroupItems",
                column: "CategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductCategoryGroupItems_ParentCategoryId",
                table: "ProductCategoryGroupItems",
                column: "ParentCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductCategoryGroupItems_ProductGroupId",
                table: "ProductCategoryGroupItems",
                column: "ProductGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductComboItems_ComboItemId",
                table: "ProductComboItems",
                column: "ComboItemId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductComboItems_ProductId",
                table: "ProductComboItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductGroupItems_ProductCategoryGroupItemId",
                table: "ProductGroupItems",
                column: "ProductCategoryGroupItemId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductGroupItems_ProductGroupId",
                table: "ProductGroupItems",
                column: "ProductGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductGroupItems_ProductId",
                table: "ProductGroupItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductModifier_ModifierProductId",
                table: "ProductModifier",
                column: "ModifierProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductModifier_ProductModifierGroupId",
                table: "ProductModifier",
                column: "ProductModifierGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductModifierGroup_ModifierCategoryId",
                table: "ProductModifierGroup",
                column: "ModifierCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductModifierGroup_ProductId",
                table: "ProductModifierGroup",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductPhotos_ProductId",
                table: "ProductPhotos",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductPriceSchedules_ProductId",
                table: "ProductPriceSchedules",
                column: "ProductId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProductPriceSchedules_WorkerId",
                table: "ProductPriceSchedules",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductPrinterPlaces_PrinterPlaceId",
                table: "ProductPrinterPlaces",
                column: "PrinterPlaceId");

            migrationBuilder.CreateIndex(
                name: "IX_Products_ProductCategoryId",
                table: "Products",
                column: "ProductCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_Products_SyncId",
                table: "Products",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Products_WarehouseId",
                table: "Products",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_ProductsStopList_ProductId",
                table: "ProductsStopList",
                column: "ProductId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ProductsStopList_WorkerUpdatedId",
                table: "ProductsStopList",
                column: "WorkerUpdatedId");

            migrationBuilder.CreateIndex(
                name: "IX_ProviderPaymentTransactions_ProviderId",
                table: "ProviderPaymentTransactions",
                column: "ProviderId");

            migrationBuilder.CreateIndex(
                name: "IX_ProviderPaymentTransactions_ShiftId",
                table: "ProviderPaymentTransactions",
                column: "ShiftId");

            migrationBuilder.CreateIndex(
                name: "IX_ProviderPaymentTransactions_WorkerId",
                table: "ProviderPaymentTransactions",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_QRPaymentOrder_OrderId",
                table: "QRPaymentOrder",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_QRPaymentOrder_PaymentMethodId",
                table: "QRPaymentOrder",
                column: "PaymentMethodId");

            migrationBuilder.CreateIndex(
                name: "IX_QuavonoOrders_OrderId",
                table: "QuavonoOrders",
                column: "OrderId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_RateScheduleIntervals_RateScheduleId",
                table: "RateScheduleIntervals",
                column: "RateScheduleId");

            migrationBuilder.CreateIndex(
                name: "IX_RateScheduleIntervals_TariffId",
                table: "RateScheduleIntervals",
                column: "TariffId");

            migrationBuilder.CreateIndex(
                name: "IX_RateSchedules_ServiceId",
                table: "RateSchedules",
                column: "ServiceId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductCreationItem_ProductId",
                table: "ReadyProductCreationItem",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductCreationItem_ReadyProductCreationId",
                table: "ReadyProductCreationItem",
                column: "ReadyProductCreationId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductCreations_WorkerId",
                table: "ReadyProductCreations",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductOutComeItem_ProductId",
                table: "ReadyProductOutComeItem",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductOutComeItem_ReadyProductOutComeId",
                table: "ReadyProductOutComeItem",
                column: "ReadyProductOutComeId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductOutComes_OrderId",
                table: "ReadyProductOutComes",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductRemovings_ProductId",
                table: "ReadyProductRemovings",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductRemovings_WorkerId",
                table: "ReadyProductRemovings",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_ReadyProductWarehouses_ProductId",
                table: "ReadyProductWarehouses",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeItems_IngredientId",
                table: "RecipeItems",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeItems_RecipeId",
                table: "RecipeItems",
                column: "RecipeId");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeItemSnapshoots_IngredientId",
                table: "RecipeItemSnapshoots",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeItemSnapshoots_RecipeSnapshootId",
                table: "RecipeItemSnapshoots",
                column: "RecipeSnapshootId");

            migrationBuilder.CreateIndex(
                name: "IX_Recipes_IngredientId",
                table: "Recipes",
                column: "IngredientId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Recipes_ProductId",
                table: "Recipes",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeSnapshoots_IngredientId",
                table: "RecipeSnapshoots",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_RecipeSnapshoots_ProductId",
                table: "RecipeSnapshoots",
                column: "ProductId",
                unique: true,
                filter: "\"ToDate\" IS NULL");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItemModifier_ModifierCategoryId",
                table: "RemovedOrderItemModifier",
                column: "ModifierCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItemModifier_ModifierProductId",
                table: "RemovedOrderItemModifier",
                column: "ModifierProductId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItemModifier_ProductModifierGroupId",
                table: "RemovedOrderItemModifier",
                column: "ProductModifierGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItemModifier_RemovedOrderItemId",
                table: "RemovedOrderItemModifier",
                column: "RemovedOrderItemId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_CancelReasonId",
                table: "RemovedOrderItems",
                column: "CancelReasonId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_CreatedTerminalId",
                table: "RemovedOrderItems",
                column: "CreatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_LastUpdatedTerminalId",
                table: "RemovedOrderItems",
                column: "LastUpdatedTerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_OrderId",
                table: "RemovedOrderItems",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_ProductId",
                table: "RemovedOrderItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_RemovedOrderItems_WorkerId",
                table: "RemovedOrderItems",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationContainers_AcceptedWorkerId",
                table: "SemiProductCreationContainers",
                column: "AcceptedWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationContainers_FromWarehouseId",
                table: "SemiProductCreationContainers",
                column: "FromWarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationContainers_ToWarehouseId",
                table: "SemiProductCreationContainers",
                column: "ToWarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationContainers_WorkerCanceledId",
                table: "SemiProductCreationContainers",
                column: "WorkerCanceledId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationContainers_WorkerId",
                table: "SemiProductCreationContainers",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationItems_IngredientId",
                table: "SemiProductCreationItems",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreationItems_SemiProductCreationId",
                table: "SemiProductCreationItems",
                column: "SemiProductCreationId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreations_IngredientId",
                table: "SemiProductCreations",
                column: "IngredientId");

            migrationBuilder.CreateIndex(
                name: "IX_SemiProductCreations_SemiProductCreationContainerId",
                table: "SemiProductCreations",
                column: "SemiProductCreationContainerId");

            migrationBuilder.CreateIndex(
                name: "IX_Shifts_ClosedShiftWorkerId",
                table: "Shifts",
                column: "ClosedShiftWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_Shifts_CreatedShiftWorkerId",
                table: "Shifts",
                column: "CreatedShiftWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_SmsLogs_OrderId",
                table: "SmsLogs",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_SmsLogs_TransactionId",
                table: "SmsLogs",
                column: "TransactionId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SmsLogs_WorkerId",
                table: "SmsLogs",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_SmsTemplates_Type",
                table: "SmsTemplates",
                column: "Type",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_StopListDocumentItems_ProductId",
                table: "StopListDocumentItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_StopListDocumentItems_StopListDocumentId",
                table: "StopListDocumentItems",
                column: "StopListDocumentId");

            migrationBuilder.CreateIndex(
                name: "IX_StopListDocuments_CanceledWorkerId",
                table: "StopListDocuments",
                column: "CanceledWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_StopListDocuments_WorkerId",
                table: "StopListDocuments",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_HallId",
                table: "Tables",
                column: "HallId");

            migrationBuilder.CreateIndex(
                name: "IX_Tables_ServiceId",
                table: "Tables",
                column: "ServiceId");

            migrationBuilder.CreateIndex(
                name: "IX_TableStates_TableModelId",
                table: "TableStates",
                column: "TableModelId");

            migrationBuilder.CreateIndex(
                name: "IX_TariffModifications_TariffId",
                table: "TariffModifications",
                column: "TariffId");

            migrationBuilder.CreateIndex(
                name: "IX_Terminals_DisplayShortName",
                table: "Terminals",
                column: "DisplayShortName",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Terminals_LastLoginWorkerId",
                table: "Terminals",
                column: "LastLoginWorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_Terminals_Token",
                table: "Terminals",
                column: "Token",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_VCRDevices_Token_Title",
                table: "VCRDevices",
                columns: new[] { "Token", "Title" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WebEvnovikSettingsKV_Key",
                table: "WebEvnovikSettingsKV",
                column: "Key",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WorkerPercentSettingItems_WorkerPercentSettingId",
                table: "WorkerPercentSettingItems",
                column: "WorkerPercentSettingId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkerPermissions_WorkerId_Name",
                table: "WorkerPermissions",
                columns: new[] { "WorkerId", "Name" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WorkerPersonalOrderItems_ProductId",
                table: "WorkerPersonalOrderItems",
                column: "ProductId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkerPersonalOrderItems_WorkerId",
                table: "WorkerPersonalOrderItems",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkerPersonalOrderItems_WorkerPersonalOrderId",
                table: "WorkerPersonalOrderItems",
                column: "WorkerPersonalOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkerShifts_SyncId",
                table: "WorkerShifts",
                column: "SyncId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_WorkerShifts_TerminalId",
                table: "WorkerShifts",
                column: "TerminalId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkerShifts_WorkerClosedId",
                table: "WorkerShifts",
                column: "WorkerClosedId");

            migrationBuilder.CreateIndex(
                name: "IX_WorkerShifts_WorkerId",
                table: "WorkerShifts",
                column: "WorkerId");

            migrationBuilder.CreateIndex(
                name: "IX_YandexMapTokens_Token",
                table: "YandexMapTokens",
                column: "Token",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_YandexOrderDetail_OrderId",
                table: "YandexOrderDetail",
                column: "OrderId",
                unique: true);

            // Functions that DbContextExtensions.RecalculateCombo/RecalculateComboByMainProductsId
            // call: a combo's SelfPrice is the sum of its components' SelfPrice times Count.
            // "RecalculateCombo" takes changed components and recalculates the combos holding
            // them (not a combo that is itself in the list); "RecalculateComboByMainProductId"
            // takes combos and gives 0 to one without components.
            migrationBuilder.Sql(@"
CREATE OR REPLACE FUNCTION ""RecalculateCombo""(combo_items integer[]) RETURNS void LANGUAGE sql AS $$
    UPDATE ""Products"" AS p
    SET ""SelfPrice"" = s.""SelfPrice"", ""NeedSync"" = TRUE
    FROM (SELECT ci.""ProductId"", SUM(c.""SelfPrice"" * ci.""Count"") AS ""SelfPrice""
          FROM ""ProductComboItems"" AS ci
          JOIN ""Products"" AS c ON c.""Id"" = ci.""ComboItemId""
          WHERE ci.""ProductId"" IN (SELECT ""ProductId"" FROM ""ProductComboItems"" WHERE ""ComboItemId"" = ANY(combo_items))
          GROUP BY ci.""ProductId"") AS s
    WHERE p.""Id"" = s.""ProductId"" AND p.""Id"" <> ALL(combo_items);
$$;");

            migrationBuilder.Sql(@"
CREATE OR REPLACE FUNCTION ""RecalculateComboByMainProductId""(products_id integer[]) RETURNS void LANGUAGE sql AS $$
    UPDATE ""Products"" AS p
    SET ""SelfPrice"" = COALESCE((SELECT SUM(c.""SelfPrice"" * ci.""Count"")
                                  FROM ""ProductComboItems"" AS ci
                                  JOIN ""Products"" AS c ON c.""Id"" = ci.""ComboItemId""
                                  WHERE ci.""ProductId"" = p.""Id""), 0),
        ""NeedSync"" = TRUE
    WHERE p.""Id"" = ANY(products_id);
$$;");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"DROP FUNCTION IF EXISTS ""RecalculateCombo""(integer[]);");
            migrationBuilder.Sql(@"DROP FUNCTION IF EXISTS ""RecalculateComboByMainProductId""(integer[]);");

            migrationBuilder.DropTable(
                name: "AccountTransactionHistories");

            migrationBuilder.DropTable(
                name: "AppDevices");

            migrationBuilder.DropTable(
                name: "ApplicationSetting");

            migrationBuilder.DropTable(
                name: "CallCenterOrdersOutbox");

            migrationBuilder.DropTable(
                name: "CustomerScreenMedias");

            migrationBuilder.DropTable(
                name: "CustomerScreenSettings");

            migrationBuilder.DropTable(
                name: "Delivers");

            migrationBuilder.DropTable(
                name: "DeliveryAggregatorsSetting");

            migrationBuilder.DropTable(
                name: "DeliveryDetails");

            migrationBuilder.DropTable(
                name: "DeliveryPrices");

            migrationBuilder.DropTable(
                name: "DidoxDocument");

            migrationBuilder.DropTable(
                name: "FavoriteProducts");

            migrationBuilder.DropTable(
                name: "HallLayoutElements");

            migrationBuilder.DropTable(
                name: "HallLayoutGlobalSetting");

            migrationBuilder.DropTable(
                name: "HallLayoutsSetting");

            migrationBuilder.DropTable(
                name: "IngredientCategoryIngredinets");

            migrationBuilder.DropTable(
                name: "IngredientMovementAggregate");

            migrationBuilder.DropTable(
                name: "IngredientSelfPrices");

            migrationBuilder.DropTable(
                name: "IngredientWriteoffs");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffItemHistories");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffItems");

            migrationBuilder.DropTable(
                name: "KDSOutboxMessages");

            migrationBuilder.DropTable(
                name: "KioskMedia");

            migrationBuilder.DropTable(
                name: "KioskOrders");

            migrationBuilder.DropTable(
                name: "KioskProductPackageSetting");

            migrationBuilder.DropTable(
                name: "KioskSuggestionProducts");

            migrationBuilder.DropTable(
                name: "KioskUISetting");

            migrationBuilder.DropTable(
                name: "KitchenAndDistributionUISetting");

            migrationBuilder.DropTable(
                name: "LabelUpdateLogs");

            migrationBuilder.DropTable(
                name: "LoyaltyAllowedOrderTypes");

            migrationBuilder.DropTable(
                name: "LoyaltyAllowedPaymentMethods");

            migrationBuilder.DropTable(
                name: "LoyaltyCashbackSettings");

            migrationBuilder.DropTable(
                name: "LoyaltyExcludedCategories");

            migrationBuilder.DropTable(
                name: "LoyaltyExcludedProducts");

            migrationBuilder.DropTable(
                name: "LoyaltyRedemptions");

            migrationBuilder.DropTable(
                name: "Mark");

            migrationBuilder.DropTable(
                name: "MarketPlaceModifiers");

            migrationBuilder.DropTable(
                name: "MovementItems");

            migrationBuilder.DropTable(
                name: "MxikPrefixes");

            migrationBuilder.DropTable(
                name: "OrderComboItem");

            migrationBuilder.DropTable(
                name: "OrderComments");

            migrationBuilder.DropTable(
                name: "OrderItemModifier");

            migrationBuilder.DropTable(
                name: "OrderNumberProviders");

            migrationBuilder.DropTable(
                name: "OrderOutComeItems");

            migrationBuilder.DropTable(
                name: "OrderPayments");

            migrationBuilder.DropTable(
                name: "OrderReturnIngredientLines");

            migrationBuilder.DropTable(
                name: "OrderReturnLines");

            migrationBuilder.DropTable(
                name: "OrderReturnPayments");

            migrationBuilder.DropTable(
                name: "OrderServiceItemIntervals");

            migrationBuilder.DropTable(
                name: "OrderTypePercents");

            migrationBuilder.DropTable(
                name: "OrderVCRRefunds");

            migrationBuilder.DropTable(
                name: "PayedOrderDebts");

            migrationBuilder.DropTable(
                name: "PaymentTransactions");

            migrationBuilder.DropTable(
                name: "PreOrderItemModifier");

            migrationBuilder.DropTable(
                name: "PreOrderSetting");

            migrationBuilder.DropTable(
                name: "PrePayments");

            migrationBuilder.DropTable(
                name: "PrinterKitchenSetting");

            migrationBuilder.DropTable(
                name: "PrinterPlaceProduct");

            migrationBuilder.DropTable(
                name: "PrinterSettings");

            migrationBuilder.DropTable(
                name: "ProductComboItems");

            migrationBuilder.DropTable(
                name: "ProductGroupItems");

            migrationBuilder.DropTable(
                name: "ProductModifier");

            migrationBuilder.DropTable(
                name: "ProductPhotos");

            migrationBuilder.DropTable(
                name: "ProductPriceSchedules");

            migrationBuilder.DropTable(
                name: "ProductPrinterPlaces");

            migrationBuilder.DropTable(
                name: "ProductsStopList");

            migrationBuilder.DropTable(
                name: "ProviderPaymentTransactions");

            migrationBuilder.DropTable(
                name: "QrchikSettings");

            migrationBuilder.DropTable(
                name: "QRPaymentOrder");

            migrationBuilder.DropTable(
                name: "QuavonoOrders");

            migrationBuilder.DropTable(
                name: "RateScheduleIntervals");

            migrationBuilder.DropTable(
                name: "ReadyProductCreationItem");

            migrationBuilder.DropTable(
                name: "ReadyProductOutComeItem");

            migrationBuilder.DropTable(
                name: "ReadyProductRemovings");

            migrationBuilder.DropTable(
                name: "ReadyProductWarehouses");

            migrationBuilder.DropTable(
                name: "RecipeItems");

            migrationBuilder.DropTable(
                name: "RecipeItemSnapshoots");

            migrationBuilder.DropTable(
                name: "RemovedEntities");

            migrationBuilder.DropTable(
                name: "RemovedOrderItemModifier");

            migrationBuilder.DropTable(
                name: "ReportDebtAggregation");

            migrationBuilder.DropTable(
                name: "ReportIngredientHistoryDetailDto2");

            migrationBuilder.DropTable(
                name: "ReportPaymentAggregation");

            migrationBuilder.DropTable(
                name: "ReportPersonalOrderAggregation");

            migrationBuilder.DropTable(
                name: "SemiProductCreationItems");

            migrationBuilder.DropTable(
                name: "SmsConfig");

            migrationBuilder.DropTable(
                name: "SmsLogs");

            migrationBuilder.DropTable(
                name: "SmsTemplates");

            migrationBuilder.DropTable(
                name: "StopListDocumentItems");

            migrationBuilder.DropTable(
                name: "StopListOutboxes");

            migrationBuilder.DropTable(
                name: "SuggestionComments");

            migrationBuilder.DropTable(
                name: "SynchronizationChangedModels");

            migrationBuilder.DropTable(
                name: "SynchronizationSetting");

            migrationBuilder.DropTable(
                name: "TableStates");

            migrationBuilder.DropTable(
                name: "TelegramSettings");

            migrationBuilder.DropTable(
                name: "TillaSettings");

            migrationBuilder.DropTable(
                name: "TvControlsStyle");

            migrationBuilder.DropTable(
                name: "VCRSettings");

            migrationBuilder.DropTable(
                name: "WebEvnovikSetting");

            migrationBuilder.DropTable(
                name: "WebEvnovikSettingsKV");

            migrationBuilder.DropTable(
                name: "WorkerPercentSettingItems");

            migrationBuilder.DropTable(
                name: "WorkerPermissions");

            migrationBuilder.DropTable(
                name: "WorkerPersonalOrderItems");

            migrationBuilder.DropTable(
                name: "YandexMapTokens");

            migrationBuilder.DropTable(
                name: "YandexOrderDetail");

            migrationBuilder.DropTable(
                name: "AccountTransactions");

            migrationBuilder.DropTable(
                name: "HallLayouts");

            migrationBuilder.DropTable(
                name: "IngredientCategories");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffHistories");

            migrationBuilder.DropTable(
                name: "IncomeItems");

            migrationBuilder.DropTable(
                name: "MarketPlaceModifierGroups");

            migrationBuilder.DropTable(
                name: "Movements");

            migrationBuilder.DropTable(
                name: "OrderItems");

            migrationBuilder.DropTable(
                name: "OrderOutComes");

            migrationBuilder.DropTable(
                name: "IngredientWarehouses");

            migrationBuilder.DropTable(
                name: "OrderReturns");

            migrationBuilder.DropTable(
                name: "OrderServiceItems");

            migrationBuilder.DropTable(
                name: "TariffModifications");

            migrationBuilder.DropTable(
                name: "OrderVCRSales");

            migrationBuilder.DropTable(
                name: "OrderDebts");

            migrationBuilder.DropTable(
                name: "PreOrderItems");

            migrationBuilder.DropTable(
                name: "ProductCategoryGroupItems");

            migrationBuilder.DropTable(
                name: "PrinterPlaces");

            migrationBuilder.DropTable(
                name: "PaymentMethods");

            migrationBuilder.DropTable(
                name: "RateSchedules");

            migrationBuilder.DropTable(
                name: "ReadyProductCreations");

            migrationBuilder.DropTable(
                name: "ReadyProductOutComes");

            migrationBuilder.DropTable(
                name: "Recipes");

            migrationBuilder.DropTable(
                name: "ProductModifierGroup");

            migrationBuilder.DropTable(
                name: "RemovedOrderItems");

            migrationBuilder.DropTable(
                name: "SemiProductCreations");

            migrationBuilder.DropTable(
                name: "StopListDocuments");

            migrationBuilder.DropTable(
                name: "WorkerPercentSettings");

            migrationBuilder.DropTable(
                name: "PaymentTransactionCategoryItems");

            migrationBuilder.DropTable(
                name: "InventoryWriteoffs");

            migrationBuilder.DropTable(
                name: "Incomes");

            migrationBuilder.DropTable(
                name: "IngredientPackings");

            migrationBuilder.DropTable(
                name: "MarketPlaceProducts");

            migrationBuilder.DropTable(
                name: "RecipeSnapshoots");

            migrationBuilder.DropTable(
                name: "WorkerPersonalOrders");

            migrationBuilder.DropTable(
                name: "Tariffs");

            migrationBuilder.DropTable(
                name: "VCRDevices");

            migrationBuilder.DropTable(
                name: "PreOrders");

            migrationBuilder.DropTable(
                name: "SemiProductCreationContainers");

            migrationBuilder.DropTable(
                name: "PaymentTransactionCategories");

            migrationBuilder.DropTable(
                name: "Providers");

            migrationBuilder.DropTable(
                name: "MarketPlaceCategories");

            migrationBuilder.DropTable(
                name: "Ingredients");

            migrationBuilder.DropTable(
                name: "Products");

            migrationBuilder.DropTable(
                name: "Orders");

            migrationBuilder.DropTable(
                name: "MarketPlaceGroups");

            migrationBuilder.DropTable(
                name: "UnitTypes");

            migrationBuilder.DropTable(
                name: "ProductCategories");

            migrationBuilder.DropTable(
                name: "Warehouses");

            migrationBuilder.DropTable(
                name: "CancelReasons");

            migrationBuilder.DropTable(
                name: "CustomerAddresses");

            migrationBuilder.DropTable(
                name: "ProductGroups");

            migrationBuilder.DropTable(
                name: "Shifts");

            migrationBuilder.DropTable(
                name: "Tables");

            migrationBuilder.DropTable(
                name: "WorkerShifts");

            migrationBuilder.DropTable(
                name: "Accounts");

            migrationBuilder.DropTable(
                name: "Customers");

            migrationBuilder.DropTable(
                name: "Halls");

            migrationBuilder.DropTable(
                name: "Services");

            migrationBuilder.DropTable(
                name: "Terminals");

            migrationBuilder.DropTable(
                name: "Workers");
        }
    }
}
