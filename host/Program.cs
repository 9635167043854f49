/*
 * Builds the host from the company HTTP API module, initializes its modules on the built provider,
 * then serves controllers behind authentication and authorization.
 */
using QuaviNia.XTime.Company;
using Volo.Abp;

var builder = WebApplication.CreateBuilder(args);
await builder.Services.AddApplicationAsync<CompanyHttpApiModule>();
var app = builder.Build();
await app.Services.GetRequiredService<IAbpApplicationWithExternalServiceProvider>().InitializeAsync(app.Services);
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
await app.RunAsync();
