using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;

using Dalrazo.Inyecciones;

namespace Dalrazo.Mvc.Configuraciones
{
    /// <summary>
    /// Opciones de inyección de conversores Json.
    /// </summary>
    public class OpcionesDeInyeccionDeConversoresJson : IOpcionesDeInyeccion
    {
        /// <summary>
        /// Añade el conversor que escribe los enumerados por su nombre.
        /// </summary>
        internal void Configura(JsonOptions p_opcionesJson) { p_opcionesJson.JsonSerializerOptions.Converters.Add(new JsonStringEnumConverter()); }
    }
}
