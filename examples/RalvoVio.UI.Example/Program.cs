using FluentValidation;
using RalvoVio.UI.Example;
using RalvoVio.UI.Example.Components;
using RalvoVio.UI.Services;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorComponents()
    .AddInteractiveServerComponents();
builder.Services.AddRalvoVioUIServices();
// Form finds its model's validator as IValidator<TModel>.
builder.Services.AddScoped<IValidator<Booking>, BookingValidator>();

var app = builder.Build();

app.UseAntiforgery();

// Serves wwwroot and the library's files under _content/RalvoVio.UI/.
app.MapStaticAssets();
app.MapRazorComponents<App>()
    .AddInteractiveServerRenderMode();

app.Run();
