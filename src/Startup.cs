/*
 * ASP.NET Core startup used by the host that WebHoster builds. It registers controllers, a named
 * CORS policy, SignalR and Swagger. It then builds the pipeline that applies that policy and
 * serves the hub at /signalr. Swagger and the developer exception page are enabled only in the
 * Development environment.
 */
using IXVEVO.Vision.Dirctr.DNA.RestSvr.Hubs;
using IXVEVO.Vision.Dirctr.DNA.RestSvr.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.OpenApi.Models;

namespace IXVEVO.Vision.Dirctr.DNA.RestSvr
{
    class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();
            // Credentialed CORS cannot be combined with an any-origin rule, so origins are listed
            // explicitly; only these two local origins may call with credentials.
            services.AddCors(option =>
            {
                option.AddPolicy(name: "CorsPolicy", builder =>
                {
                    builder
                    .SetIsOriginAllowedToAllowWildcardSubdomains()
                    .WithOrigins("http://localhost:4200", "https://localhost:44391")
                    .AllowAnyMethod()
                    .AllowAnyHeader()
                    .AllowCredentials()
                    .Build();
                });
            });
            services.AddSignalR();
            services.AddSwaggerGen(c => { c.SwaggerDoc("v1", new OpenApiInfo { Title = "AspNetCoreWebApi", Version = "v1" }); });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
                app.UseSwagger();
                app.UseSwaggerUI(c => c.SwaggerEndpoint("/swagger/v1/swagger.json", "AspNetCoreWebApi v1"));
            }
            app.UseCors("CorsPolicy");
            app.UseRouting();
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // UI clients connect to WebHosterHub at this path and invoke its methods by name.
                endpoints.MapHub<WebHosterHub>("/signalr");
            });
        }
    }
}
