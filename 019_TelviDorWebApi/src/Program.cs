/*
 * Starts the web server. Two Npgsql switches are set before anything touches the database, then
 * AddServer fills the container, UseServer builds the request pipeline and the host runs.
 * AddServer registers option sections, two PostgreSQL contexts, the save interceptors, named and
 * typed HTTP clients for outside hosts, each layer's own registrations, singleton, transient and
 * scoped services, and finally the hosted jobs. UseServer orders the middlewares so that logging
 * wraps everything and static and update files come next. The version, activation and terminal
 * checks then sit in front of the raw websocket, the controllers, the Razor pages and the SignalR
 * hubs.
 */
using System;
using System.IO;
using System.Net.Http;
using Evnovik.Integration;
using Evnovik.Integration.Qrchik;
using Mapster;
using MapsterMapper;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Telvidor.Application;
using Telvidor.Application.Common.Options;
using Telvidor.Application.Common.Services;
using Telvidor.Application.Contract.Services;
using Telvidor.Application.Services;
using TelviDor.Application.Contract.Services;
using TelviDor.CallCenterAPI;
using TelviDor.CallCenterAPI.Contracts.Interfaces;
using TelviDor.CallCenterAPI.Services;
using TelviDor.Domain.Services;
using TelviDor.Infrastructure;
using TelviDor.Infrastructure.Context;
using TelviDor.Infrastructure.Service;
using TelviDor.Shared.Services;
using TelviDor.Synchronization.Api;
using TelviDor.Synchronization.Api.Contracts.Interfaces;
using TelviDor.Synchronization.Api.Services;
using TelviDor.VCR;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Options;
using TelviDor.VCR.Services;
using TelviDor.WebApi;
using TelviDor.WebApi.Builders;
using TelviDor.WebApi.DeliveryAggregators;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Factory;
using TelviDor.WebApi.HostBuilders;
using TelviDor.WebApi.HostedServices;
using TelviDor.WebApi.HubClient;
using TelviDor.WebApi.Infrastructure;
using TelviDor.WebApi.Hubs;
using TelviDor.WebApi.JsonConverters;
using TelviDor.WebApi.Mapper;
using TelviDor.WebApi.Mapper.V2;
using TelviDor.WebApi.Middlewares;
using TelviDor.WebApi.Models;
using TelviDor.WebApi.Models.Options;
using TelviDor.WebApi.Services;
using TelviDor.WebApi.Services.Activation;
using TelviDor.WebApi.Services.BackupService;
using TelviDor.WebApi.Services.DeliveryAggregator;
using TelviDor.WebApi.Services.FoodPoint;
using TelviDor.WebApi.Services.Http;
using TelviDor.WebApi.Services.Image;
using TelviDor.WebApi.Services.Loyalty;
using TelviDor.WebApi.Services.Qrchik;
using TelviDor.WebApi.Services.Kiosk;
using TelviDor.WebApi.Services.Regos;
using TelviDor.WebApi.Services.Synchronization;
using TelviDor.WebApi.Services.SynchronizationServer;
using TelviDor.WebApi.Services.TvSound;
using TelviDor.WebApi.Services.VCR;
using TelviDor.WebApi.Services.VCR.EPOS;
using TelviDor.WebApi.Services.VCR.Smartone;
using TelviDor.WebApi.Services.VCR.YesPos;
using TelviDor.WebApi.Services.WebSocket;
using TelviDor.WebApi.Services.WebSocket.Client;
using TelviDor.WebApi.Services.WebSocket.Handlers;
using TelviDor.WebApi.WebSocketClient;

// The database columns are "timestamp without time zone" and the code writes DateTime.Now.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
// DateTime.MinValue ("not closed yet") is stored as 0001-01-01, the value the raw SQL of
// TableOrderService compares with, not as -infinity. Npgsql reads it once, on its first use.
AppContext.SetSwitch("Npgsql.DisableDateTimeInfinityConversions", true);

// The builder reads configuration from its usual sources plus the command-line args.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddServer(builder.Configuration);

// Build has to follow every registration. UseServer then only adds to the pipeline, and Run blocks
// until the host shuts down.
var app = builder.Build();
app.UseServer();
app.Run();

public partial class Program { }

