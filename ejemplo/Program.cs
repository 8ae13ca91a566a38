/*
 * Builds and runs the example web app from two option providers. The injection provider is filled
 * first with JWT bearer options from the "Jwt" section and with role and requirement
 * authorization. The service registrations for authentication, authorization, controller filters
 * and JSON converters then read it. The configuration provider is filled after Build with embedded
 * static files and a numbered middleware list, which ConfiguraMiddlewares applies before Run.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using Dalrazo.Autenticacion.Configuraciones;
using Dalrazo.Inyecciones.Configuraciones;
using OpcionesFiltroMaximoElementos = Dalrazo.Mvc.Configuraciones.OpcionesFiltroMaximoElementos;
using static Dalrazo.Mvc.Configuraciones.OpcionesDeInyeccionDeAutorizacion;

// La raíz de contenido es la carpeta del programa, para que appsettings.json se lea desde cualquier carpeta.
var v_constructor = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });

var v_opcionesDeJwt = v_constructor.Configuration.GetSection("Jwt").Get<OpcionesDeJwt>();
var v_proveedorDeInyeccion = new ProveedorDeOpcionesDeInyeccion();
// The options go by ref, so the call may replace the value held in the variable.
v_proveedorDeInyeccion.Autenticacion().UsaJwtBearer(ref v_opcionesDeJwt);
v_proveedorDeInyeccion.Autorizacion().Usa(AutorizacionEstandar.Roles);
v_proveedorDeInyeccion.Autorizacion().Usa(AutorizacionEstandar.Requisitos);

v_constructor.Services.ConfiguraAutenticacion(v_proveedorDeInyeccion);
v_constructor.Services.ConfiguraAutorizacion(v_proveedorDeInyeccion);
v_constructor.Services.AddControllers(o => o.ConfiguraFiltros(v_proveedorDeInyeccion))
    .AddJsonOptions(o => o.ConfiguraConversoresJson(v_proveedorDeInyeccion));
v_constructor.Services.Configure<OpcionesFiltroMaximoElementos>(v_constructor.Configuration.GetSection("FiltroMaximoElementos"));
v_constructor.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));

var v_aplicacion = v_constructor.Build();

var v_proveedorDeConfiguracion = new ProveedorDeOpcionesDeConfiguracion();
v_proveedorDeConfiguracion.ArchivosEstaticos().Usa();
var v_middlewares = v_proveedorDeConfiguracion.Middlewares();
// The numbers are positions in the pipeline. Exceptions come first so they wrap every later step,
// and routing, CORS, authentication, authorization and endpoints follow the order ASP.NET Core
// requires.
v_middlewares.IncluyeExcepciones(0);
v_middlewares.Incluye(1, a => a.ConfiguraArchivosEstaticos(v_proveedorDeConfiguracion));
v_middlewares.IncluyeEstandarOAMedida(2);
v_middlewares.IncluyeRouting(3);
v_middlewares.IncluyeCors(4);
v_middlewares.IncluyeAutenticacion(5);
v_middlewares.IncluyeAutorizacion(6);
v_middlewares.IncluyeEndpoints(7);

v_aplicacion.ConfiguraMiddlewares(v_proveedorDeConfiguracion);
v_aplicacion.Run();
