using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Template;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrazo.Mvc.Middlewares; 

public class MiddlewareEstandarOAMedida
{
    private readonly EndpointDataSource _endpointDataSource;
    private readonly RequestDelegate _next;
    private readonly ParameterPolicyFactory _parameterPolicyFactory;

    public MiddlewareEstandarOAMedida(RequestDelegate next, EndpointDataSource endpointDataSource, ParameterPolicyFactory parameterPolicyFactory)
    {
        _endpointDataSource = endpointDataSource;
        _parameterPolicyFactory = parameterPolicyFactory;
        _next = next;
    }

    /// <summary>
    /// Routes "/STD/..." or "/CUS/..." to the given path when it exists, otherwise to the path
    /// without the prefix; other paths try "/CUS" first, then "/STD", and stay unchanged if neither
    /// matches.
    /// </summary>
    public async Task InvokeAsync(HttpContext httpContext)
    {
        var v_metodo = httpContext.Request.Method;
        var v_path = (string)httpContext.Request.Path;
        if (PrimerTerminoDePathEs(v_path, "STD")) // el primer termino es STD
        {
            var (v_endpoint,v_valoresDeRuta) = ObtenerEndpoint(v_path, v_metodo);
            // On fallback the path, route values and endpoint are replaced even when the stripped
            // path has no match, leaving a null endpoint.
            if(v_endpoint is null) // no se encontró el endpoint
            {
                // reintentar con el path sin STD
                var v_pathCambiado = QuitarPrimerTermino(v_path);
                (v_endpoint, v_valoresDeRuta) = ObtenerEndpoint(v_pathCambiado, v_metodo);
                httpContext.Request.Path = v_pathCambiado;
                httpContext.Request.RouteValues = v_valoresDeRuta;
                httpContext.SetEndpoint(v_endpoint);
            }
        }
        else if (PrimerTerminoDePathEs(v_path, "CUS")) // el primer termino es CUS
        {
            var (v_endpoint, v_valoresDeRuta) = ObtenerEndpoint(v_path, v_metodo);
            if (v_endpoint is null) // no se encontró el endpoint
            {
                // reintentar el path sin CUS
                var v_pathCambiado = QuitarPrimerTermino(v_path);
                (v_endpoint, v_valoresDeRuta) = ObtenerEndpoint(v_pathCambiado, v_metodo);
                httpContext.Request.Path = v_pathCambiado;
                httpContext.Request.RouteValues = v_valoresDeRuta;
                httpContext.SetEndpoint(v_endpoint);
            }
        }
        else // el primer termino no es ni STD ni CUS
        {
            // Example: "/api/x" becomes "/CUS/api/x", and if that fails "/STD/api/x".
            var v_pathCambiado = AñadirPrimerTermino(v_path, "CUS");
            var (v_endpoint, v_valoresDeRuta) = ObtenerEndpoint(v_pathCambiado, v_metodo);
            if(v_endpoint is not null) // se encontró el endpoint
            {
                httpContext.Request.Path = v_pathCambiado;
                httpContext.Request.RouteValues = v_valoresDeRuta;
                httpContext.SetEndpoint(v_endpoint);
            }
            else // no se encontró el endpoint
            {
                v_pathCambiado = AñadirPrimerTermino(v_path, "STD");
                (v_endpoint, v_valoresDeRuta) = ObtenerEndpoint(v_pathCambiado, v_metodo);
                if(v_endpoint is not null)
                {
                    httpContext.Request.Path = v_pathCambiado;
                    httpContext.Request.RouteValues = v_valoresDeRuta;
                    httpContext.SetEndpoint(v_endpoint);
                }
            }
        }
        await _next(httpContext);
    }

    /// <summary>
    /// Compares the segment after the leading slash; with the default ignore-case, "/std/x" and
    /// "/STD/x" both match.
    /// </summary>
    private bool PrimerTerminoDePathEs(string p_path, string p_termino, bool p_ignoreCase = true)
    {
        var v_path = p_ignoreCase ? p_path.ToLower() : p_path;
        var v_termino = p_ignoreCase ? p_termino.ToLower() : p_termino;
        var v_tokens = v_path.Split("/");
        if (v_tokens.Length > 1) 
        {
            var v_primerTermino = v_tokens[1];
            if (v_primerTermino.Equals(v_termino)) return true; // el primer termino es p_termino
        }
        return false; // el primer termino no es p_termino
    }

    /// <summary>
    /// Inserts the term after the first, empty token: "/a/b" splits to "", "a", "b" and becomes
    /// "/T/a/b".
    /// </summary>
    private string AñadirPrimerTermino(string p_path, string p_termino)
    {
        var v_tokens = p_path.Split("/");
        if (v_tokens.Length > 1)
        {
            v_tokens = v_tokens.Take(1)
                               .Concat(new string[] { p_termino})
                               .Concat(v_tokens.TakeLast(v_tokens.Length-1))
                               .ToArray();
        }
        return string.Join("/", v_tokens);
    }

    /// <summary>
    /// Drops the second token: "/STD/a/b" becomes "/a/b"; "/STD" becomes "".
    /// </summary>
    private string QuitarPrimerTermino(string p_path)
    {
        var v_tokens = p_path.Split("/");
        if (v_tokens.Length > 1)
        {
            v_tokens = v_tokens.Take(1)
                               .Concat(v_tokens.TakeLast(v_tokens.Length - 2))
                               .ToArray();
        }
        return string.Join("/", v_tokens);
    }

    /// <summary>
    /// Matches the path against every route endpoint by HTTP method (any, when it has none, save a
    /// fallback), route pattern, required values and constraints, returning the lowest Order; with
    /// no match both results are null.
    /// </summary>
    private (Endpoint endpoint, RouteValueDictionary routeValueDictionary) ObtenerEndpoint(string p_path, string p_metodo)
    {
        // Cast throws if the data source contains endpoints that are not RouteEndpoint.
        var v_candidatos = _endpointDataSource?.Endpoints.Cast<RouteEndpoint>();
        var v_resultado = v_candidatos
            .Select(e =>
            {
                var routeValueDictionary = new RouteValueDictionary();
                return (e,
                    // CheckHttpMethod: one without methods takes any, unless it is a fallback
                    // (Order int.MaxValue), which would take every path given a prefix.
                    (!e.Metadata.Any(m => m is HttpMethodMetadata) && e.Order != int.MaxValue || e.Metadata.Any(m => m is HttpMethodMetadata c && c.HttpMethods.Contains(p_metodo))) &&
                    // Match
                    new TemplateMatcher(new RouteTemplate(e.RoutePattern), new RouteValueDictionary(e.RoutePattern.Defaults)).TryMatch(p_path, routeValueDictionary) &&
                    // CheckRequiredValues
                    e.RoutePattern.RequiredValues.All(r => string.Equals(Convert.ToString(r.Value), Convert.ToString(routeValueDictionary[r.Key]), StringComparison.OrdinalIgnoreCase)) &&
                    // CheckConstraints
                    e.RoutePattern.ParameterPolicies.All(p => p.Value.All(r => _parameterPolicyFactory.Create(e.RoutePattern.GetParameter(p.Key), r) is not IRouteConstraint c ||
                        c.Match(null, null, p.Key, routeValueDictionary, RouteDirection.IncomingRequest))),
                    routeValueDictionary);
            }).Where(e => e.Item2).Select(e => (e.Item1, e.Item3)).OrderBy(c => c.Item1.Order).FirstOrDefault();
        return (v_resultado.Item1, v_resultado.Item2);

    }
}
