/*
 * Attribute that pairs an HTTP status code with a text description; the constructor sets both
 * values, and they can also be set through init-only properties.
 */
using System;
using System.Net;

namespace Dalrazo.Mvc.Atributos
{
    public class RespuestaAttribute : Attribute
    {
        public HttpStatusCode CodigoDeEstado { get; init; }

        public string Descripcion { get; init; }

        public RespuestaAttribute(HttpStatusCode p_codigoDeEstado, string p_descripcion)
        {
            CodigoDeEstado = p_codigoDeEstado;
            Descripcion = p_descripcion;
        }
    }
}
