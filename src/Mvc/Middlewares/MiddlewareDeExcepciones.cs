/*
 * Runs the rest of the pipeline and turns the exceptions it throws into JSON error responses.
 * InvokeAsync maps each exception type to a status code and description. GeneraRespuesta sets the
 * content type and status, writes a trace line, and serializes a body holding the description and
 * a trace id. Exception details reach the client only for codes below 500.
 */
using Microsoft.AspNetCore.Http;
using Dalrazo.Mvc.Atributos;
using Dalrazo.CasosDeUso.Excepciones;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Dalrazo.Mvc.Middlewares; 

public class MiddlewareDeExcepciones
{
    /// <summary>
    /// Next delegate of the pipeline, set once in the constructor and awaited inside the try block.
    /// </summary>
    private readonly RequestDelegate siguiente;

    public MiddlewareDeExcepciones(RequestDelegate p_siguiente)
    {
        siguiente = p_siguiente;
    }

    public async Task InvokeAsync(HttpContext p_contexto)
    {
        try
        {
            await siguiente(p_contexto);
        }
        catch (NoPermitidoException ex)
        {
            await p_contexto.Response.WriteAsync(GeneraRespuesta403(p_contexto, ex));
        }
        catch (NoExisteException ex)
        {
            await p_contexto.Response.WriteAsync(GeneraRespuesta404(p_contexto, ex));
        }
        catch (DalrazoException ex) when (ex.InnerException is null)
        {
            // Only a DalrazoException with no inner exception counts as a client error; one
            // wrapping another goes to the 500 clause below.
            await p_contexto.Response.WriteAsync(GeneraRespuesta400(p_contexto, ex));
        }
        catch (DalrazoException ex)
        {
            await p_contexto.Response.WriteAsync(GeneraRespuesta500(p_contexto, ex));
        }
        catch (NotImplementedException ex)
        {
            await p_contexto.Response.WriteAsync(GeneraRespuesta501(p_contexto, ex));
        }
        catch (Exception ex)
        {
            // Any other exception can choose its own status code and description through a
            // RespuestaAttribute on its type or a base type; without one it becomes a 500.
            var v_tipo = ex.GetType();
            var v_atributos = v_tipo.GetCustomAttributes(typeof(RespuestaAttribute), true);
            var v_atributoRespuesta = v_atributos.SingleOrDefault() as RespuestaAttribute;
            if (v_atributoRespuesta is not null) await p_contexto.Response.WriteAsync(GeneraRespuesta(p_contexto, ex, (int)v_atributoRespuesta.CodigoDeEstado, v_atributoRespuesta.Descripcion));
            else await p_contexto.Response.WriteAsync(GeneraRespuesta500(p_contexto, ex));
        }
    }

    private static string GeneraRespuesta400(HttpContext p_contexto, Exception p_excepcion) 
       => GeneraRespuesta(p_contexto, p_excepcion, 400, "Solicitud incorrecta");
    private static string GeneraRespuesta403(HttpContext p_contexto, NoPermitidoException p_excepcion) 
       => GeneraRespuesta(p_contexto, p_excepcion, 403, "Acceso no permitido");
    private static string GeneraRespuesta404(HttpContext p_contexto, NoExisteException p_excepcion) 
       => GeneraRespuesta(p_contexto, p_excepcion, 404, "No encontrado");
    private static string GeneraRespuesta500(HttpContext p_contexto, Exception p_excepcion) 
       => GeneraRespuesta(p_contexto, p_excepcion, 500, "Error interno del servidor");
    private static string GeneraRespuesta501(HttpContext p_contexto, NotImplementedException p_excepcion) 
       => GeneraRespuesta(p_contexto, p_excepcion, 501, "No implementado");

    private static string GeneraRespuesta(HttpContext p_contexto, Exception p_excepcion, int p_codigoDeEstado, string p_descripcion)
    {
        p_contexto.Response.ContentType = "application/json";
        p_contexto.Response.StatusCode = p_codigoDeEstado;
        // The full exception text, including its stack trace, goes to Trace for every status,
        // tagged with the request's TraceIdentifier.
        Trace.WriteLine($"{p_codigoDeEstado} {p_descripcion}: [{p_contexto.TraceIdentifier}] {p_excepcion}");
        // The current Activity id is preferred for the client's traceId, and TraceIdentifier is
        // used when no Activity is running.
        var v_id = Activity.Current?.Id ?? p_contexto.TraceIdentifier;
        // Below 500 the body carries the exception type name, message and Data; a 404 shows the
        // NoExisteException message, while 500 and 501 leave these fields null.
        var v_esErrorDelCliente = p_codigoDeEstado < 500;
        var v_respuesta = new
        {
            descripcion = p_descripcion,
            traceId = v_id,
            exception = v_esErrorDelCliente ? p_excepcion.GetType().Name : null,
            message = v_esErrorDelCliente ? p_excepcion.Message : null,
            data = v_esErrorDelCliente ? p_excepcion.Data : null
        };
        var v_resultado = JsonSerializer.Serialize(v_respuesta, new JsonSerializerOptions()
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        });
        return v_resultado;
    }
}
