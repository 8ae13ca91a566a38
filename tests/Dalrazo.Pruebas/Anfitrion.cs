/*
 * Starts an in-memory TestServer host wired the way the example program is, so tests can drive
 * each library job over HTTP. CreaCliente fills fresh providers with default options and lets the
 * test change them through p_cambios. Only then does it register services, build the app, apply
 * the middleware list and return a client. DameToken issues tokens with the issuer and audience
 * the host checks, and the other types are what the tests reach.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

using Dalrazo.Api.Modelos;
using Dalrazo.Autenticacion.Configuraciones;
using Dalrazo.CasosDeUso.Excepciones;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Mvc.Atributos;
using OpcionesDeConfiguracionDeMiddlewares = Dalrazo.Mvc.Configuraciones.OpcionesDeConfiguracionDeMiddlewares;
using OpcionesFiltroMaximoElementos = Dalrazo.Mvc.Configuraciones.OpcionesFiltroMaximoElementos;
using static Dalrazo.Mvc.Configuraciones.OpcionesDeInyeccionDeAutorizacion;

namespace Dalrazo.Pruebas;

/// <summary>
/// Un anfitrión en TestServer unido como lo une quien usa la librería; cada prueba puede cambiar
/// las opciones de los proveedores antes de que se apliquen.
/// </summary>
public static class Anfitrion
{
    /// <summary>
    /// This string is both the host's ClaveDeAcceso and the key tests pass to DameToken, so a token
    /// signed with any other string gets 401.
    /// </summary>
    public const string c_clave = "clave-de-acceso-de-las-pruebas-de-32-bytes";

    public static async Task<HttpClient> CreaCliente(Action<ProveedorDeOpcionesDeInyeccion, ProveedorDeOpcionesDeConfiguracion> p_cambios = null)
    {
        // Emisor and Audiencia must match the Issuer and Audience that DameToken writes, because
        // validation checks both.
        var v_opcionesDeJwt = new OpcionesDeJwt { Emisor = "emisor", Audiencia = "audiencia", ClaveDeAcceso = c_clave };
        var v_inyeccion = new ProveedorDeOpcionesDeInyeccion();
        v_inyeccion.Autenticacion().UsaJwtBearer(ref v_opcionesDeJwt);
        v_inyeccion.Autorizacion().Usa(AutorizacionEstandar.Roles);
        v_inyeccion.Autorizacion().Usa(AutorizacionEstandar.Requisitos);
        var v_configuracion = new ProveedorDeOpcionesDeConfiguracion();
        v_configuracion.ArchivosEstaticos().Usa();
        var v_middlewares = v_configuracion.Middlewares();
        v_middlewares.IncluyeExcepciones(0);
        v_middlewares.Incluye(1, a => a.ConfiguraArchivosEstaticos(v_configuracion));
        v_middlewares.IncluyeEstandarOAMedida(2);
        v_middlewares.IncluyeRouting(3);
        v_middlewares.IncluyeCors(4);
        v_middlewares.IncluyeAutenticacion(5);
        v_middlewares.IncluyeAutorizacion(6);
        // Besides attribute-routed controllers, the endpoints get a conventional route for
        // Convencional and a fallback that answers "fallback" when nothing else matches.
        v_middlewares.IncluyeEndpoints(7, e =>
        {
            e.MapControllers();
            e.MapControllerRoute("convencional", "STD/{controller}/{action}");
            e.MapFallback(p_contexto => p_contexto.Response.WriteAsync("fallback"));
        });
        // Runs after every default is set and before any Configura call reads the providers, so a
        // test can remove or add options and still have them applied.
        p_cambios?.Invoke(v_inyeccion, v_configuracion);

        var v_constructor = WebApplication.CreateBuilder();
        v_constructor.WebHost.UseTestServer();
        v_constructor.Services.ConfiguraAutenticacion(v_inyeccion);
        v_constructor.Services.ConfiguraAutorizacion(v_inyeccion);
        v_constructor.Services.AddControllers(o => o.ConfiguraFiltros(v_inyeccion))
            .AddJsonOptions(o => o.ConfiguraConversoresJson(v_inyeccion))
            .AddApplicationPart(typeof(ControladorDePrueba).Assembly);
        // The limit the filter tests rely on: a request for 50 elements returns 5.
        v_constructor.Services.Configure<OpcionesFiltroMaximoElementos>(o => o.Cantidad = 5);
        v_constructor.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin()));
        var v_aplicacion = v_constructor.Build();
        v_aplicacion.ConfiguraMiddlewares(v_configuracion);
        // The app must be started before GetTestClient, whose requests go to the in-memory server.
        await v_aplicacion.StartAsync();
        return v_aplicacion.GetTestClient();
    }

    /// <summary>
    /// Un token firmado con la clave indicada, con un claim por cada par tipo=valor.
    /// </summary>
    public static string DameToken(string p_clave, params string[] p_claims) => new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
    {
        Issuer = "emisor",
        Audience = "audiencia",
        Expires = DateTime.UtcNow.AddMinutes(5),
        Subject = new ClaimsIdentity(p_claims.Select(c => new Claim(c.Split('=')[0], c.Split('=')[1]))),
        SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(p_clave)), SecurityAlgorithms.HmacSha256)
    });
}

/// <summary>
/// Written by name through the JSON enum converter, so Verde comes out as "Verde" and not 1.
/// </summary>
public enum Color { Rojo, Verde }

/// <summary>
/// The tests expect this attribute to produce status 409 with "Conflicto" as the description.
/// </summary>
[Respuesta(HttpStatusCode.Conflict, "Conflicto")]
public class ExcepcionConRespuesta : Exception { }

/// <summary>
/// Un middleware incluido por tipo, con un argumento.
/// </summary>
public class MiddlewareDeCabecera
{
    private readonly RequestDelegate siguiente;
    private readonly string valor;

    public MiddlewareDeCabecera(RequestDelegate p_siguiente, string p_valor) { siguiente = p_siguiente; valor = p_valor; }

    public Task InvokeAsync(HttpContext p_contexto)
    {
        // The header is set before calling the next step, while the response has not started,
        // because headers can't change once the body is being sent.
        p_contexto.Response.Headers["X-Prueba"] = valor;
        return siguiente(p_contexto);
    }
}

/// <summary>
/// Marks this test assembly as carrying embedded static files, and the tests expect /prueba.txt and
/// /area.txt to be served from it.
/// </summary>
public class LibreriaDePrueba : IStaticFileLib { }

/// <summary>
/// Acciones sin atributos de ruta, que alcanza la ruta convencional "STD/{controller}/{action}".
/// </summary>
[Controller]
public class Convencional : ControllerBase
{
    /// <summary>
    /// These actions have no route attributes, so only the conventional route reaches them; the
    /// tests expect /Convencional/Dos to return "dos".
    /// </summary>
    public string Uno() => "uno";
    public string Dos() => "dos";
}

[ApiController]
public class ControladorDePrueba : ControllerBase
{
    /// <summary>
    /// When both versions exist, /ambas is expected to answer "CUS", so the custom one wins; /solo
    /// has only the standard version and answers "STD".
    /// </summary>
    [HttpGet("STD/ambas")] public string AmbasEstandar() => "STD";
    [HttpGet("CUS/ambas")] public string AmbasAMedida() => "CUS";
    [HttpGet("STD/solo")] public string SoloEstandar() => "STD";
    [HttpGet("directa")] public string Directa() => "directa";
    [Route("STD/sinverbo")] public string SinVerbo() => "sinverbo";
    /// <summary>
    /// For /numero/abc the int constraint fails, so the string action answers "texto".
    /// </summary>
    [HttpGet("STD/numero/{valor:int}")] public string NumeroEntero(int valor) => "entero";
    [HttpGet("STD/numero/{valor}")] public string NumeroTexto(string valor) => "texto";

    /// <summary>
    /// The filter bounds cantidad by Cantidad 5: 3 gives three items, while 50 and an absent value
    /// both give five.
    /// </summary>
    [HttpGet("elementos")]
    public Color[] Elementos([ElementosLimitados] int cantidad) => Enumerable.Repeat(Color.Verde, cantidad).ToArray();

    [HttpGet("excepcion/{caso}")]
    public string Excepcion(string caso) => caso switch
    {
        "dalrazo" => throw new DalrazoException("mensaje"),
        "interna" => throw new DalrazoException("mensaje", new Exception("interna")),
        "nopermitido" => throw new NoPermitidoException("mensaje"),
        "noexiste" => throw new NoExisteException("mensaje"),
        "noimplementado" => throw new NotImplementedException("mensaje"),
        "respuesta" => throw new ExcepcionConRespuesta(),
        _ => throw new InvalidOperationException("mensaje")
    };

    [Authorize(Roles = "admin")]
    [HttpGet("roles")] public string Roles() => "roles";

    /// <summary>
    /// Needs requisite claims for both a and b, and a alone gives 403; the admin route above needs
    /// role=admin instead.
    /// </summary>
    [Authorize(Policy = "a,b")]
    [HttpGet("requisitos")] public string Requisitos() => "requisitos";
}
