// Stand-ins for the outside servers that TelviDor calls (see README "Stand-ins").
// One program, one file per host, each under its own path prefix on http://127.0.0.1:5080
// (the panel at the root of port 5081, since its clients call paths that start with "/";
// the fiscal register "Smartone" at the root of port 8008, which its client fixes).
using TelviDor.Stubs;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080;http://127.0.0.1:5081;http://127.0.0.1:8008");
builder.Services.AddSignalR();
builder.Services.AddSingleton<Store>();
var app = builder.Build();
app.UseWebSockets();
app.MapPanel();
app.MapSync();
app.MapLoyalty();
app.MapYumio();
app.MapNoor();
app.MapQuavono();
app.MapCallCenter();
app.MapVcrEvnovik();
app.MapVcrEpos();
app.MapVcrYesPos();
app.MapVcrRegos();
app.MapVcrSmartone();
app.MapSms();
app.MapTasnif();
app.MapQrchik();
app.MapDorroRa();
app.MapYandex();
app.Run();
