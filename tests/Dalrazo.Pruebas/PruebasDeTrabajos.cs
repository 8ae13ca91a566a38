/*
 * Checks each library job end to end. Apart from the provider test, each test builds its own host
 * with Anfitrion.CreaCliente, may change the default options first, and sends requests through the
 * in-memory client. Pide adds a bearer token when one is given. The expected statuses and bodies
 * follow from what the host sets, such as the signing key, the limit of 5 elements and the
 * middleware list.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

using Dalrazo.Inyecciones.Configuraciones;
using static Dalrazo.Mvc.Configuraciones.OpcionesDeInyeccionDeAutorizacion;

namespace Dalrazo.Pruebas;

/// <summary>
/// Una prueba por trabajo de la librería, y las reglas en que se apoyan.
/// </summary>
public class PruebasDeTrabajos
{
    /// <summary>
    /// Getting the same instance on every call is what lets changes made in p_cambios reach the
    /// options the host later applies.
    /// </summary>
    [Fact]
    public void LosProveedoresDevuelvenUnaSolaInstanciaPorOpciones()
    {
        var v_inyeccion = new ProveedorDeOpcionesDeInyeccion();
        var v_configuracion = new ProveedorDeOpcionesDeConfiguracion();
        Assert.Same(v_inyeccion.Autenticacion(), v_inyeccion.Autenticacion());
        Assert.Same(v_inyeccion.Autorizacion(), v_inyeccion.Autorizacion());
        Assert.Same(v_inyeccion.Filtros(), v_inyeccion.Filtros());
        Assert.Same(v_inyeccion.ConversoresJson(), v_inyeccion.ConversoresJson());
        Assert.Same(v_configuracion.Middlewares(), v_configuracion.Middlewares());
        Assert.Same(v_configuracion.ArchivosEstaticos(), v_configuracion.ArchivosEstaticos());
    }

    /// <summary>
    /// No token gives 401, and a token signed with another key fails signature validation and also
    /// gives 401. The host's key with role=admin gives 200.
    /// </summary>
    [Theory]
    [InlineData(null, HttpStatusCode.Unauthorized)]
    [InlineData("otra-clave-de-acceso-distinta-de-32-bytes", HttpStatusCode.Unauthorized)]
    [InlineData(Anfitrion.c_clave, HttpStatusCode.OK)]
    public async Task LaAutenticacionJwtAceptaSoloTokensFirmadosConLaClave(string p_clave, HttpStatusCode p_esperado)
    {
        var v_cliente = await Anfitrion.CreaCliente();
        var v_respuesta = await Pide(v_cliente, "/roles", p_clave is null ? null : Anfitrion.DameToken(p_clave, "role=admin"));
        Assert.Equal(p_esperado, v_respuesta.StatusCode);
    }

    /// <summary>
    /// Roles need the named role, and the policy "a,b" needs one requisite claim per part, so a
    /// alone gives 403.
    /// </summary>
    [Theory]
    [InlineData("/roles", HttpStatusCode.OK, "role=admin")]
    [InlineData("/roles", HttpStatusCode.Forbidden, "role=otro")]
    [InlineData("/requisitos", HttpStatusCode.OK, "requisite=a", "requisite=b")]
    [InlineData("/requisitos", HttpStatusCode.Forbidden, "requisite=a")]
    public async Task LaAutorizacionExigeElRolOCadaRequisito(string p_ruta, HttpStatusCode p_esperado, params string[] p_claims)
    {
        var v_cliente = await Anfitrion.CreaCliente();
        var v_respuesta = await Pide(v_cliente, p_ruta, Anfitrion.DameToken(Anfitrion.c_clave, p_claims));
        Assert.Equal(p_esperado, v_respuesta.StatusCode);
    }

    [Fact]
    public async Task QuitarLosRequisitosDejaSinPoliticaLaAccionQueLosPide()
    {
        // With Requisitos removed, even a token holding both claims is expected to end in 500
        // instead of 200.
        var v_cliente = await Anfitrion.CreaCliente((i, c) => i.Autorizacion().Quita(AutorizacionEstandar.Requisitos));
        var v_token = Anfitrion.DameToken(Anfitrion.c_clave, "requisite=a", "requisite=b");
        var v_respuesta = await Pide(v_cliente, "/requisitos", v_token);
        Assert.Equal(HttpStatusCode.InternalServerError, v_respuesta.StatusCode);
    }

    /// <summary>
    /// 3 is under the limit and kept, 50 is cut to 5, and an absent value also yields 5.
    /// </summary>
    [Theory]
    [InlineData("?cantidad=3", 3)]
    [InlineData("?cantidad=50", 5)]
    [InlineData("", 5)]
    public async Task ElFiltroLimitaLaCantidadDeElementos(string p_consulta, int p_esperado)
    {
        var v_cliente = await Anfitrion.CreaCliente();
        var v_elementos = JsonDocument.Parse(await v_cliente.GetStringAsync("/elementos" + p_consulta)).RootElement;
        Assert.Equal(p_esperado, v_elementos.GetArrayLength());
    }

    [Fact]
    public async Task LosEnumeradosSeEscribenPorSuNombre()
    {
        var v_cliente = await Anfitrion.CreaCliente();
        // One element is written as Verde by name, not as its number 1.
        Assert.Equal("[\"Verde\"]", await v_cliente.GetStringAsync("/elementos?cantidad=1"));
    }

    [Fact]
    public async Task LaCanalizacionSigueLaListaDeMiddlewares()
    {
        // The exception step is removed and a header middleware is put at position 0, ahead of
        // everything else.
        var v_cliente = await Anfitrion.CreaCliente((i, c) =>
        {
            c.Middlewares().QuitaExcepciones();
            c.Middlewares().Incluye(0, typeof(MiddlewareDeCabecera), "valor");
        });
        // There is exactly one X-Prueba value: the argument given when including the middleware.
        Assert.Equal("valor", Assert.Single((await v_cliente.GetAsync("/directa")).Headers.GetValues("X-Prueba")));
        // With no exception step, the exception reaches the client's call instead of being turned
        // into a JSON response.
        await Assert.ThrowsAsync<InvalidOperationException>(() => v_cliente.GetAsync("/excepcion/otra"));
    }

    /// <summary>
    /// DalrazoException without an inner exception gives 400 and with one gives 500, and an unknown
    /// exception also gives 500.
    /// </summary>
    [Theory]
    [InlineData("dalrazo", HttpStatusCode.BadRequest, "Solicitud incorrecta")]
    [InlineData("interna", HttpStatusCode.InternalServerError, "Error interno del servidor")]
    [InlineData("nopermitido", HttpStatusCode.Forbidden, "Acceso no permitido")]
    [InlineData("noexiste", HttpStatusCode.NotFound, "No encontrado")]
    [InlineData("noimplementado", HttpStatusCode.NotImplemented, "No implementado")]
    [InlineData("respuesta", HttpStatusCode.Conflict, "Conflicto")]
    [InlineData("otra", HttpStatusCode.InternalServerError, "Error interno del servidor")]
    public async Task LasExcepcionesSeRespondenEnJson(string p_caso, HttpStatusCode p_esperado, string p_descripcion)
    {
        var v_cliente = await Anfitrion.CreaCliente();
        var v_respuesta = await v_cliente.GetAsync("/excepcion/" + p_caso);
        var v_cuerpo = JsonDocument.Parse(await v_respuesta.Content.ReadAsStringAsync()).RootElement;
        Assert.Equal(p_esperado, v_respuesta.StatusCode);
        Assert.Equal("application/json", v_respuesta.Content.Headers.ContentType.MediaType);
        Assert.Equal(p_descripcion, v_cuerpo.GetProperty("descripcion").GetString());
        Assert.False(string.IsNullOrEmpty(v_cuerpo.GetProperty("traceId").GetString()));
        // message is a string only below 500: the 409 case has one, while the 501 and 500 cases
        // carry the property but not as a string.
        Assert.Equal((int)p_esperado < 500, v_cuerpo.GetProperty("message").ValueKind == JsonValueKind.String);
    }

    /// <summary>
    /// Where both versions exist, the custom one wins (/ambas gives "CUS"), otherwise the standard
    /// one does (/solo gives "STD"). Prefixed and unprefixed routes, verb-less routes, route
    /// constraints and the conventional route must all still resolve.
    /// </summary>
    [Theory]
    [InlineData("/ambas", "CUS")]
    [InlineData("/solo", "STD")]
    [InlineData("/STD/directa", "directa")]
    [InlineData("/CUS/directa", "directa")]
    [InlineData("/sinverbo", "sinverbo")]
    [InlineData("/numero/abc", "texto")]
    [InlineData("/Convencional/Dos", "dos")]
    public async Task LaRutaVaALaVersionAMedidaOEstandar(string p_ruta, string p_esperado)
    {
        var v_cliente = await Anfitrion.CreaCliente();
        Assert.Equal(p_esperado, await v_cliente.GetStringAsync(p_ruta));
    }

    [Theory]
    [InlineData(true, HttpStatusCode.OK)]
    [InlineData(false, HttpStatusCode.NotFound)]
    public async Task LosArchivosIncrustadosSeSirvenSalvoQueSeQuiten(bool p_usa, HttpStatusCode p_esperado)
    {
        // Removing the static-files option turns both files into 404.
        var v_cliente = await Anfitrion.CreaCliente((i, c) => { if (!p_usa) c.ArchivosEstaticos().Quita(); });
        var v_respuesta = await v_cliente.GetAsync("/prueba.txt");
        Assert.Equal(p_esperado, v_respuesta.StatusCode);
        if (p_usa) Assert.Equal("archivo incrustado de prueba", (await v_respuesta.Content.ReadAsStringAsync()).Trim());
        Assert.Equal(p_esperado, (await v_cliente.GetAsync("/area.txt")).StatusCode);
    }

    /// <summary>
    /// A null token sends the request without an Authorization header, which the JWT test uses for
    /// its first 401 case.
    /// </summary>
    private static Task<HttpResponseMessage> Pide(HttpClient p_cliente, string p_ruta, string p_token)
    {
        var v_peticion = new HttpRequestMessage(HttpMethod.Get, p_ruta);
        if (p_token is not null) v_peticion.Headers.Authorization = new AuthenticationHeaderValue("Bearer", p_token);
        return p_cliente.SendAsync(v_peticion);
    }
}