namespace TelviDor.WebApi
{
    /// <summary>
    /// Holds the two extension methods that Program calls in order: AddServer on the service
    /// collection, then UseServer on the built application.
    /// </summary>
    public static class ServerStartup
    {
        /// <summary>
        /// Everything the server resolves: the layers' own registrations, the server's services,
        /// the database contexts, the HTTP clients and the hosted jobs.
        /// </summary>
        public static void AddServer(this IServiceCollection services, IConfiguration configuration)
        {
            // Keys of this section are read only inside the client lambdas below, which run when a
            // client is first created. A missing host therefore shows up as an exception from new
            // Uri at that moment, not at start-up.
            var hosts = configuration.GetSection("HttpClients");

            // Controllers serialize with Newtonsoft.Json. ReferenceLoopHandling.Ignore lets
            // entities whose navigation properties point back at each other be written, leaving
            // out the reference that would close the loop.
            services.AddControllers().AddNewtonsoftJson(options =>
                options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore);
            // Razor pages are looked up under /src/Pages instead of the default /Pages.
            services.AddRazorPages(options => options.RootDirectory = "/src/Pages");
            // SignalR hubs serialize with System.Text.Json, not the Newtonsoft settings above, so
            // TimeSpan handling in hub payloads needs its own converter here.
            services.AddSignalR().AddJsonProtocol(options =>
                options.PayloadSerializerOptions.Converters.Add(new JsonTimeSpanConverter()));
            services.AddMemoryCache();
            services.AddHttpContextAccessor();

            // Each option class is bound to its named section and read through IOptions when first
            // requested. A missing section leaves the class at its default values.
            services.Configure<KioskOption>(configuration.GetSection(KioskOption.Key));
            services.Configure<SynchronizationOption>(configuration.GetSection(SynchronizationOption.Key));
            services.Configure<WebsocketSyncOption>(configuration.GetSection(WebsocketSyncOption.Key));
            services.Configure<RelayOption>(configuration.GetSection(RelayOption.Key));
            services.Configure<StopListOption>(configuration.GetSection(StopListOption.Key));
            services.Configure<TransactionMigrationOption>(configuration.GetSection(TransactionMigrationOption.Key));
            services.Configure<TasnifOptions>(configuration.GetSection(TasnifOptions.Key));
            services.Configure<VCROption>(configuration.GetSection(VCROption.Key));

            // One global Mapster config is shared by every mapper, while the mappers themselves
            // are scoped, one per request.
            services.AddSingleton(TypeAdapterConfig.GlobalSettings);
            services.AddScoped<IMapper, MapsterMapper.Mapper>();

            // Database: one scoped context per request; the terminal stamp and the kiosk menu
            // signal ride on every save.
            var connectionString = configuration.GetConnectionString("con");
            // The terminal context and both interceptors are scoped, so the instances added to a
            // context come from the same request scope and see that request's ITerminalContext.
            services.AddScoped<ITerminalContext, TerminalContext>();
            services.AddScoped<TerminalAuditInterceptor>();
            services.AddScoped<KioskMenuChangeInterceptor>();
            // The (provider, options) overload builds the options per scope, which is what allows
            // the scoped interceptors to be resolved here.
            services.AddDbContext<TelviDorDbContext>((provider, options) => options.UseNpgsql(connectionString)
                .AddInterceptors(provider.GetRequiredService<TerminalAuditInterceptor>(), provider.GetRequiredService<KioskMenuChangeInterceptor>()));
            // The second context shares the connection string but has no interceptors, so saves
            // through it get neither the terminal stamp nor the kiosk menu signal.
            services.AddDbContext<SynchronizationDbContext>(options => options.UseNpgsql(connectionString));
            services.AddScoped<IReadyProductConsumptionDataService, ReadyProductConsumptionDataService>();

            // Outside hosts
            services.AddHttpClient("TelvidorSynchronization", client => client.BaseAddress = new Uri(configuration["SynchronizationOption:Url"]));
            services.AddHttpClient("Panel.Evnovik", client => client.BaseAddress = new Uri(hosts["Panel"]));
            // This client and Panel.Evnovik point at the same Panel host under different names.
            services.AddHttpClient("UpdaterServer", client => client.BaseAddress = new Uri(hosts["Panel"]));
            services.AddHttpClient("DorroRa", client => client.BaseAddress = new Uri(hosts["DorroRa"]));
            services.AddHttpClient<CallCenterHttpClient>(client => client.BaseAddress = new Uri(hosts["CallCenter"]));
            // The timeout is read in seconds from the VCR section, so 30 gives a 30-second limit.
            // A value of 0, a negative value or a missing section keeps HttpClient's default of
            // 100 seconds.
            services.AddHttpClient<VCRHttpClient>((provider, client) =>
            {
                var timeout = configuration.GetSection(VCROption.Key).Get<VCROption>()?.Timeout ?? 0;
                if (timeout > 0)
                    client.Timeout = TimeSpan.FromSeconds(timeout);
            });
            // The base address is taken from the section's Url each time the factory builds this
            // client.
            services.AddHttpClient<ITasnifSoliqApiService, TasnifSoliqService>(client =>
                client.BaseAddress = new Uri(configuration.GetSection(TasnifOptions.Key).Get<TasnifOptions>().Url));

            // These are transient: every resolve, including one made by a longer-lived service,
            // gets a new instance.
            services.AddTransient<ICallCenterCashbackApiService, CallCenterCashbackApiService>();
            services.AddTransient<ICallCenterOrderApiService, CallCenterOrderApiService>();
            services.AddTransient<ICallCenterReadyProductWarehouseApiService, CallCenterReadyProductWarehouseApiService>();
            services.AddTransient<IEPosApiService, EposApiService>();
            services.AddTransient<IEvnovikVCRApiService, EvnovikVcrApiService>();
            services.AddTransient<IRegosApiService, RegosApiService>();
            services.AddTransient<ISmartoneApiService, SmartoneApiService>();
            services.AddTransient<IVCRApiService, VCRApiService>();
            services.AddTransient<IYesPosApiService, YesPosApiService>();
            services.AddTransient<IActivationApiService, ActivationApiService>();
            services.AddTransient<ITelvidorUpdateService, TelvidorUpdateService>();
            services.AddTransient<IDorroRaWorkerOrderPaymentService, DorroRaWorkerOrderPaymentService>();
            services.AddTransient<IDorroRaWorkerApiService, DorroRaWorkerApiService>();
            services.AddTransient<IPanelUpdaterSyncService, PanelUpdaterSyncService>();

            // Layers
            services.AddApplicationLayer();
            // The layer registrations come before the lines below. A single-service resolve
            // returns the last registration of a type, which is how the transient
            // ICompanyApiService takes the place of the layer's registration.
            services.AddSynchronizationApiLayer();
            services.AddIntegrationLayer();
            services.AddStores();
            services.AddAppQuartz();
            services.AddRelayService();
            services.AddDeliveryAggregators();
            services.AddWebSocketConnections();
            services.AddSignalRClient(configuration);
            // FoodPointsStore (a singleton) holds it, so it cannot be the scoped one of the layer.
            services.AddTransient<ICompanyApiService, CompanyApiService>();

            // Process-wide state and the services that hosted jobs and singletons hold
            services.AddSingleton<IRegEditValueProvider, RegEditValueProvider>();
            // Singletons live for the whole process and are shared by all requests and hosted
            // jobs, so they must not take scoped services such as the database context through
            // their constructors.
            services.AddSingleton<IApplicationStateProvider, ApplicationStateProvider>();
            services.AddSingleton<IServerActivationService, ServerActivationService>();
            services.AddSingleton<ServerActivationMiddleware>();
            services.AddSingleton<VersionControlMiddleware>();
            services.AddSingleton<CallCenterActivationMiddleware>();
            services.AddSingleton<IRequestCallCenterService, RequestCallCenterService>();
            services.AddSingleton<ICallCenterSendedOrderStore, CallCenterSendedOrderStore>();
            services.AddSingleton<IFoodPointComingOrderStore, FoodPointComingOrderStore>();
            services.AddSingleton<IFireAndForgetSynchronizationSender, FireAndForgetSynchronizationSender>();
            services.AddSingleton<IKitchenItemHolder, KitchenItemHolder>();
            services.AddSingleton<Telvidor.Printing.Services.IKitchenPrintService, Telvidor.Printing.Services.KitchenPrintService>();
            services.AddSingleton<ISignalRClientHandler, SignalRClientHandler>();
            services.AddSingleton<ISignalRClientProvider, SignalRClientProvider>();
            services.AddSingleton<ITableStateProvider, TableStateProvider>();
            services.AddSingleton<IUpdateStorageService, UpdateStorageService>();
            services.AddSingleton<IUpdaterStorageService, UpdaterStorageService>();
            services.AddSingleton<ISynchronizationWebsocketCRUDMessageHandler, SynchronizationWebsocketCRUDMessageHandler>();
            services.AddSingleton<ISynchronizationWebsocketRequestHandler, SynchronizationWebsocketRequestHandler>();
            services.AddSingleton<IWebsocketCRUDMessageHandler, WebsocketCRUDMessageHandler>();
            services.AddSingleton<IWebsocketFoodPointOrderStatusChangedMessageHandler, WebsocketFoodPointOrderStatusChangedMessageHandler>();
            services.AddSingleton<IWebSocketServerHandler, WebSocketServerHandler>();
            services.AddSingleton<WebSocketClientTableMessageContainer>();
            services.AddSingleton<WebSocketClientProvider>();
            services.AddSingleton<SynchronizationWebsocketClient>();
            services.AddSingleton<IntegratorWebSocketClient>();
            // KioskMenuStore and KioskOrderLock are registered under their own class, so they are
            // resolved by that type rather than by an interface.
            services.AddSingleton<KioskMenuStore>();
            services.AddSingleton<KioskOrderLock>();

            // Stateless helpers
            services.AddSingleton<IImageService, ImageService>();
            services.AddSingleton<IWorkerImageService, WorkerImageService>();
            services.AddSingleton<IQrchikSettingsProvider, QrchikSettingsProvider>();
            services.AddSingleton<IHallLayoutImageService, HallLayoutImageService>();
            services.AddSingleton<IKioskMediaService, KioskMediaService>();
            services.AddSingleton<ICustomerScreenMediaService, CustomerScreenMediaService>();
            services.AddSingleton<ITVSoundManager, TVSoundManager>();
            services.AddSingleton<IPreOrderJobScheduler, PreOrderJobScheduler>();
            services.AddTransient<IDataBaseBackUpService, DataBaseBackUpService>();
            services.AddTransient<KioskImageDownloader>();
            services.AddTransient<VCRFactory>();
            // These IVCRProvider lines, in this order, make up the list returned when
            // IEnumerable<IVCRProvider> is resolved.
            services.AddTransient<IVCRProvider, RegosService>();
            services.AddTransient<IVCRProvider, YesposService>();
            services.AddTransient<ISmartoneService, SmartoneService>();
            // The lambda forwards to the registration just above, so one class is reachable
            // through both interfaces. Because both are transient, each resolve still creates a
            // new instance.
            services.AddTransient<IVCRProvider>(provider => provider.GetRequiredService<ISmartoneService>());
            services.AddTransient<IEPOSService, EPOSService>();
            services.AddTransient<IVCRProvider>(provider => provider.GetRequiredService<IEPOSService>());
            services.AddTransient<IEvnovikVCRProvider, EvnovikVCRService>();
            // Resolving a single IVCRProvider returns this last registration.
            services.AddTransient<IVCRProvider>(provider => provider.GetRequiredService<IEvnovikVCRProvider>());

            // Per-request services over the database context
            services.AddScoped<DeviceManager>();
            // Scoped: one instance per request, or per scope that a job creates, living alongside
            // that scope's database context.
            services.AddScoped<KioskMenuProvider>();
            services.AddScoped<KioskSettingPuller>();
            services.AddScoped<QrchikSettingPuller>();
            services.AddScoped<KioskPaymentService>();
            services.AddScoped<PrinterUploader>();
            services.AddScoped<IBeforeSyncSender, BeforeSyncSender>();
            services.AddScoped<ICallCenterOrderBuilder, CallCenterOrderBuilder>();
            // Two interfaces named ICallCenterOrderHandler live in different namespaces, so the
            // full names decide which implementation each one gets.
            services.AddScoped<TelviDor.WebApi.Services.FoodPoint.ICallCenterOrderHandler, CallCenterOrderReciever>();
            services.AddScoped<TelviDor.WebApi.Services.CallCenter.ICallCenterOrderHandler, TelviDor.WebApi.Services.CallCenter.CallCenterOrderHandler>();
            services.AddScoped<ICallCenterOrderManager, CallCenterOrderManager>();
            services.AddScoped<IDesktopOrderManager, DesktopOrderManager>();
            services.AddScoped<IExternalOrderHandler, ExternalOrderHandler>();
            services.AddScoped<ILoyaltyService, LoyaltyService>();
            services.AddScoped<IMPSynchronizationService, MPSynchronizationService>();
            services.AddScoped<IMxikCacheService, MxikCacheService>();
            services.AddScoped<INotificationManager, NotificationManager>();
            services.AddScoped<IOrderCompleteManager, OrderCompleteManager>();
            services.AddScoped<IPreOrderNotificationManager, PreOrderNotificationManager>();
            services.AddScoped<IQuavonoManager, QuavonoManager>();
            services.AddScoped<IRemoteWorkerSynchronizationService, RemoteWorkerSynchronizationService>();
            services.AddScoped<IStockService, StockService>();
            services.AddScoped<IStopListSyncService, StopListSyncService>();
            services.AddScoped<ISynchronizationBuilderV2, SynchronizationBuilderV2>();
            services.AddScoped<ISynchronizationMapperProvider, SynchronizationMapperProvider>();
            services.AddScoped<ISynchronizationModelBuilder, SynchronizationModelBuilder>();
            services.AddScoped<ISynchronizationModelCreator, SynchronizationModelCreator>();
            services.AddScoped<ISynchronizationSender, SynchronizationSender>();
            services.AddScoped<ITasnifProductValidator, TasnifProductValidator>();
            services.AddScoped<ITerminalUpdater, TerminalUpdater>();
            services.AddScoped<IVCRManager, VCRManager>();
            services.AddScoped<IVCRZReportManager, VCRZReportManager>();
            services.AddScoped<IWebEvnovikMenuService, WebEvnovikMenuService>();
            services.AddScoped<IWidthdrawTransactionService, WidthdrawTransactionService>();
            services.AddScoped<IYandexManager, YandexManager>();
            services.AddScoped<IYandexTokenPool, EfYandexTokenPool>();
            services.AddScoped<IYumioDeliveryAggregatorService, YumioDeliveryAggregatorService>();

            // Hosted jobs: the fixed start-up list first, then the Qrchik websocket, which decides by
            // itself (from its database settings) whether to connect, and the call-centre websocket
            // (only with UseWebsockets=true on a call centre or food point).
            services.AddHostedServices();
            // Hosted services start in registration order, so these two start after the list from
            // AddHostedServices.
            services.AddHostedService<IntegratorWebSocketHostedService>();
            services.AddHostedService<WebsocketClientHostedService>();
        }

        /// <summary>
        /// The request pipeline: logging outermost, static files, then the version, licence and
        /// terminal middlewares in front of the raw socket, hubs, page and API.
        /// </summary>
        public static void UseServer(this WebApplication app)
        {
            // Added first, so it wraps every later step, including static files and requests that
            // the checks below turn away.
            app.UseMiddleware<AccessLoggingMiddleware>();

            // Serves the web root.
            app.UseStaticFiles();
            // Each update folder is the directory of a file that one of the two storage singletons
            // reports. PhysicalFileProvider throws at start-up if that directory does not exist.
            var updates = Path.GetDirectoryName(app.Services.GetRequiredService<IUpdateStorageService>().GetTerminalVersionInfoPath());
            // These files are served before the version, activation and terminal middlewares, so
            // requests for them never reach those checks.
            app.UseStaticFiles(new StaticFileOptions { RequestPath = "/files/updates", FileProvider = new PhysicalFileProvider(updates) });
            var updater = Path.GetDirectoryName(app.Services.GetRequiredService<IUpdaterStorageService>().GetLatestVersionFilePath());
            app.UseStaticFiles(new StaticFileOptions { RequestPath = "/files/updater", FileProvider = new PhysicalFileProvider(updater) });

            // UseWebSockets must come before the /socket mapping so that upgrade requests are
            // accepted there.
            app.UseWebSockets();
            // These checks run in this order for every request that gets past the static files,
            // and each one can end the request before the next runs.
            app.UseMiddleware<VersionControlMiddleware>();
            app.UseMiddleware<ServerActivationMiddleware>();
            app.UseMiddleware<CallCenterActivationMiddleware>();
            app.UseMiddleware<TerminalMiddleware>();

            var textProtocol = new PlainTextWebSocketSubprotocol();
            app.MapWebSocketConnections("/socket", new WebSocketConnectionsOptions
            {
                SupportedSubProtocols = { new JsonWebSocketSubprotocol(), textProtocol },
                DefaultSubProtocol = textProtocol
            });

            // Routing comes after the custom middlewares, so they run before any endpoint is
            // chosen and cannot see it.
            app.UseRouting();

            // Attribute-routed controllers are mapped first. MapDefaultControllerRoute then adds
            // the conventional {controller=Home}/{action=Index}/{id?} route.
            app.MapControllers();
            app.MapDefaultControllerRoute();
            app.MapRazorPages();
            // Each hub uses the JSON protocol with the TimeSpan converter set in AddServer.
            app.MapHub<CommonHub>("/common");
            app.MapHub<KioskHub>("/kiosk");
            app.MapHub<AsteriskHub>("/asterisk");
        }
    }
}
